// A plain stand-in for the Google Play Games plug-in, not the service: it signs in this machine's
// user and keeps the highest score of each leaderboard while the game runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, long> scores = new();

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void Activate() => Social.Active = instance ??= new PlayGamesPlatform();

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
            callback(true);
        }

        public void ShowLeaderboardUI() => Console.WriteLine("Leaderboard: " + string.Join(", ", scores.Select(pair => pair.Key + " " + pair.Value)));
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            id = Environment.UserName;
            callback(true);
        }
    }
}
