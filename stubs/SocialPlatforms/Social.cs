// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (answered by the Play Games stand-in).
using System;
using GooglePlayGames;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        int rank { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Unity routes this through Social.Active; here it goes to PlayGamesPlatform.Instance
        /// without Activate.
        /// </summary>
        public static SocialPlatforms.ILocalUser localUser
        {
            get { return PlayGamesPlatform.Instance.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            PlayGamesPlatform.Instance.ReportScore(score, board, callback);
        }
    }
}
