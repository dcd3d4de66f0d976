// Stand-in for the publisher's privacy-consent (GDPR) plugin: it shows no popup and asks no server. It
// records the popups the game asked for; the popup's one button accepts, so showing a request's popup
// answers that request with Enable.
using System;
using System.Collections.Generic;

public enum GDPR_Aswer { Unanswered, Enable, Disable }

public enum Privacy_Modified { NotModified, Modified }

public class GDPR
{
    public static readonly GDPR Instance = new GDPR();

    public readonly List<string> shownPopups = new List<string>();
    public bool analyticsEnabled;
    private readonly Dictionary<string, GDPR_Aswer> answers = new Dictionary<string, GDPR_Aswer>();

    public GDPR_Aswer GetRequestTypeAnswer(string requestType)
    {
        GDPR_Aswer answer;
        return answers.TryGetValue(requestType, out answer) ? answer : GDPR_Aswer.Unanswered;
    }

    /// <summary>Answers whether consent must be asked for; here it always must.</summary>
    public void CheckGDPR(Action<bool> callback)
    {
        callback(true);
    }

    public void ShowPopup(string requestType, string title, string body, string buttonText)
    {
        shownPopups.Add(requestType);
        answers[requestType] = GDPR_Aswer.Enable;
    }

    /// <summary>The privacy policy has not changed since it was accepted.</summary>
    public void CheckModified(Action<Privacy_Modified> callback)
    {
        callback(Privacy_Modified.NotModified);
    }

    public void EnableAnalytics()
    {
        analyticsEnabled = true;
    }
}
