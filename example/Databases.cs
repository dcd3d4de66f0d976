/*
 * Builds the game's database objects in code: one root with one child per database, each filled by
 * its own static filler. The Sections table drives both LevelIds and Map, so the level ids, the
 * map's level list and the ReleasableCharsDatabase entries come out in the same order from
 * "simple_001" on. Characters builds the cosmetic catalogue and copies each item's sprite into a
 * per-layer sprite list. Audio walks the AudioConfigDatabase's public fields by reflection and
 * fills each clip from the field's own name. Sprites and assets come by name from the Build and
 * Engine helpers.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

namespace Example {
    /// <summary>
    /// The "Databases" prefab that LoadDatabases and MainMenuController instantiate in each scene:
    /// one object per database with the data its inspector holds.
    /// </summary>
    public static class Databases {
        /// <summary>The map's sections in map order, with the stars each needs to open.</summary>
        public static readonly (SectionID id, int stars)[] Sections = {
            (SectionID.simple, 0), (SectionID.antigravity, 12), (SectionID.jetpack, 30), (SectionID.mirror, 50),
            (SectionID.speed, 70), (SectionID.mixed, 90), (SectionID.moving, 110), (SectionID.continued, 999),
        };
        /// <summary>
        /// Both LevelIds and Map read this, so the id list and the map stay the same length: seven
        /// playable sections times 9 gives 63 levels.
        /// </summary>
        public const int LevelsPerSection = 9;
        /// <summary>
        /// Written both into each LevelData and into the ReleasableCharsDatabase list, so the two
        /// agree on every level.
        /// </summary>
        public const int ReleasableCharsPerLevel = 6;

        /// <summary>
        /// A lazy iterator that yields the section name, "_" and a three-digit number, e.g.
        /// "jetpack_001" to "jetpack_009". It skips "continued", matching the order in which Map
        /// fills its sections.
        /// </summary>
        public static IEnumerable<string> LevelIds() {
            foreach (var section in Sections)
                if (section.id != SectionID.continued)
                    for (int i = 1; i <= LevelsPerSection; i++) yield return section.id + "_" + i.ToString("000");
        }

        /// <summary>
        /// Each child object gets its database component, and the lambda or filler method sets that
        /// component's fields. The children are added in a fixed order under the returned root.
        /// </summary>
        public static GameObject Create() {
            var root = Build.Go("Databases");
            Build.Go("ConfigDatabase", root.transform).With<ConfigDatabase>(Config);
            Build.Go("LevelDataConfigDatabase", root.transform).With<LevelDataConfigDatabase>(db => {
                db.map = Map();
                db.hardCoreBackground = LevelPrefabs.HardcoreBackground;
                // One background type only, so every level's Halloween background resolves to the
                // same prefab.
                db.bgTypes = new[] { new LevelDataConfigDatabase.BackgroundType { type = BackGroundTypes.Halloween, bgPrefab = LevelPrefabs.Background } };
            });
            Build.Go("CharacterConfigDatabase", root.transform).With<CharacterConfigDatabase>(Characters);
            Build.Go("AudioConfigDatabase", root.transform).With<AudioConfigDatabase>(Audio);
            // ApplicationConfigDatabase and LevelAssetDatabase get their component with no data
            // set here.
            Build.Go("ApplicationConfigDatabase", root.transform).With<ApplicationConfigDatabase>();
            Build.Go("LevelAssetDatabase", root.transform).With<LevelAssetDatabase>();
            Build.Go("ReleasableCharsDatabase", root.transform).With<ReleasableCharsDatabase>(db => {
                // Adds one entry per level id, 63 entries of 6 in map order; the id itself only
                // drives the count.
                foreach (var id in LevelIds()) db.releasableCharsPerLevel.Add(ReleasableCharsPerLevel);
            });
            return root;
        }

        /// <summary>
        /// The laser overheating curve is a plain linear curve; the remaining fields are fixed
        /// tables.
        /// </summary>
        static void Config(ConfigDatabase db) {
            db.laserOverHeatingCurve = Build.Linear();
            // Costs per boost type: Helmet 50, CandyMagnet and TripleJump 75, DoubleChars 100.
            db.boostCosts = new[] {
                new ConfigDatabase.BoostCosts { type = BoostTypes.Helmet, cost = 50 },
                new ConfigDatabase.BoostCosts { type = BoostTypes.CandyMagnet, cost = 75 },
                new ConfigDatabase.BoostCosts { type = BoostTypes.TripleJump, cost = 75 },
                new ConfigDatabase.BoostCosts { type = BoostTypes.DoubleChars, cost = 100 },
            };
            // Candy worth by size: Small 1, Normal 5, Big 25.
            db.candyConfigList = new List<ConfigDatabase.CandyConfig> {
                new ConfigDatabase.CandyConfig { type = CandyType.Small, value = 1 },
                new ConfigDatabase.CandyConfig { type = CandyType.Normal, value = 5 },
                new ConfigDatabase.CandyConfig { type = CandyType.Big, value = 25 },
            };
            db.defaultColorList = new List<ConfigDatabase.DefaultColor> {
                new ConfigDatabase.DefaultColor { type = ConfigDatabase.DefaultColorType.gui_CaracterCustomization_CaregoryButton_Active, color = Color.white },
                new ConfigDatabase.DefaultColor { type = ConfigDatabase.DefaultColorType.gui_CaracterCustomization_CaregoryButton_Passive, color = Color.grey },
            };
        }

        /// <summary>Every section with nine levels ("simple_001" first), and the closed "continued" page with the endless level.</summary>
        public static MapData Map() {
            var map = new MapData();
            // Counts levels across all sections and is never reset. For example, simple_001 is 0,
            // antigravity_001 is 9, and the endless level takes 63, after the 63 playable ones.
            int index = 0;
            foreach (var (id, stars) in Sections) {
                // Only "simple" starts open. Each other section opens at its star count from
                // Sections, and "continued" needs 999.
                var section = new SectionData { id = id, isOpened = id == SectionID.simple, starsRequiredToOpen = stars };
                // Each playable level takes the following values. hasSecret is true for levels
                // 003, 006 and 009 of each section. Music cycles through five values by the
                // running index, e.g. simple_008 (index 7) gets 7 % 5 = 2. The leaderboard id
                // equals the index.
                if (id != SectionID.continued)
                    for (int i = 1; i <= LevelsPerSection; i++, index++)
                        section.levelDataList.Add(new LevelData {
                            id = id + "_" + i.ToString("000"),
                            numberOfReleasableChars = ReleasableCharsPerLevel,
                            hasSecret = i % 3 == 0,
                            bgMusic = (BackgroundMusicTypes)(index % 5),
                            bgType = BackGroundTypes.Halloween,
                            leaderboardID = (eLeaderboard)index,
                        });
                else {
                    // The endless run's level (its tries and failures, background and music) and the
                    // colours of the wall that chases its runners.
                    section.levelDataList.Add(new LevelData { id = EndlessScene.Id, bgType = BackGroundTypes.Halloween, leaderboardID = (eLeaderboard)index });
                    section.eventHorizonColor = new Color(0.5f, 0.2f, 0.9f, 1f);
                    section.eventHorizonClosingColor = Color.red;
                }
                // Sections are added in Sections order, so the map's section list lines up with
                // that table.
                map.sectionDataList.Add(section);
            }
            return map;
        }

        /// <summary>
        /// Body sprites come in sets of four per build (slim, normal, fat), named e.g. "slim 0" by
        /// Build.Sprites.
        /// </summary>
        static void Characters(CharacterConfigDatabase db) {
            db.slimCharacterSprites = Build.Sprites("slim", 4);
            db.normalCharacterSprites = Build.Sprites("normal", 4);
            db.fatCharacterSprites = Build.Sprites("fat", 4);
            db.jetPackSprite = Build.Sprite("jetpack");
            db.eyes = Build.Sprite("eyes");
            db.hardcoreModeEyes = Build.Sprite("hardcore eyes");
            db.mouth = Build.Sprite("mouth");
            db.head = Build.Sprite("head");
            // A spring's arc, up and back down: TargetSpring tops it at 0.15 * (landing y - spring y + 40) * 0.75, about 4.4 on flat ground.
            db.springAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.15f), new Keyframe(1f, 0f));
            // A single jump clip, loaded by the name "jump".
            db.jumpSounds = new List<AudioClip> { Engine.Asset<AudioClip>("jump") };
            // Four character colours; the customization panel's next-character button wraps around
            // this count.
            db.characters = new List<CharacterData> {
                new CharacterData { color = new Color(1f, 0.3f, 0.3f, 1f) },
                new CharacterData { color = new Color(0.3f, 1f, 0.3f, 1f) },
                new CharacterData { color = new Color(0.3f, 0.5f, 1f, 1f) },
                new CharacterData { color = new Color(1f, 0.9f, 0.2f, 1f) },
            };
            // The item catalogue. hat_cap is free, hat_crown costs 300, hat_pirate is got by
            // video, and hat_wizard costs 500 and carries "simple_003" as its unlock level.
            var c = new CharacterConfigDatabase.CharacterGraphicsCollection {
                characterHeadwears = new List<CharacterGraphicsData> {
                    Item("hat_cap", CharacterGraphicsData.OverrideLayer.Headwear, 0),
                    Item("hat_crown", CharacterGraphicsData.OverrideLayer.Headwear, 300),
                    Item("hat_pirate", CharacterGraphicsData.OverrideLayer.Headwear, 0, video: true),
                    Item("hat_wizard", CharacterGraphicsData.OverrideLayer.Headwear, 500, unlockedOnLevel: "simple_003"),
                },
                characterGlasses = new List<CharacterGraphicsData> {
                    Item("glass_round", CharacterGraphicsData.OverrideLayer.Glass, 0),
                    Item("glass_star", CharacterGraphicsData.OverrideLayer.Glass, 200),
                },
                characterAccessories = new List<CharacterGraphicsData> {
                    Item("acc_bow", CharacterGraphicsData.OverrideLayer.Accessory, 0),
                    Item("acc_scarf", CharacterGraphicsData.OverrideLayer.Accessory, 150),
                },
                characterStyles = new List<CharacterSyleData> { Style("gummy", true, TextureModificationType.unchanged), Style("evil", false, TextureModificationType.NewTexture) },
            };
            db.characterGraphicsCollection = c;
            // Copies each item's sprite into the matching layer list in catalogue order, so a
            // sprite's index equals its item's index. This must run after the collection is built,
            // because it reads item.sprite.
            foreach (var item in c.characterHeadwears) db.headwearsSprites.Add(item.sprite);
            foreach (var item in c.characterGlasses) db.glassesSprites.Add(item.sprite);
            foreach (var item in c.characterAccessories) db.accessorySprites.Add(item.sprite);
        }

        /// <summary>
        /// The sprite is looked up by the item id itself. Traced: hat_cap (0, no video) starts
        /// bought, while hat_pirate (0, video) does not.
        /// </summary>
        static CharacterGraphicsData Item(string id, CharacterGraphicsData.OverrideLayer layer, int cost, bool video = false, string unlockedOnLevel = "") {
            // A free item is owned from the start; a video item is got by watching one.
            return new CharacterGraphicsData { id = id, sprite = Build.Sprite(id), layer = layer, cost = cost, videoExclusiveItem = video, unlockedOnLevel = unlockedOnLevel, itemBought = cost == 0 && !video };
        }

        static CharacterSyleData Style(string name, bool acquired, TextureModificationType mod) {
            // Four body entries per body type, named e.g. "gummy slim 0" to "gummy slim 3", all
            // with the style's modification type.
            CharacterSyleData.TextureEntry[] Entries(string body) {
                var entries = new CharacterSyleData.TextureEntry[4];
                for (int i = 0; i < entries.Length; i++) entries[i] = new CharacterSyleData.TextureEntry { textureModType = mod, sprite = Build.Sprite(name + " " + body + " " + i) };
                return entries;
            }
            // A single entry named after the style and part, e.g. "evil releasable head".
            CharacterSyleData.TextureEntry One(string part) { return new CharacterSyleData.TextureEntry { textureModType = mod, sprite = Build.Sprite(name + " " + part) }; }
            // Traced for the two styles: "gummy" (unchanged, acquired) keeps the original faces
            // and bodies, allows colour difference and tints white. "evil" (NewTexture) overrides
            // faces and model bodies and tints purple. The modell head's enum cast keeps the
            // numeric value, so both enums must list their values in the same order.
            return new CharacterSyleData {
                styleAcquired = acquired,
                slimBodySprites = Entries("slim"), normalBodySprites = Entries("normal"), fatBodySprites = Entries("fat"),
                head = One("head"), eyes = One("eyes"), mouth = One("mouth"), releasableHead = One("releasable head"),
                // The customization carousel: a new style brings its own head, faces and bodies and a
                // tint of its own; the first keeps the character's colour.
                modellHead = new CharacterSyleData.ModellHeadEntry { textureModType = (CharacterSyleData.TextureModType)mod, sprite = Build.Sprite(name + " modell head") },
                overrideOriginalFaces = mod == TextureModificationType.NewTexture, faces = CustomizationPanel.Faces(name),
                overrideOriginalModelArray = mod == TextureModificationType.NewTexture, modellBodies = Build.Sprites(name + " modell body", 3),
                allowColorDifference = mod == TextureModificationType.unchanged, colorAffectsBody = true, colorAffectsHead = true,
                tintColor = mod == TextureModificationType.unchanged ? Color.white : new Color(0.4f, 0.2f, 0.5f, 1f),
            };
        }

        /// <summary>The mixer with its groups, and a clip of its own for each sound.</summary>
        static void Audio(AudioConfigDatabase db) {
            // The mixer and its seven groups are loaded by fixed names.
            db.audioMixer = Engine.Asset<AudioMixer>("Master");
            db.musicAudioMixerGroup = Group(db, "Music");
            db.soundAudioMixerGroup = Group(db, "Sound");
            db.ambientAudioMixerGroup = Group(db, "Ambient");
            db.characterAudioMixerGroup = Group(db, "Character");
            db.trapAudioMixerGroup = Group(db, "Trap");
            db.GUIAudioMixerGroup = Group(db, "GUI");
            db.masterAudioMixerGroup = Group(db, "Master");
            // Only fields whose type is exactly CustomClipMemoryFriendly or CustomClip match,
            // because the Type comparison does not match subclasses. Each matching field must
            // already hold an object, since its members are set on the value read back. A
            // memory-friendly clip gets the path "Music/" plus the field name.
            foreach (var f in typeof(AudioConfigDatabase).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                if (f.FieldType == typeof(CustomClipMemoryFriendly))
                    ((CustomClipMemoryFriendly)f.GetValue(db)).audioClipPath = "Music/" + f.Name;
                if (f.FieldType == typeof(CustomClip)) {
                    var clip = (CustomClip)f.GetValue(db);
                    clip.audioClip = Engine.Asset<AudioClip>(f.Name);
                    // A field whose name contains "Panel", "PopUp" or "Selection" goes to the Gui
                    // group; all others go to Character. The clip asset itself is looked up by the
                    // field name.
                    clip.audioMixerGroupType = f.Name.Contains("Panel") || f.Name.Contains("PopUp") || f.Name.Contains("Selection") ? AudioMixerGroupTypes.Gui : AudioMixerGroupTypes.Character;
                }
            }
        }

        /// <summary>
        /// Loads the mixer group by its name alone, e.g. "Music".
        /// </summary>
        static AudioMixerGroup Group(AudioConfigDatabase db, string name) {
            return Engine.Asset<AudioMixerGroup>(name);
        }
    }
}
