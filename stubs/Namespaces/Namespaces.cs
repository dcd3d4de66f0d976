// Stand-in for two plugins of which the game only imports the namespaces (src/IngamePanelController.cs:1
// `using SA.Android.App;`, src/CharacterCustomizationPanelController.cs:5 `using P31Logger;`) and uses
// nothing. An empty declaration is enough for a `using` in the same compilation. P31Logger must not
// declare a Logger, or the game's own global Logger would become ambiguous there.
namespace SA.Android.App
{
}

namespace P31Logger
{
}
