// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in service, not rebuilt. Init succeeds; sign-in and Graph calls are refused.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public class AccessToken
	{
		// Nobody is ever signed in.
		public static AccessToken CurrentAccessToken
		{
			get { return null; }
		}

		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		AccessToken()
		{
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			// Fixed to false here, as CurrentAccessToken is fixed to null, whereas the SDK reports
			// the signed-in user.
			get { return false; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// Calls back at once with an error and shows no sign-in dialog, unlike the SDK.
			if (callback != null)
				callback(new Result("Facebook sign-in is not available"));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
		{
			if (callback != null)
				callback(new Result("Facebook Graph API is not available (" + method + " " + query + ")"));
		}

		class Result : ILoginResult, IGraphResult
		{
			public string Error { get; private set; }
			public IDictionary<string, object> ResultDictionary { get; private set; }

			public Result(string error)
			{
				Error = error;
				ResultDictionary = new Dictionary<string, object>();
			}
		}
	}
}
