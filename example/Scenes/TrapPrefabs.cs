using UnityEngine;

namespace Example {
    /// <summary>
    /// The prefabs the traps use: the laser switch's text and electric effects (under Resources
    /// "switcheffects/") and the spark a laser throws when it kills.
    /// </summary>
    public static class TrapPrefabs {
        public static GameObject LaserKillParticle;

        public static void Register() {
            foreach (var name in new[] { "SwitchOffEffect", "SwitchOnEffect", "SwitchFlipEffect", "SwitchElectricEffect" })
                Engine.RegisterAsset("switcheffects/" + name, Effect(name));
            LaserKillParticle = Effect("Laser Kill Particle");
        }

        static GameObject Effect(string name) {
            var go = Build.Go(name);
            go.With<ParticleSystem>();
            return go;
        }
    }
}
