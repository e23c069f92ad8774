// Stand-in for the Facebook SDK for Unity, the sign-in service. Its login dialog is answered by the
// environment variable FB_ACCESS_TOKEN: the access token of the user who signs in; with none, the
// user cancels.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult { }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string token = Environment.GetEnvironmentVariable("FB_ACCESS_TOKEN");
            AccessToken.CurrentAccessToken = string.IsNullOrEmpty(token) ? null : new AccessToken { TokenString = token };
            callback(new LoginResult());
        }
    }
}
