// Stand-in for the platform's sign-in and social service (player login, achievements, leaderboards, the
// store review request and the native share sheet). It shows nothing and talks to no server: it records
// what the game asked for, so the host and tests can read it back.
using System.Collections.Generic;
using UnityEngine;

public class SocialService
{
    public bool loggedIn;
    public readonly Dictionary<eAchievement, float> achievements = new Dictionary<eAchievement, float>();
    public readonly Dictionary<int, int> incrementalAchievements = new Dictionary<int, int>();
    public readonly Dictionary<eLeaderboard, int> scores = new Dictionary<eLeaderboard, int>();
    public int leaderboardsShown;
    public int achievementsShown;
    public int reviewRequests;
    public readonly List<Texture2D> shared = new List<Texture2D>();

    public bool IsLoggedIn()
    {
        return loggedIn;
    }

    public void Login()
    {
        loggedIn = true;
    }

    public void Logout()
    {
        loggedIn = false;
    }

    /// <summary>An incremental report adds to the progress; any other report sets it.</summary>
    public void ReportAchievement(eAchievement id, float progress, bool incremental = false)
    {
        float current;
        achievements.TryGetValue(id, out current);
        achievements[id] = incremental ? current + progress : progress;
    }

    public void IncrementAchievement(int id, int steps)
    {
        int current;
        incrementalAchievements.TryGetValue(id, out current);
        incrementalAchievements[id] = current + steps;
    }

    /// <summary>Keeps the best score of each leaderboard.</summary>
    public void SubmitScore(eLeaderboard leaderboard, int score)
    {
        int best;
        if (!scores.TryGetValue(leaderboard, out best) || score > best)
        {
            scores[leaderboard] = score;
        }
    }

    public void ShowLeaderboards()
    {
        leaderboardsShown++;
    }

    public void ShowAchievements()
    {
        achievementsShown++;
    }

    public void RequestReview()
    {
        reviewRequests++;
    }

    public void Share(Texture2D image)
    {
        shared.Add(image);
    }
}
