/*
 * Holds the server base URL and the relative paths RequestClient concatenates to it; UPDATE_USER
 * ends in a slash for the user id and the per-user suffixes start with one.
 */
using UnityEngine;
public class RestDefine
{
	public const string BASE_URL = "https://game-server.example/";

	public const string AUTH_FB = "auth/facebook";

	public const string CREATE_USER = "users";

	public const string AUTH = "auth";

    public const string UPDATE_USER = "users/";

    public const string GET_SPINNERS = "spinners";

    public const string GET_BEST_SCORES = "high-scores";

    public const string GET_BEST_SCORES_COIN = "high-scores/coin";

    public const string GET_CURRENT_RANK = "high-scores/rank";

    public const string UPDATE_PASSWORD = "/password";

    public const string REMOVE_ADS = "/removeAds";

    public const string ADD_SPINNER = "/addSpinner";
}
