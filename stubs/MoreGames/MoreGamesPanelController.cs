// Stand-in for the publisher's "more games" cross-promotion panel: it shows nothing and only records
// that it was asked to show.
namespace ZalderexMoreGames
{
    public class MoreGamesPanelController
    {
        public static readonly MoreGamesPanelController Instance = new MoreGamesPanelController();

        public int shown;

        public void Show()
        {
            shown++;
        }
    }
}
