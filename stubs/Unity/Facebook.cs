// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in and social service. A stand-in user logs in
// and is granted what is asked; the Graph calls that the game makes are answered from scores kept here.
// A login dialog answers in the next frame, and a login asked for while one is open is refused. Graph answers
// are objects, so ResultList is null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IShareResult : IResult { string PostId { get; } }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
        Texture2D Texture { get; }
    }

    class Result : ILoginResult, IAppInviteResult, IShareResult, IGraphResult
    {
        public Result(Dictionary<string, object> answer, bool cancelled = false)
        {
            ResultDictionary = answer;
            RawResult = JsonSerializer.Serialize(answer);
            Cancelled = cancelled;
            if (answer.TryGetValue("error", out object error)) Error = (string)((Dictionary<string, object>)error)["message"];
            if (answer.TryGetValue("post_id", out object post)) PostId = (string)post;
        }

        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
        public string PostId { get; }
        public IList<object> ResultList { get; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(IEnumerable<string> permissions) { Permissions = permissions.ToList(); }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public IEnumerable<string> Permissions { get; }
    }

    public static class FB
    {
        const string UserId = "10001";
        const string UserName = "Player";
        static readonly Dictionary<string, (string name, long score)> scores = new Dictionary<string, (string, long)>();
        static bool deauthorized;
        static int posts;
        static Action login;

        // Test hooks: the next login is cancelled; the user removes the app (Graph calls then fail until a new login).
        public static bool CancelNextLogin;
        public static void Deauthorize() => deauthorized = true;
        public static void SetScore(string userId, string name, long score) => scores[userId] = (name, score);

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
        public static string AppId => "100200300";

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("FB: app activated");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(permissions, callback);
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(permissions, callback);

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (login != null && Engine.Pending(login))
            {
                callback(new Result(new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { ["message"] = "A login is already in progress" } }));
                return;
            }
            login = () => Answer(permissions, callback);
            Engine.Later(login);
        }

        static void Answer(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (CancelNextLogin)
            {
                CancelNextLogin = false;
                callback(new Result(new Dictionary<string, object> { ["cancelled"] = true }, true));
                return;
            }
            IEnumerable<string> granted = AccessToken.CurrentAccessToken?.Permissions ?? Enumerable.Empty<string>();
            AccessToken.CurrentAccessToken = new AccessToken(granted.Union(permissions));
            deauthorized = false;
            Debug.Log("FB: logged in with " + string.Join(", ", AccessToken.CurrentAccessToken.Permissions));
            callback(new Result(new Dictionary<string, object> { ["user_id"] = UserId, ["granted_permissions"] = AccessToken.CurrentAccessToken.Permissions.ToList() }));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("FB: logged out");
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("FB: shared " + contentURL + (photoURL == null ? "" : " with image " + photoURL));
            // The share succeeds at once with no dialog, so it is never cancelled, unlike the SDK,
            // which shows a share dialog to the user.
            callback?.Invoke(new Result(new Dictionary<string, object> { ["post_id"] = UserId + "_" + ++posts }));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = Graph(query.TrimStart('/'), method, formData);
            callback?.Invoke(result);
        }

        /// <summary>
        /// The WWWForm is dropped and Graph sees no form data, whereas the SDK sends the form with
        /// the request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData) => API(query, method, callback, (IDictionary<string, string>)null);

        static Result Graph(string path, HttpMethod method, IDictionary<string, string> form)
        {
            if (!IsLoggedIn || deauthorized)
            {
                string message = IsLoggedIn ? "Error validating access token: The user has not authorized application " + AppId + "." : "An active access token must be used to query information about the current user.";
                return new Result(new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { ["message"] = message, ["type"] = "OAuthException", ["code"] = 190 } });
            }
            if (path == "me/scores" && method == HttpMethod.POST)
            {
                scores[UserId] = (UserName, long.Parse(form["score"]));
                return new Result(new Dictionary<string, object> { ["success"] = true });
            }
            if (path == AppId + "/scores")
            {
                List<object> data = scores.OrderByDescending(s => s.Value.score).Select(s => (object)new Dictionary<string, object>
                {
                    ["score"] = s.Value.score,
                    ["user"] = new Dictionary<string, object> { ["id"] = s.Key, ["name"] = s.Value.name },
                }).ToList();
                return new Result(new Dictionary<string, object> { ["data"] = data });
            }
            if (path.Contains("/picture"))
            {
                // Any picture query gives a blank 100 by 100 texture, whatever size or user is
                // asked for, instead of the real image.
                return new Result(new Dictionary<string, object>()) { Texture = new Texture2D(100, 100) };
            }
            if (path == "me/photos" && method == HttpMethod.POST)
            {
                return new Result(new Dictionary<string, object> { ["id"] = (++posts).ToString(), ["post_id"] = UserId + "_" + posts });
            }
            return new Result(new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { ["message"] = "Unknown path components: /" + path, ["code"] = 2500 } });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Debug.Log("FB: invite sent for " + appLinkUrl);
                // The invite completes at once with didComplete set, without the dialog the SDK
                // shows.
                callback?.Invoke(new Result(new Dictionary<string, object> { ["didComplete"] = true }));
            }
        }
    }
}
