// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine): the signed-in player and profile look-ups, answered by the Play Games stand-in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }

        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static ISocialPlatform active;

        /// <summary>
        /// The platform in use. The stand-in has one, the Play Games stand-in, which is also what
        /// PlayGamesPlatform.Activate sets.
        /// </summary>
        public static ISocialPlatform Active
        {
            get { return active ?? GooglePlayGames.PlayGamesPlatform.Instance; }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Active.LoadUsers(userIDs, callback);
        }
    }
}
