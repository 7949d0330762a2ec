// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plugin): sign-in always succeeds with a local id; achievements and scores are printed and kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>
        /// The id that sign-in gives: the PLAY_GAMES_USER_ID environment variable, else
        /// "g-local-1". Tests and the host may set it before signing in.
        /// </summary>
        public static string StandInUserId = Environment.GetEnvironmentVariable("PLAY_GAMES_USER_ID") ?? "g-local-1";

        /// <summary>
        /// What was reported, in order: "unlock &lt;id&gt;", "progress &lt;id&gt; &lt;value&gt;",
        /// "score &lt;board&gt; &lt;value&gt;".
        /// </summary>
        public static readonly List<string> Reports = new List<string>();

        private static PlayGamesPlatform instance;

        private readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// For tests: signs the player out and forgets the reports, so each test starts signed out.
        /// </summary>
        public static void StandInReset()
        {
            Instance.user.SignOut();
            Reports.Clear();
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// Answers at once with one profile a requested id, each with a blank picture.
        /// </summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            IUserProfile[] profiles = new IUserProfile[userIDs.Length];
            for (int i = 0; i < userIDs.Length; i++)
            {
                profiles[i] = new UserProfile(userIDs[i]);
            }
            if (callback != null)
            {
                callback(profiles);
            }
        }

        public void UnlockAchievement(string achievementID, Action<bool> callback)
        {
            Report("unlock " + achievementID, callback);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Report("progress " + achievementID + " " + progress.ToString(System.Globalization.CultureInfo.InvariantCulture), callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Report("score " + board + " " + score, callback);
        }

        private void Report(string line, Action<bool> callback)
        {
            Reports.Add(line);
            Console.WriteLine("PlayGames: " + line);
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        private class UserProfile : IUserProfile
        {
            public UserProfile(string id)
            {
                this.id = id;
                image = new Texture2D();
                image.name = id;
            }

            public string id { get; private set; }

            public Texture2D image { get; private set; }
        }

        private class LocalUser : ILocalUser
        {
            public string id { get; private set; } = "0";

            public Texture2D image
            {
                get { return null; }
            }

            public bool authenticated { get; private set; }

            /// <summary>
            /// Succeeds at once with StandInUserId.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                id = StandInUserId;
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }

            public void SignOut()
            {
                id = "0";
                authenticated = false;
            }
        }
    }
}
