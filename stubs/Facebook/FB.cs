// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service that is not
// rebuilt: logging in signs in the local player whose id the setting GAME_FACEBOOK_ID gives
// (and first name GAME_FACEBOOK_NAME); without it, the login is cancelled. Shares by the signed-in
// player are recorded and printed.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }

	internal class Result : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		/// <summary>The shares made: link name, caption and description.</summary>
		public static readonly List<(string name, string caption, string description)> shares = new List<(string, string, string)>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void ActivateApp() { }

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string id = Environment.GetEnvironmentVariable("GAME_FACEBOOK_ID");
			var result = new Result();
			if (!string.IsNullOrEmpty(id))
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = id, TokenString = "local-token-" + id };
				result.ResultDictionary["user_id"] = id;
			}
			callback?.Invoke(result);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var result = new Result();
			if (!IsLoggedIn) result.Error = "Not logged in";
			else if (query.StartsWith("/me"))
			{
				result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId;
				result.ResultDictionary["first_name"] = Environment.GetEnvironmentVariable("GAME_FACEBOOK_NAME") ?? "Player";
			}
			else result.Error = "Unsupported query " + query;
			callback?.Invoke(result);
		}

		/// <summary>Posts for the signed-in player (printed with the Debug.Log lines); with nobody signed in, the share is cancelled.</summary>
		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			if (!IsLoggedIn)
			{
				callback?.Invoke(new Result());
				return;
			}
			shares.Add((linkName, linkCaption, linkDescription));
			UnityEngine.Debug.Log($"Facebook post by {AccessToken.CurrentAccessToken.UserId}: {linkName} - {linkCaption} - {linkDescription} ({link})");
			callback?.Invoke(new Result());
		}
	}
}
