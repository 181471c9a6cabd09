// Stand-in for Google Play Games' PlayGamesPlatform: a local account, saved games and leaderboards in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        internal readonly PlayGamesLocalUser localUser = new PlayGamesLocalUser();
        readonly SavedGameClient savedGame = new SavedGameClient();

        // The player declines the Play Games sign-in: GAME_SIGN_IN=refused, or a test.
        internal static bool SignInRefused = Environment.GetEnvironmentVariable("GAME_SIGN_IN") == "refused";

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGame; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        // One line a score: board, user, score (tab-separated); each user keeps his best score.
        static string BoardFile
        {
            get { return Path.Combine(Application.persistentDataPath, "leaderboards.tsv"); }
        }

        static List<string[]> ReadScores(string board)
        {
            if (!File.Exists(BoardFile))
            {
                return new List<string[]>();
            }
            return File.ReadAllLines(BoardFile).Select(l => l.Split('\t')).Where(c => c.Length == 3 && c[0] == board).ToList();
        }

        internal void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            List<string> lines = File.Exists(BoardFile) ? File.ReadAllLines(BoardFile).ToList() : new List<string>();
            string key = board + "\t" + localUser.id + "\t";
            string old = lines.Find(l => l.StartsWith(key, StringComparison.Ordinal));
            if (old == null || long.Parse(old.Substring(key.Length)) < score)
            {
                lines.Remove(old);
                lines.Add(key + score);
                File.WriteAllLines(BoardFile, lines);
            }
            callback?.Invoke(true);
        }

        /// <summary>
        /// Ignores start, row count, collection and time span: the rank counts all stored best
        /// scores for the board, with 0 when the user has none; the plugin filters by these and
        /// loads asynchronously.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            List<string[]> scores = ReadScores(leaderboardId);
            string[] mine = scores.Find(c => c[1] == localUser.id);
            int rank = mine == null ? 0 : 1 + scores.Count(c => long.Parse(c[2]) > long.Parse(mine[2]));
            callback(new LeaderboardScoreData(localUser.authenticated ? new PlayGamesScore(rank) : null));
        }

        /// <summary>
        /// Prints the board's stored scores, best first, to the console instead of opening the Play
        /// Games leaderboard screen, and ignores the time span.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback)
        {
            Console.WriteLine("[Play Games] leaderboard " + leaderboardId + " (" + span + ")");
            int rank = 1;
            foreach (string[] c in ReadScores(leaderboardId).OrderByDescending(c => long.Parse(c[2])))
            {
                Console.WriteLine("  " + rank++ + ". " + c[1] + " " + c[2]);
            }
            callback?.Invoke(UIStatus.Valid);
        }
    }

    internal class PlayGamesLocalUser : ILocalUser
    {
        public string userName
        {
            get { return Environment.UserName; }
        }

        public string id
        {
            get { return Environment.UserName; }
        }

        bool signedIn;

        public bool authenticated
        {
            get { return signedIn && !PlayGamesPlatform.SignInRefused; }
        }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = !PlayGamesPlatform.SignInRefused;
            callback?.Invoke(signedIn);
        }
    }

    internal class PlayGamesScore : IScore
    {
        public PlayGamesScore(int rank)
        {
            this.rank = rank;
        }

        public int rank { get; private set; }
    }
}
