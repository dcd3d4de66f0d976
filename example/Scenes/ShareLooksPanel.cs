/*
 * Lays out the share-looks panel under the given parent with the Example.Build helpers and wires
 * the parts into its ShareLooksPanelController. It makes one UICharacter slot for each entry in
 * the character config database, then a share button with its reward text inside it. A back button
 * reopens the Main Menu panel through GummyPanelManager.
 */
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>"Share Looks Panel": each character in its saved outfit, the share button with its reward text, and Back.</summary>
    public static class ShareLooksPanel {
        public static void Build(Transform panels) {
            var p = Example.Build.Panel<ShareLooksPanelController>("Share Looks Panel", panels);
            var t = p.transform;
            // The slot count follows the database found under Prefabs.Databases, so three
            // configured characters give slots named Look 1, Look 2 and Look 3.
            int count = Prefabs.Databases.GetComponentInChildren<CharacterConfigDatabase>().characters.Count;
            p.characters = new UICharacter[count];
            for (int i = 0; i < count; i++) p.characters[i] = Character("Look " + (i + 1), t);
            var share = Example.Build.Button("Share", t, p.FacebookShare);
            p.shareButton = share.GetComponent<GuiButton>();
            // The reward text is parented to the share button's own transform, so it sits on the
            // button.
            p.shareButtonText = Example.Build.Text("ShareReward", share.transform);
            p.backButton = Example.Build.Button("ShareBack", t, () => GummyPanelManager.Instance.OpenPanel("Main Menu panel", null)).GetComponent<GuiButton>();
        }

        static UICharacter Character(string name, Transform parent) {
            var go = Example.Build.Ui(name, parent);
            return go.With<UICharacter>(c => {
                c.body = Example.Build.Image("Body", go.transform);
                c.head = Example.Build.Image("Head", go.transform);
                c.eyes = Example.Build.Image("Eyes", go.transform);
                c.mouth = Example.Build.Image("Mouth", go.transform);
                c.accessories = Example.Build.Image("Accessory", go.transform);
                c.glasses = Example.Build.Image("Glasses", go.transform);
                c.headwear = Example.Build.Image("Headwear", go.transform);
            });
        }
    }
}
