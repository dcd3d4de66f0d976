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
            Engine.Run(0.5f, 0.05f);
            Assert.InRange(go.GetComponent<Image>().color.a, 0.4f, 0.6f);
            Assert.True(go != null);
            Engine.Run(0.6f, 0.05f);
            Assert.True(go == null);
        }
    }
}
