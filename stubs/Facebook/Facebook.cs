// Stands in for the Facebook plug-in (Stan's Assets SPFacebook, SA_Singleton, FacebookUserInfo, FB_APIResult) and the Facebook SDK's FB.AppEvents: a local sign-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.StandIn;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	// The scene's instance, else a new GameObject with T kept across scenes.
	public static T Instance
	{
		get
		{
			if (_instance == null)
				_instance = Engine.Find<T>();
			if (_instance == null)
			{
				GameObject holder = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<T>();
			}
			return _instance;
		}
	}

	public static T instance { get { return Instance; } }
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
	// The account Login signs in with, and its friends: from CANGKULAN_FACEBOOK_ID, _NAME and _FRIENDS (ids, comma-separated), or set by a test.
	public static string StandInId = Setting("ID") ?? "100001";
	public static string StandInName = Setting("NAME") ?? "Facebook Player";
	public static List<FacebookUserInfo> StandInFriends = (Setting("FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
		.Select(id => new FacebookUserInfo(new Hashtable { { "id", id }, { "name", id } })).ToList();

	static string Setting(string name)
	{
		string value = Environment.GetEnvironmentVariable("CANGKULAN_FACEBOOK_" + name);
		return string.IsNullOrEmpty(value) ? null : value;
	}

	// The sign-in the SDK keeps on the device (id, name, token), restored by Init.
	class SignIn { public string Id { get; set; } public string Name { get; set; } public string Token { get; set; } }
	static string SignInFile { get { return Path.Combine(Application.persistentDataPath, "facebook.json"); } }
	SignIn _signIn;

	public event Action OnInitCompleteAction = delegate { };
	public event Action<FB_APIResult> OnAuthCompleteAction = delegate { };
	public event Action<FB_APIResult> OnUserDataRequestCompleteAction = delegate { };
	public event Action<FB_APIResult> OnFriendsDataRequestCompleteAction = delegate { };

	public bool IsInited { get; private set; }
	public bool IsLoggedIn { get; private set; }
	public string AccessToken { get; private set; }
	public FacebookUserInfo userInfo { get; private set; }
	public List<FacebookUserInfo> friendsList { get; private set; }

	public void Init()
	{
		Engine.NextFrame(() =>
		{
			IsInited = true;
			if (File.Exists(SignInFile))
			{
				_signIn = JsonSerializer.Deserialize<SignIn>(File.ReadAllText(SignInFile));
				IsLoggedIn = true;
				AccessToken = _signIn.Token;
			}
			OnInitCompleteAction();
		});
	}

	public void Login(params string[] scopes)
	{
		Engine.NextFrame(() =>
		{
			if (!IsInited)
			{
				OnAuthCompleteAction(FB_APIResult.Failed("Facebook is not initialised"));
				return;
			}
			IsLoggedIn = true;
			AccessToken = "fb-" + StandInId;
			_signIn = new SignIn { Id = StandInId, Name = StandInName, Token = AccessToken };
			File.WriteAllText(SignInFile, JsonSerializer.Serialize(_signIn));
			OnAuthCompleteAction(new FB_APIResult(true, JsonSerializer.Serialize(new Dictionary<string, string> { { "access_token", AccessToken } }), null));
		});
	}

	public void LoadUserData()
	{
		Engine.NextFrame(() =>
		{
			if (!IsLoggedIn)
			{
				OnUserDataRequestCompleteAction(FB_APIResult.Failed("Not logged in"));
				return;
			}
			var data = new Dictionary<string, string> { { "id", _signIn.Id }, { "name", _signIn.Name } };
			userInfo = new FacebookUserInfo(data);
			OnUserDataRequestCompleteAction(new FB_APIResult(true, JsonSerializer.Serialize(data), null));
		});
	}

	public void LoadFrientdsInfo(int limit)
	{
		Engine.NextFrame(() =>
		{
			if (!IsLoggedIn)
			{
				OnFriendsDataRequestCompleteAction(FB_APIResult.Failed("Not logged in"));
				return;
			}
			friendsList = (_signIn.Id == StandInId ? StandInFriends : new List<FacebookUserInfo>()).Take(limit).ToList();
			var data = friendsList.Select(f => new Dictionary<string, string> { { "id", f.id }, { "name", f.name } }).ToList();
			OnFriendsDataRequestCompleteAction(new FB_APIResult(true, JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data } }), null));
		});
	}
}

public class FacebookUserInfo
{
	// Sizes are the game's FacebookProfileImageSize (src/FacebookEnums.cs, which stubs cannot see): large, normal, small, square.
	private readonly Dictionary<string, Texture2D> _images = new Dictionary<string, Texture2D>();

	public event Action<FacebookUserInfo> OnProfileImageLoaded = delegate { };

	public string id { get; private set; }
	public string name { get; private set; }

	public FacebookUserInfo(IDictionary json)
	{
		id = json.Contains("id") ? Convert.ToString(json["id"]) : string.Empty;
		name = json.Contains("name") ? Convert.ToString(json["name"]) : string.Empty;
	}

	public Texture2D GetProfileImage(Enum size)
	{
		Texture2D image;
		return _images.TryGetValue(size.ToString(), out image) ? image : null;
	}

	// A blank picture named after the id, sized as Facebook's sizes are.
	public void LoadProfileImage(Enum size)
	{
		Engine.NextFrame(() =>
		{
			if (GetProfileImage(size) == null)
			{
				int side = size.ToString() == "large" ? 200 : size.ToString() == "normal" ? 100 : 50;
				_images[size.ToString()] = new Texture2D(side, side) { name = id };
			}
			OnProfileImageLoaded(this);
		});
	}
}

public class FB_APIResult
{
	public bool IsSucceeded { get; private set; }
	public string Responce { get; private set; }
	public string Error { get; private set; }

	public FB_APIResult(bool isSucceeded, string responce, string error)
	{
		IsSucceeded = isSucceeded;
		Responce = responce;
		Error = error;
	}

	internal static FB_APIResult Failed(string error) { return new FB_APIResult(false, string.Empty, error); }
}

public static class SPFacebookAnalytics
{
	/// <summary>
	/// Only writes to the Unity log; the real call reports the app activation to Facebook.
	/// </summary>
	public static void ActivateApp() { Debug.Log("Facebook analytics: ActivateApp"); }
}

public sealed class FB
{
	public static class AppEvents
	{
		/// <summary>
		/// Nothing is sent to Facebook; the event and its value and parameters are only written to
		/// the Unity log.
		/// </summary>
		public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			string details = parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Facebook app event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : string.Empty) + details);
		}
	}
}
