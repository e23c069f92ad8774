/*
 * Wraps the game server's REST endpoints in a single persistent component. Each public endpoint
 * method builds a URL from RestDefine constants, collects its fields in a string dictionary, and
 * hands off to one of the generic GET, POST or PUT helpers. Those helpers turn the dictionary into
 * form data, optionally add a Basic authorization header, and start WaitForRequest as a coroutine
 * on this component. WaitForRequest reduces each outcome to one callback of success flag, text and
 * HTTP status code. Several methods read the signed-in user from Define.currentUser, so they
 * depend on it being set before they are called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

public class RequestClient : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to reach Awake and null until then, so callers reading Instance
    /// earlier get null.
    /// </summary>
    private static RequestClient instance = null;

    public static RequestClient Instance { get { return instance; } }

    void Awake()
    {
        // Keeps one live client: a later copy destroys its own game object and returns before
        // DontDestroyOnLoad, while the first one survives scene changes.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public void AuthenticateFacebook(string access_token, Action<bool, string, long> onComplete)
    {
        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("access_token", access_token);

        this.POST(RestDefine.BASE_URL + RestDefine.AUTH_FB, post, onComplete);
    }

    public void CreateUser(string email, string password, string name, Action<bool, string, long> onComplete)
    {
        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("access_token", "YOUR_ACCESS_TOKEN");
        post.Add("email", email);
        post.Add("password", password);
        // name is optional; null or empty leaves the field out of the form entirely rather than
        // sending an empty value.
        if (!string.IsNullOrEmpty(name))
        {
            post.Add("name", name);
        }
        this.POST(RestDefine.BASE_URL + RestDefine.CREATE_USER, post, onComplete);
    }

    public void UpdateUser(int best_score, int score, int coin, string spinner, int level, Action<bool, string, long> onComplete)
    {
        // Without a signed-in user the method only logs and returns, so onComplete is never
        // invoked and a caller waiting on it gets no answer.
        if (Define.currentUser == null)
        {
            Debug.Log("User null");
            return;
        }

        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("access_token", Define.currentUser.token);
        // Each numeric field is sent only when positive, so zero cannot be written through this
        // method; for example UpdateUser(0, 15, 0, null, 3) sends access_token, score=15 and
        // level=3. Adding string.Empty turns the int into its decimal text.
        if (best_score > 0)
        {
            post.Add("best_score", best_score + string.Empty);
        }
        if (score > 0)
        {
            post.Add("score", score + string.Empty);
        }
        if (coin > 0)
        {
            post.Add("coin", coin + string.Empty);
        }
        if (!string.IsNullOrEmpty(spinner))
        {
            post.Add("spinner", spinner);
        }
        if (level > 0)
        {
            post.Add("level", level + string.Empty);
        }

        // The user id is appended after the trailing slash of UPDATE_USER, giving a users/{id}
        // path.
        this.PUT(RestDefine.BASE_URL + RestDefine.UPDATE_USER + Define.currentUser.user.id, post, onComplete);
    }

    public void RemoveAds(Action<bool, string, long> onComplete)
    {
        if (Define.currentUser == null)
        {
            Debug.Log("User null");
            return;
        }

        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("access_token", Define.currentUser.token);

        // For a user id of 42 this yields BASE_URL + "users/42/removeAds".
        this.PUT(RestDefine.BASE_URL + RestDefine.UPDATE_USER + Define.currentUser.user.id + RestDefine.REMOVE_ADS, post, onComplete);
    }

    public void Authenticate(string email, string password, Action<bool, string, long> onComplete)
    {
        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("access_token", "YOUR_ACCESS_TOKEN");

        // Email and password travel in the Basic authorization header built by the five-argument
        // POST overload, not in the form body, which carries only access_token.
        this.POST(RestDefine.BASE_URL + RestDefine.AUTH, post, email, password, onComplete);
    }

    public void GetListSpinner(Action<bool, string, long> onComplete)
    {
        this.GET(RestDefine.BASE_URL + RestDefine.GET_SPINNERS + "?limit=100", onComplete);
    }

    public void GetListBestScores(Action<bool, string, long> onComplete)
    {
        this.GET(RestDefine.BASE_URL + RestDefine.GET_BEST_SCORES, onComplete);
    }

    public void GetListBestScoresByCoin(Action<bool, string, long> onComplete)
    {
        this.GET(RestDefine.BASE_URL + RestDefine.GET_BEST_SCORES_COIN, onComplete);
    }

    public void GetCurrenRank(Action<bool, string, long> onComplete)
    {
        // A GET has no form body, so the token goes into the query string; Define.currentUser must
        // be non-null here.
        this.GET(RestDefine.BASE_URL + RestDefine.GET_CURRENT_RANK + "?access_token=" + Define.currentUser.token, onComplete);
    }

    public void UpdatePassword(string newPassword, Action<bool, string, long> onComplete)
    {
        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("password", newPassword);

        // The stored email and password are read back and passed through AppUtils.Decrypt, then
        // used as Basic credentials for the update; an absent key yields an empty string. The form
        // carries only the new password and no access_token.
        string userEmail = PlayerPrefs.GetString("Email", string.Empty);
        string userPassword = PlayerPrefs.GetString("Password", string.Empty);
        userEmail = AppUtils.Decrypt(userEmail, "ENCRYPTION_KEY_PLACEHOLDER");
        userPassword = AppUtils.Decrypt(userPassword, "ENCRYPTION_KEY_PLACEHOLDER");

        this.PUT(RestDefine.BASE_URL + RestDefine.UPDATE_USER + Define.currentUser.user.id + RestDefine.UPDATE_PASSWORD, post, userEmail, userPassword, onComplete);
    }

    public void AddSpinner(string spinnerID, Action<bool, string, long> onComplete)
    {
        Dictionary<string, string> post = new Dictionary<string, string>();
        post.Add("access_token", Define.currentUser.token);
        post.Add("spinner_id", spinnerID);

        this.PUT(RestDefine.BASE_URL + RestDefine.UPDATE_USER + Define.currentUser.user.id + RestDefine.ADD_SPINNER, post, onComplete);
    }

    /// <summary>
    /// Returns the request right after scheduling it; the result arrives later through onComplete
    /// via WaitForRequest.
    /// </summary>
    public UnityWebRequest GET(string url, Action<bool, string, long> onComplete)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        StartCoroutine(WaitForRequest(www, onComplete));
        return www;
    }

    public UnityWebRequest POST(string url, Dictionary<string, string> post, Action<bool, string, long> onComplete)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        StartCoroutine(WaitForRequest(www, onComplete));
        return www;
    }

    public UnityWebRequest POST(string url, Dictionary<string, string> post, string email, string password, Action<bool, string, long> onComplete)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }

        // The header value is "Basic " followed by the Base64 of the ASCII bytes of
        // "email:password".
        string authen = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(email + ":" + password));
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        www.SetRequestHeader("Authorization", authen);
        StartCoroutine(WaitForRequest(www, onComplete));
        return www;
    }

    public UnityWebRequest PUT(string url, Dictionary<string, string> post, string email, string password, Action<bool, string, long> onComplete)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        // UnityWebRequest.Put sends raw bytes, so the url-encoded form.data is used as the body
        // and the Content-Type header declares it as form fields.
        UnityWebRequest www = UnityWebRequest.Put(url, form.data);
        www.SetRequestHeader("Authorization", "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(email + ":" + password)));
        www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        StartCoroutine(WaitForRequest(www, onComplete));
        return www;
    }

    public UnityWebRequest PUT(string url, Dictionary<string, string> post, Action<bool, string, long> onComplete)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }

        UnityWebRequest www = UnityWebRequest.Put(url, form.data);
        www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        StartCoroutine(WaitForRequest(www, onComplete));
        return www;
    }

    private IEnumerator WaitForRequest(UnityWebRequest www, Action<bool, string, long> onComplete)
    {
        // Suspends the coroutine until the request finishes; everything below runs on Unity's main
        // thread after completion.
        yield return www.Send();

        if (www.error == null)
        {
            Debug.Log(www.responseCode);

            // Only 200 and 201 count as success; any other code that arrives without an error,
            // such as 204, is reported as failure with empty text and that code.
            if (www.responseCode != 200 && www.responseCode != 201)
            {
                if (onComplete != null)
                {
                    onComplete(false, string.Empty, www.responseCode);
                }
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete(true, www.downloadHandler.text, www.responseCode);
                }
            }

        }
        else
        {
            // On error the callback gets the error text instead of a body, along with whatever
            // response code was recorded.
            if (onComplete != null)
            {
                onComplete(false, www.error, www.responseCode);
            }
            Debug.Log(www.error);
        }
    }
}
