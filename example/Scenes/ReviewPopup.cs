/*
 * Lays out the review popup under the given parent through the Example.Build helpers: a panel
 * carrying a ReviewPopupController, a question text, and three buttons whose handlers close the
 * popup through GummyPanelManager before they call the controller.
 */
using UnityEngine;

namespace Example {
    /// <summary>"Review Popup": Rate, Don't ask again and Later; each closes the popup first.</summary>
    public static class ReviewPopup {
        public static void Build(Transform popups) {
            var p = Example.Build.Panel<ReviewPopupController>("Review Popup", popups);
            var t = p.transform;
            Example.Build.Text("ReviewQuestion", t, "Do you like the game? Rate it!");
            Example.Build.Button("Rate", t, () => { Close(); p.Rate(); });
            Example.Build.Button("DontAskAgain", t, () => { Close(); p.DontAskAgain(); });
            Example.Build.Button("Later", t, Close);
        }

        /// <summary>
        /// This name string has to match the panel name given to Panel in Build.
        /// </summary>
        static void Close() { GummyPanelManager.Instance.ClosePopup("Review Popup"); }
    }
}
