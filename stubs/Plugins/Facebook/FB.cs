// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in service that is not logged in; logins, shares, requests and graph calls answer (cancelled or failed) on the next frame. Only a test's FB.TestLogIn logs in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND, ASKFOR, TURN }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IShareResult : IResult { string PostId { get; } }
	public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
	public interface IGraphResult : IResult { IList<object> ResultList { get; } }

	class Result : ILoginResult, IShareResult, IAppRequestResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public string RawResult { get { return MiniJSON.Json.Serialize(ResultDictionary); } }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public string PostId { get { return null; } }
		public string RequestID { get { return null; } }
		public IEnumerable<string> To { get { return new string[0]; } }
		public IList<object> ResultList { get { return new List<object>(); } }
		public static Result Token(AccessToken t) { return new Result { AccessToken = t, ResultDictionary = new Dictionary<string, object> { { "user_id", t.UserId }, { "access_token", t.TokenString } } }; }
		public static Result Cancel() { return new Result { Cancelled = true, ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } }; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		internal AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			TokenString = "test-token-" + userId;
			ExpirationTime = DateTime.UtcNow.AddDays(60);
			Permissions = permissions;
		}
	}

	public static class FB
	{
		static FB() { FrameLoop.OnReset += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>Test hook: logs in as the given user (the only way to log in here).</summary>
		public static void TestLogIn(string userId) { AccessToken.CurrentAccessToken = new AccessToken(userId, new[] { "public_profile", "email", "user_friends" }); }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			Later(() => onInitComplete?.Invoke());
		}
		/// <summary>
		/// The SDK's ActivateApp logs an app activation event; here it does nothing.
		/// </summary>
		public static void ActivateApp() { }
		/// <summary>
		/// The SDK throws when called before FB.Init; these calls never check IsInitialized. The
		/// requested permissions are ignored, since a test login always holds public_profile, email
		/// and user_friends.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Login(callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Login(callback); }
		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) { Answer(callback, Result.Cancel()); }
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) { Answer(callback, Result.Cancel()); }
		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) { Answer(callback, Result.Cancel()); }
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) { Answer(callback, Result.Cancel()); }
		/// <summary>Graph calls fail: there is no Facebook server here.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Answer(callback, new Result { Error = IsLoggedIn ? "Facebook Graph API is not reachable" : "Not logged in" });
		}

		// A login when already logged in (by a test) gives the current token; otherwise the person cancels.
		static void Login(FacebookDelegate<ILoginResult> callback)
		{
			Answer(callback, IsLoggedIn ? Result.Token(AccessToken.CurrentAccessToken) : Result.Cancel());
		}
		static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			if (callback != null) Later(() => callback((T)(IResult)result));
		}
		static void Later(Action action) { FrameLoop.pumps.Add(() => { action(); return true; }); }
	}
}
