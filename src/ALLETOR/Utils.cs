namespace ALLETOR.Utils
{
	// The game imports this namespace (src/IngamePanelController.cs); nothing in it is used.
}
