/*
 * Wraps the Facebook SDK for login, profile lookup and photo posting. Initialization is started by
 * Start for players of valid age, or by the first read of FBIsLoggedIn. Actions queued through
 * InvokeNowOrOnInitialize run once the SDK reports back. Logins go to HandleLogInChange, which
 * fetches the first name and profile picture and raises onProfileUpdate on each change. Login
 * results, the picture query and posts pass through HandleResult, which logs them and forwards
 * them to the callback last given to PostScreenshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SocialFB : SingletonPersistent<SocialFB>
{
	/// <summary>
	/// Set as soon as FB.Init is called. isFBInitializeComplete is set only when the init callback
	/// arrives, and queued actions wait for that second flag.
	/// </summary>
	bool isFBInitialized = false;
	bool isFBInitializeComplete = false;

	public bool FBIsLoggedIn {
		get {
			// Reading this property starts initialization if nothing has started it yet.
			if (!isFBInitialized){
				FBInit();
			}
			return Facebook.Unity.FB.IsLoggedIn; 
		}
	}


	private string profileFirstName;
	public string ProfileFirstName { get { return profileFirstName; } }
	
	private Texture2D profilePic;
	public Texture2D ProfilePic { get { return profilePic; } }

	private event System.Action onFBInitialized;
		
	private Facebook.Unity.FacebookDelegate<Facebook.Unity.IResult> handleResultCallback;

	void Start(){
		Debug.Log("SocialFB Starting");

		if (SingletonPersistent<PlayerData>.Instance.IsValidAge) {
			FBInit ();
		}

		instance = this;

		DontDestroyOnLoad(gameObject);
	}

	private void FBInit(){
		if (isFBInitialized){
			return;
		}

		isFBInitialized = true;

		Facebook.Unity.FB.Init(OnInitComplete);
	}

	public void Restart()
	{
		Start();
	}

	/// <summary>
	/// The completion flag makes any repeat callback a no-op, so queued actions are not run twice.
	/// </summary>
	private void OnInitComplete ( )
	{
		if (isFBInitializeComplete)
		{
			return;
		}

		isFBInitializeComplete = true;
		
		if (onFBInitialized != null){
			onFBInitialized();
		}
		
		// Cleared after firing so each queued action runs once. Later calls to
		// InvokeNowOrOnInitialize run their action at once.
		onFBInitialized = null;
	}

	public event System.Action onProfileUpdate;

	public void LogOut (){
		Facebook.Unity.FB.LogOut();

		profilePic = null;
		profileFirstName = string.Empty;

		if (onProfileUpdate != null) {
			onProfileUpdate();
		}
	}

	public void LogInRead(){
		Facebook.Unity.FB.LogInWithReadPermissions(new List<string>() {"public_profile", "user_friends"}, HandleLogInChange);
	}

	public void LogInPublish(){
		Facebook.Unity.FB.LogInWithPublishPermissions(new List<string>() {"publish_actions"}, HandleLogInChange);
	}

	public bool HasPublishPermission(){
		// Gives false when there is no current access token or no permission list.
		return (Facebook.Unity.AccessToken.CurrentAccessToken?.Permissions?.Contains("publish_actions")) ?? false;
	}

	private void HandleLogInChange(Facebook.Unity.IResult result){
		if (string.IsNullOrEmpty(result.Error)) {
			// Listeners are told once here, before the profile queries return, and again when the
			// name and the picture arrive.
			if (onProfileUpdate != null){
				onProfileUpdate();
			}

			if (Facebook.Unity.FB.IsLoggedIn) {
				GetProfileData();
			}
		}

		HandleResult(result);
	}

	private void GetProfileData(){
		Facebook.Unity.FB.API("/me?fields=id,first_name", Facebook.Unity.HttpMethod.GET, result => {
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("Could not get user information");
			}
			else if (result.ResultDictionary != null)
			{
				string tempFirstName;
				bool foundFirstName = Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "first_name", out tempFirstName);

				if (foundFirstName)
				{
					profileFirstName = tempFirstName;
					Debug.Log("fb first name is " + profileFirstName);
					
					if (onProfileUpdate != null){
						onProfileUpdate();
					}
				}
				else
				{
					Debug.LogWarning("Could not parse \"first_name\" from fb query results");
				}
			}		
		});
		
		// Asks for the picture URL as JSON instead of a redirect. FetchProfilePic then downloads
		// the image.
		Facebook.Unity.FB.API("/me/picture?redirect=false", Facebook.Unity.HttpMethod.GET, result => {
			if (string.IsNullOrEmpty(result.Error) && !result.Cancelled){
				IDictionary<string, object> data;
				
				if(Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "data", out data)) {
					string pictureUrl;

					if (Facebook.Unity.Utilities.TryGetValue(data, "url", out pictureUrl)) {
						Debug.Log("fb photo url is " + pictureUrl);
						StartCoroutine(FetchProfilePic(pictureUrl));
					}
					else {
						Debug.LogError("Could not parse \"url\" from fb query results" );
					}
				}
				else {
					Debug.LogError("Could not parse \"data\" from fb query results" );
				}
			}

			HandleResult(result);
		});
	}
	
	private IEnumerator FetchProfilePic(string url){
		WWW www = new WWW(url);
		yield return www;

		// Replaces the stored picture with the downloaded texture and tells listeners.
		profilePic = www.texture;

		if (onProfileUpdate != null) {
			onProfileUpdate();
		}
	}

	private void HandleResult(Facebook.Unity.IResult result) {
		if (!string.IsNullOrEmpty(result.Error)){
			Debug.LogError("Facebook error: " + result.Error);
		} else if (result.Cancelled) {
			Debug.Log("Facebook operation cancelled");
		}
		
		// This field keeps its value after a post, so later results that pass through here, such
		// as picture queries, also reach it.
		if (handleResultCallback != null){
			handleResultCallback(result);
		}
	}
	
	public void InvokeNowOrOnInitialize (System.Action func)
	{
		if (isFBInitializeComplete)
		{
			Debug.Log("Facebook initialized, calling function immediately");
			func();
		}
		else
		{
			Debug.Log("Facebook not initialized, onFBInitialized event queued.");
			bool isDuplicate = false;

			if (onFBInitialized != null)
			{
				// Duplicates are found by delegate equality, so the same method on the same target
				// is queued only once.
				foreach (System.Action inv in  onFBInitialized.GetInvocationList())
				{
					if (inv == func)
					{
						isDuplicate = true;
						break;
					}
				}
			}

			if (!isDuplicate)
			{
				onFBInitialized += func;
			}
		}
	}

	public void PostScreenshot(Texture2D tex, string message, Facebook.Unity.FacebookDelegate<Facebook.Unity.IResult> callback = null) {

		if (!HasPublishPermission())
		{
			// Without publish permission, asks for it. After a successful login it calls itself
			// again to post; a cancel ends silently and an error is only logged.
			Facebook.Unity.FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, 

			(Facebook.Unity.ILoginResult result) =>
			{
				if (result.Cancelled)
				{
					return;
				}
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.LogError("facebook publish login error: " + result.Error);
				}
				else
				{
					PostScreenshot(tex, message, callback);
				}
			});

			return;
		}

		handleResultCallback = callback;

		// The texture is sent as a PNG attachment with the message and a link field, and the post
		// goes to the user's photos endpoint.
		byte[] pngData = tex.EncodeToPNG();
		
		WWWForm wwwForm = new WWWForm();
		
		wwwForm.AddBinaryData("image", pngData, "ShazapScreenshot.png");
		wwwForm.AddField("message", message);
		wwwForm.AddField("link", "http://www.game-site.example");		
		
		Facebook.Unity.FB.API("me/photos", Facebook.Unity.HttpMethod.POST, HandleResult, wwwForm);
	}
}
