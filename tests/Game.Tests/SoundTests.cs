/*
 * Tests for sound: the menu music and button clicks as shown on the host screen and the saved
 * music setting, and SoundManager looped and one-shot sources, MuteMusic and
 * SoundActivatorIsVisible on a bare scene. SoundTests resets the engine, sets the listener volume
 * to 1 and adds an AudioConfigDatabase before each test. The tests look at whichever AudioSource
 * objects are playing after stepping the engine. Loops are keyed by a string id, so each id plays
 * at most one source at a time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    public class MenuSoundTests : Boot {
        [Fact]
        public void TheMenuPlaysItsMusicAndClicksAndASavedMusicOffSilencesItAtTheNextStart() {
            Host.Back();
            Host.Wait(2f);
            Assert.Contains("[playing] menuMusic\n", Host.Screen());
            Host.Click("Options");
            // A click adds "Button Click" next to the music; a second later only the music is
            // listed again.
            Assert.Contains("[playing] menuMusic, Button Click\n", Host.Screen());
            Host.Wait(1f);
            Assert.Contains("[playing] menuMusic\n", Host.Screen());

            // Turning music off and backing out saves the setting, so after Restart the menu plays
            // nothing and the toggle reads off.
            Host.Click("MusicToggle");
            Host.Back();
            Host.Wait(2f);
            Restart();
            Host.Back();
            Host.Wait(2f);
            Assert.DoesNotContain("[playing]", Host.Screen());
            Host.Click("Options");
            Host.Wait(1f);
            Assert.Contains("MusicToggleState: off", Host.Screen());
        }
    }

    public class SoundTests {
        public SoundTests() {
            Engine.Reset();
            AudioListener.volume = 1f;
            new GameObject("Audio Config").AddComponent<AudioConfigDatabase>();
        }

        /// <summary>
        /// Mono, with 1000 samples per second, so the clip lasts exactly the given number of
        /// seconds.
        /// </summary>
        static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }
        static AudioSource[] Playing() { return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray(); }

        [Fact]
        public void ALoopPlaysOncePerIdUntilStoppedAndFadeLoopToSwapsIt() {
            var menu = Clip("menu", 60f);
            var level = Clip("level", 60f);
            var music = new CustomClip { audioClip = menu, volume = 0.8f };
            SoundManager.Instance.LoopUntilStopped(music, "MenuMusic");
            // A second call with the same id must not start another source, so exactly one loop is
            // playing.
            SoundManager.Instance.LoopUntilStopped(music, "MenuMusic");
            Engine.Step(0.05f);

            var loop = Playing().Single();
            Assert.Same(menu, loop.clip);
            Assert.True(loop.loop);
            Assert.Equal(0.8f, loop.volume);

            // The fade lasts 1 second. At 0.3 seconds the old clip still plays, fading down from
            // 0.8. By 1.1 seconds the same source plays the new clip at its volume of 0.6.
            SoundManager.Instance.FadeLoopTo(new CustomClip { audioClip = level, volume = 0.6f }, "MenuMusic", 1f);
            Engine.Run(0.3f, 0.05f);
            Assert.Same(menu, loop.clip);
            Assert.InRange(loop.volume, 0.1f, 0.7f);
            Engine.Run(0.8f, 0.05f);
            Assert.Same(loop, Playing().Single());
            Assert.Same(level, loop.clip);
            Assert.Equal(0.6f, loop.volume, 3);

            SoundManager.Instance.StopLoopedSound("MenuMusic");
            Engine.Step(0.05f);
            Assert.Empty(Playing());
        }

        [Fact]
        public void MuteMusicToggleFlipsTheListenerVolume() {
            // Mute is hooked to the toggle's change event, and each click flips the toggle;
            // starting off, the first click mutes the listener to 0 and the second brings it back
            // to 1.
            var go = new GameObject("Mute", typeof(Toggle));
            var mute = go.AddComponent<MuteMusic>();
            var toggle = go.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(on => mute.Mute());
            Assert.False(toggle.isOn);

            toggle.OnPointerClick(null);
            Assert.Equal(0f, AudioListener.volume);
            toggle.OnPointerClick(null);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void OneShotTakesVolumeAndPitchFromTheRandomRangesWhenAsked() {
            SoundManager.Instance.CreateOneShot(new CustomClip {
                audioClip = Clip("candy", 1f), volume = 0.9f, pitch = 1f,
                randomizeVolume = true, randomizeVolumeBetween = new Vector2(0.2f, 0.3f),
                randomizePitch = true, randomizePitchBetween = new Vector2(1.5f, 2f)
            });
            var shot = Playing().Single();
            Assert.InRange(shot.volume, 0.2f, 0.3f);
            Assert.InRange(shot.pitch, 1.5f, 2f);
        }

        [Fact]
        public void StoppingOneIdLeavesTheOtherLoopsPlaying() {
            var laser = new CustomClip { audioClip = Clip("laser", 5f) };
            // Two ids playing the same clip get separate sources, and stopping one leaves only the
            // source named after the other id.
            SoundManager.Instance.LoopUntilStopped(laser, "LaserSound1");
            SoundManager.Instance.LoopUntilStopped(laser, "LaserSound2");
            SoundManager.Instance.StopLoopedSound("LaserSound1");
            Engine.Step(0.05f);
            Assert.Equal("LaserSound2", Playing().Single().name);
        }

        [Fact]
        public void ASceneChangeEndsTheLoopsButNotTheOneShots() {
            Engine.AddScene("mainMenu", () => new GameObject("Audio Config").AddComponent<AudioConfigDatabase>());
            Engine.AddScene("loadingScene", () => new GameObject("Audio Config").AddComponent<AudioConfigDatabase>());
            SceneManager.LoadScene("mainMenu");
            Engine.Step(0.05f);
            var music = new CustomClip { audioClip = Clip("menu", 60f) };
            SoundManager.Instance.LoopUntilStopped(music, "MenuMusic");
            SoundManager.Instance.CreateOneShot(Clip("click", 1f), 1f, 1f, null);

            SceneManager.LoadScene("loadingScene");
            Engine.Step(0.05f);
            Assert.Equal("OneShot", Playing().Single().name);

            SoundManager.Instance.LoopUntilStopped(music, "MenuMusic");
            Assert.Equal(2, Playing().Length);
        }

        [Fact]
        public void SoundActivatorPlaysItsLoopWhileItsObjectIsInView() {
            // Registers a "Laser Hum" prefab holding a source with a "hum" clip, which the
            // activator on the laser object finds by its path.
            using (Engine.CreatingAssets()) {
                var hum = new GameObject("Laser Hum");
                hum.AddComponent<AudioSource>().clip = Engine.Asset<AudioClip>("hum");
                Engine.RegisterAsset("Laser Hum", hum);
            }
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var trap = new GameObject("Laser");
            trap.AddComponent<SpriteRenderer>();
            trap.AddComponent<SoundActivatorIsVisible>().type = "Assets/Audio/Audio Settings/Resources/Laser Hum.prefab";
            // Two frames are stepped before the child source is read.
            Engine.Step(0.05f);
            Engine.Step(0.05f);

            var source = trap.GetComponentInChildren<AudioSource>();
            Assert.True(source.loop);
            Assert.True(source.isPlaying);
            // Moving the laser to x 100 takes it out of the camera's view, and one frame later the
            // hum stops.
            trap.transform.position = new Vector3(100f, 0f, 0f);
            Engine.Step(0.05f);
            Assert.False(source.isPlaying);
        }
    }
}
