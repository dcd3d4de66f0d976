/*
 * Checks two components outside any scene: FadeAway's timed fade and destruction, and
 * DynamicScrollView's content height for a grid. The constructor resets the engine so each test
 * starts from an empty frame loop.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Every test drives the one engine stand-in, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
    public class FrameLoopTests {
        public FrameLoopTests() { Engine.Reset(); }

        [Fact]
        public void FadeAwayFadesItsImageAndDestroysItsObjectAfterTimeToLive() {
            var go = new GameObject("fading", typeof(Image));
            var fade = go.AddComponent<FadeAway>();
            fade.timeToLive = 1f;
            // Halfway through a one second life the alpha is about 0.5 and the object still
            // exists. After 1.1 seconds in all it is destroyed, which Unity's overloaded null
            // comparison reports as null.
            Engine.Run(0.5f, 0.05f);
            Assert.InRange(go.GetComponent<Image>().color.a, 0.4f, 0.6f);
            Assert.True(go != null);
            Engine.Run(0.6f, 0.05f);
            Assert.True(go == null);
        }

        [Fact]
        public void AGridScrollViewMakesRoomForTheLastPartRowAndTheSpacing() {
            var grid = new GameObject("grid", typeof(RectTransform)).AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(200, 100);
            grid.spacing = new Vector2(10, 10);
            for (int i = 0; i < 13; i++) new GameObject("item", typeof(RectTransform)).transform.SetParent(grid.transform, false);
            var content = grid.GetComponent<RectTransform>();
            content.sizeDelta = new Vector2(1000, 100);
            var view = new GameObject("view").AddComponent<DynamicScrollView>();
            view.scrollContent = content;
            view.gridLayout = grid;
            view.SetContentHeight();
            // 4 columns fit in 1000, so 13 items take 4 rows: 3 more rows of 100 + 10 below the first.
            Assert.Equal(-330f, content.offsetMin.y, 3);
        }
    }
}
