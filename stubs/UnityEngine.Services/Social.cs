// Stand-in for the Unity engine's Social API. The default platform has no leaderboard service
// behind it, so every score report answers false.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ReportScore(long score, string board, Action<bool> callback);
    }

    class Local : ISocialPlatform
    {
        public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The Game Center platform exists only on Apple devices; here it is never active.
    public class GameCenterPlatform { }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}
