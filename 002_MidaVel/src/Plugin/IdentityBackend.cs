/*
 * Manages the player's identity with the backend. It gets an anonymous device token, refreshes a
 * stored token on start, and replaces it through email login, registration, password recovery or
 * Facebook login. Each successful sign-in goes through TestAndStoreToken, which parses the
 * response into UserToken, persists it through AuthToken and dispatches a notification. Initialize
 * must run first, since it sets DeviceID, registers the profile exporter and gets the token whose
 * UserToken.Id the profile, consent and password calls read. Public methods start coroutines on
 * this component and report back through callbacks.
 */
using FB = Facebook.Unity.FB;
using LoginResult = Facebook.Unity.ILoginResult;
using AccessToken = Facebook.Unity.AccessToken;
using GraphResult = Facebook.Unity.IGraphResult;
using HttpMethod = Facebook.Unity.HttpMethod;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.Networking;
using MidaVel.Plugin.Backend;
using MidaVel.Plugin.SignupWizard;

namespace MidaVel.Plugin
{
	public class IdentityBackend : MonoBehaviour, IIdentity
	{
		/// <summary>
		/// These are names passed to Notifications.Instance.Dispatch. IdentityCreated follows a
		/// newly stored token, IdentityLoaded follows keeping an existing one, and TokenExpired
		/// follows replacing a rejected one.
		/// </summary>
		public static class NotificationIds
		{
			public const string IdentityCreated = "IdentityCreated";
			public const string IdentityLoaded = "IdentityLoaded";
			public const string TokenExpired = "TokenExpired";
			public const string TokenRefreshed = "TokenRefreshed";
			public const string DeviceTokenFailed = "DeviceTokenFailed";

			public const string UserCreated = "UserCreated";

			public const string TermsNeedUpdating = "TermsNeedUpdating";
		}

		const string URL_LOGIN_DEVICE = "https://device-auth.example/login";
		const string URL_LOGIN_FACEBOOK = "https://facebook-auth.example/login?facebook_token={0}&application_id={1}";
		const string URL_LOGIN_EMAIL = "https://email-auth.example/login";
		const string URL_REGISTER_EMAIL = "https://email-auth.example/register";
		const string URL_USERS = "https://users.example/users/{0}";
		const string URL_USEREXISTS = "https://users.example/email";
		const string URL_RECOVER = "https://email-auth.example/password/recovery";
		const string URL_RECOVER_CONFIRM = "https://email-auth.example/password/recovery/confirm";
		const string URL_REFRESH_TOKEN = "https://email-auth.example/token/refresh";
		const string URL_CONSENT = "https://permissions.example/consents/packages?user={0}";

		public static IdentityBackend Instance { get; private set; }

		// Our temp id based on device.
		public string DeviceID { get; private set; }


		string _authToken;
		/// <summary>
		/// The token is kept in PVStorage so it survives restarts. The getter reloads it whenever
		/// the cached value is null or empty, and assigning null deletes the stored key.
		/// </summary>
		public string AuthToken
		{
			get
			{
				if(string.IsNullOrEmpty(_authToken))
				{
					// Try to load it from storage
					_authToken = PVStorage.GetString("JalviVik.AuthToken", null);
				}
				return _authToken;
			}
			set
			{
				if (value == null)
					PVStorage.DeleteKey("JalviVik.AuthToken");
				else
					PVStorage.SetString("JalviVik.AuthToken", value);

				_authToken = value;
			}
		}

		public UserToken UserToken { get; private set; }

		/// <summary>
		/// This is false while no token is held, for example right after Logout.
		/// </summary>
		public bool HasPVUser {
			get {
				if (UserToken == null)
					return false;

				return UserToken.HasPVUser;
			}
		}

		public bool LoggedInWithFB {
			get {
				return FB.IsInitialized && FB.IsLoggedIn;
			}
		}

		public void Awake()
		{
			// A second instance removes only its own component and returns, so Instance keeps
			// pointing at the first one.
			if (Instance)
			{
				Debug.LogError("We should never have more of these and it will be destroyed, kill me please!");
				Destroy(this);
				return;
			}

			Instance = this;

			if(Application.isPlaying)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		/// <summary>
		/// This coroutine runs at startup, and DeviceID defaults to the device's unique identifier.
		/// With no stored token it fetches a device token. With a stored token, it replaces an
		/// invalid one, refreshes a valid one when the network is reachable, or keeps it when
		/// offline.
		/// </summary>
		public IEnumerator Initialize(string id = null)
		{
			UserProfileJsonExporter.Initialize();

			DeviceID = id ?? SystemInfo.deviceUniqueIdentifier;

			// Polls every 0.1 seconds of real time, unaffected by time scale, until the Facebook
			// SDK is ready; with no app id set, this wait is skipped.
			while (!String.IsNullOrEmpty(FB.AppId) && !FB.IsInitialized)
			{
				yield return new WaitForSecondsRealtime(0.1f);
			}

			if (AuthToken == null)
			{
				Debug.Log("Are we logged in on FB? " + FB.IsLoggedIn);
				// A Facebook session with no stored token is ended, so LoggedInWithFB stays false
				// until ConnectWithFacebook logs in again.
				if (FB.IsLoggedIn)
				{
					FB.LogOut();
				}

				// We do not have an AuthToken, we need to login and get the one
				yield return CreateDeviceToken();
			}
			else
			{
				UserToken = UserToken.Create(AuthToken);
				if (!UserToken.IsValid())
				{
					// The token is invalid and we need to get a new device token. This is highly unlikely to happen.
					yield return CreateDeviceToken();
					// This is sent after the device token request finishes, so listeners see
					// TokenExpired after IdentityCreated, or after DeviceTokenFailed if that
					// request failed.
					Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.TokenExpired);
				}
				else if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					bool tokenRefreshSucceeded = false;
					bool tokenRejected = false;
					yield return HttpHelpers.PostCo(URL_REFRESH_TOKEN, "{}", (success, rc, data) =>
					{
						if (success)
						{
							tokenRefreshSucceeded = success;
							// On success the order is TokenRefreshed from TestAndStoreToken, then
							// IdentityLoaded, then the consent check.
							TestAndStoreToken(IdentityBackend.NotificationIds.TokenRefreshed, data);
							Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.IdentityLoaded, UserToken);
							CheckTermsOnLogin();
						}
						else
						{
							// Only a 4xx status other than 408 counts as a rejection. A 401 leads
							// to a new device token, while a 408, or any code outside 400 to 499
							// such as 503, keeps the current token.
							tokenRejected = rc >= 400 && rc < 500 && rc != 408;
							PVLog.LogError("Refreshing token failed. " + rc + " " + data);
						}
					});

					if (!tokenRefreshSucceeded && tokenRejected)
					{
						// The token is invalid and we need to get a new device token. This is highly unlikely to happen.
						yield return CreateDeviceToken();
						Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.TokenExpired);
					}
					else if (!tokenRefreshSucceeded)
					{
						// A server error or timeout: keep the token, as when offline.
						Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.IdentityLoaded, UserToken);
					}
				}
				else
				{
					Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.IdentityLoaded, UserToken);
				}

			}
		}

		/// <summary>
		/// Asks for an anonymous token for DeviceID and the application id. Success stores it with
		/// IdentityCreated; failure dispatches DeviceTokenFailed and leaves UserToken unchanged.
		/// </summary>
		IEnumerator CreateDeviceToken()
		{
			var parameters = new
			{
				device_id = DeviceID,
				application_id = PVSettings.Instance.ApplicationID
			};

			yield return HttpHelpers.PostCo(URL_LOGIN_DEVICE, JsonMapper.ToJson(parameters), (success, rc, data) =>
			{
				if (success)
				{
					TestAndStoreToken(IdentityBackend.NotificationIds.IdentityCreated, data);
				}
				else
				{
					PVLog.LogError("Something went wrong when trying to get the device token: " + data);

					Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.DeviceTokenFailed);
				}
			});
		}

		/// <summary>
		/// If the response does not parse, the current tokens stay as they are and false is
		/// returned. Otherwise the raw response is persisted as AuthToken, so Initialize can
		/// rebuild UserToken from it in the next session.
		/// </summary>
		private bool TestAndStoreToken(string notification, string data)
		{
			UserToken token = UserToken.Create(data);
			if (token == null)
			{
				PVLog.LogError("The token we got was not valid!\n" + data);
				return false;
			}

			UserToken = token;
			AuthToken = data;

			Notifications.Instance.Dispatch(notification, UserToken);

			PVLog.Log("PlayerID: " + UserToken.Id + ". PV user: " + HasPVUser + "");

			return true;
		}

		public void Logout()
		{
			// Delete the profile if any
			AuthToken = null;
			// UserToken stays null until the device token request started below completes, so
			// calls that read UserToken.Id need to wait for IdentityCreated.
			UserToken = null;

			if(FB.IsLoggedIn)
			{
				FB.LogOut();
			}

			// Refetch the default token
			StartCoroutine(CreateDeviceToken());
		}

		public void DoesUserExist(string email, Action<SigninOrCreateResults> callback)
		{
			StartCoroutine(DoesUserExistCo(email, callback));
		}

		/// <summary>
		/// A successful PUT means the email is free, giving SignUp. Status 409 means the email is
		/// already registered, giving EnterPassword. Anything else gives Error.
		/// </summary>
		IEnumerator DoesUserExistCo(string email, Action<SigninOrCreateResults> callback)
		{
			bool success = false;
			long responseCode = 0;
			yield return StartCoroutine(HttpHelpers.PutCo(URL_USEREXISTS, JsonMapper.ToJson(new { email = email }), (s, r, d) =>
			{
				success = s;
				responseCode = r;
			}));

			if (success)
			{
				callback(SigninOrCreateResults.SignUp);
			}
			else if (responseCode == 409)
			{
				callback(SigninOrCreateResults.EnterPassword);
			}
			else
			{
				// Report back with error.
				callback(SigninOrCreateResults.Error);
			}
		}

		public void Login(string email, string password, Action<bool> callback)
		{
			StartCoroutine(LoginCo(email, password, callback));
		}

		/// <summary>
		/// The callback reports whether the returned token parsed and was stored, not only whether
		/// the request succeeded.
		/// </summary>
		IEnumerator LoginCo(string email, string password, Action<bool> callback)
		{
			bool success = false;
			long responseCode = 0;
			string data = string.Empty;
			var parameters = new
			{
				email = email,
				password = password,
				application_id = PVSettings.Instance.ApplicationID
			};

			yield return StartCoroutine(HttpHelpers.PostCo(URL_LOGIN_EMAIL, JsonMapper.ToJson(parameters), (s, r, d) =>
			{
				success = s;
				responseCode = r;
				data = d;
			}));

			if (success)
			{
				// Save the token, so that we can login on future sessions
				bool result = TestAndStoreToken(IdentityBackend.NotificationIds.IdentityCreated, data);

				callback(result);
			}
			else
			{
				Debug.LogError("LoginCo: " + responseCode + " " + data);
				// Report back with error.
				callback(false);
			}
		}

		public void CheckMissingUserData(UserProfile profile, HasMissingUserDataResult callback)
		{
			// A null profile counts as missing data.
			bool hasMissingUserData = profile == null || !profile.HasRequiredUserData();
			callback(hasMissingUserData);
		}

		/// <summary>
		/// Needs a current UserToken for the user id; the callback gets null when the request
		/// fails.
		/// </summary>
		public void GetProfileData(Action<UserProfile> callback)
		{
			var url = string.Format(URL_USERS, UserToken.Id);

			StartCoroutine(HttpHelpers.GetCo(url, (success, r, d) =>
			{
				HttpHelpers.LogResponseError("Get user profile", success, r, d);

				if (success)
				{
					UserProfile profile = UserProfile.FromJson(d);
					callback(profile);
				}
				else
				{
					callback(null);
				}
			}));
		}

		/// <summary>
		/// The profile is serialized through the exporter that Initialize registers, so empty
		/// optional fields are left out. The callback runs whether or not the request succeeded.
		/// </summary>
		public void SetProfileData(UserProfile profile, Action callback)
		{
			var url = string.Format(URL_USERS, UserToken.Id);

			string data = JsonMapper.ToJson(profile);
			Debug.Log("Data: " + data);

			StartCoroutine(HttpHelpers.PutCo(url, data, (success, r, d) =>
			{
				HttpHelpers.LogResponseError("Set user profile", success, r, d);
				callback();
			}));
		}

		public void RecoverPassword(string email, Action<bool> callback)
		{
			StartCoroutine(RecoverPasswordCo(email, callback));
		}

		IEnumerator RecoverPasswordCo(string email, Action<bool> callback)
		{
			bool success = false;
			long responseCode = 0;
			string data = string.Empty;

			yield return StartCoroutine(HttpHelpers.PutCo(URL_RECOVER, JsonMapper.ToJson(new { email = email }), (s, r, d) =>
			{
				success = s;
				responseCode = r;
				data = d;
			}));

			if (!success)
			{
				Debug.LogError("Recover password: " + responseCode + " " + data);
			}

			callback(success);
		}

		public void CreateUser(string email, string password, CreateUserResult callback)
		{
			StartCoroutine(CreateUserCo(email, password, callback));
		}

		/// <summary>
		/// The result starts as OK and is downgraded in the handler: a 409 gives DuplicateUser, and
		/// any other failure or an unparsable token gives Error. The callback runs after the
		/// request finishes.
		/// </summary>
		IEnumerator CreateUserCo(string email, string password, CreateUserResult callback)
		{
			CreateUserResults result = CreateUserResults.OK;

			var parameters = new
			{
				email = email,
				password = password,
				application_id = PVSettings.Instance.ApplicationID
			};

			yield return StartCoroutine(HttpHelpers.PostCo(URL_REGISTER_EMAIL, JsonMapper.ToJson(parameters), (s, r, d) =>
			{
				HttpHelpers.LogResponseError("Create user", s, r, d);

				if (s)
				{
					if (!TestAndStoreToken(IdentityBackend.NotificationIds.IdentityCreated, d))
						result = CreateUserResults.Error;
				}
				else
				{
					result = r == 409 ? CreateUserResults.DuplicateUser : CreateUserResults.Error;
				}
			}));

			callback(result);
		}

		public void VerifyForgotPasswordCode(string code, string email, Action<bool> callback)
		{
			StartCoroutine(VerifyForgotPasswordCodeCo(code, email, callback));
		}

		/// <summary>
		/// The confirm response body is a token, so a correct code signs the user in through
		/// TestAndStoreToken.
		/// </summary>
		IEnumerator VerifyForgotPasswordCodeCo(string code, string email, Action<bool> callback)
		{
			bool success = false;
			string jwtToken = string.Empty;
			yield return StartCoroutine(HttpHelpers.PutCo(URL_RECOVER_CONFIRM, JsonMapper.ToJson(new { email = email, pin = code }), (s, r, d) =>
			{
				success = s;
				jwtToken = d;
			}));

			if (success)
			{
				// Save the token, so that we can login on future sessions
				bool result = TestAndStoreToken(IdentityBackend.NotificationIds.IdentityCreated, jwtToken);

				callback(result);
			}
			else
			{
				callback(false);
			}
		}

		/// <summary>
		/// Gets Facebook read permissions, then exchanges the access token with the backend for a
		/// token of our own. The first callback flag is true only when that token was stored. The
		/// second flag is false only when the email permission was not granted or the token did not
		/// parse. The third argument is always empty.
		/// </summary>
		public void ConnectWithFacebook(ConnectedToFacebook callback)
		{
			var permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");
			permissions.Add("user_birthday");

			Debug.Log("Fb login attempting");
			FB.LogInWithReadPermissions(permissions, (LoginResult result) =>
            {
				Debug.Log("Fb login response " + result);
				if (result.Cancelled)
				{
					// User cancelled first view
					Debug.Log("Fb login cancelled");
					callback(false, true, string.Empty);
				}
				else if (result.Error != null)
				{
					Debug.Log("Fb login error ");
					callback(false, true, string.Empty);
				}
				else if (!result.AccessToken.Permissions.ToList().Contains("email"))
				{
					// Missing the email
					Debug.Log("no permissions");
					callback(false, false, string.Empty);
				}
				else
				{
					AccessToken token = result.AccessToken;
					string url = string.Format(URL_LOGIN_FACEBOOK, token.TokenString, PVSettings.Instance.ApplicationID);

					StartCoroutine(HttpHelpers.GetCo(url, (success, responseCode, data) =>
					{
						Debug.Log("FB received answer from our backend.");

						if (success)
						{
							Debug.Log("token sent succesfully.");
							// all good send back a positive response
							var storeSucceeded = TestAndStoreToken(IdentityBackend.NotificationIds.IdentityCreated, data);
							if (storeSucceeded)
							{
								Debug.Log("token good");
								callback(true, true, string.Empty);
							}
							else
							{
								Debug.Log("token bad");
								callback(false, false, string.Empty);
							}
						}
						else
						{
							if (data != null)
							{
								PVLog.LogError("Error with Facebook auth: " + data);
							}
							callback(false, true, string.Empty);
						}
					}));
				}
			});
		}

		/// <summary>
		/// Builds a partial UserProfile from the Graph result, and fields the result lacks stay
		/// unset, so the exporter leaves them out.
		/// </summary>
		public void GetFacebookProfileData(GotProfileData callback)
		{
			FB.API("/me?fields=birthday,gender,name", HttpMethod.GET, (GraphResult result) =>
			{
				if (result.Error != null)
				{
					callback(false, null, result.Error);
					return;
				}
				UserProfile profile = new UserProfile();
				string birthday;
				int gender = -1;

				if (result.ResultDictionary.ContainsKey("birthday"))
				{
					birthday = result.ResultDictionary["birthday"].ToString();
					// Reorders month/day/year into year-month-day, so 07/14/1990 becomes
					// 1990-07-14; a birthday with fewer than three parts is not set.
					string[] birthdayUnits = birthday.Split('/');
					if (birthdayUnits.Length == 3)
					{
						birthday = (birthdayUnits[2] + '-' + birthdayUnits[0] + '-' + birthdayUnits[1]);
						profile.birthday = birthday;
					}
				};

				if (result.ResultDictionary.ContainsKey("gender"))
				{
					// Gender codes are male 1, female 0 and any other value 2.
					switch(result.ResultDictionary["gender"].ToString())
					{
						case "male": gender = 1; break;
						case "female": gender = 0; break;
						default: gender = 2; break; 
					}
					profile.gender = gender;
				};

				if (result.ResultDictionary.ContainsKey("name"))
				{
					profile.name = result.ResultDictionary["name"].ToString();
				}

				callback(true, profile, string.Empty);
			});
		}

		private void CheckTermsOnLogin()
		{
			// Only users with HasPVUser are checked, and any unaccepted packages are broadcast
			// with TermsNeedUpdating.
			if (UserToken.HasPVUser)
			{
				HasTermsBeenUpdated((updated, permissions) =>
				{
					if (updated)
					{
						Notifications.Instance.Dispatch(IdentityBackend.NotificationIds.TermsNeedUpdating, permissions);
					}
				});
			}
		}

		/// <summary>
		/// Compares the stored consents with PVSettings.LegalPackageIDs. A failed request reports
		/// false with null, and an empty array reports true with null. Otherwise each record with
		/// any of its three flags not equal to 1 is returned, plus a zeroed record for each
		/// configured id the server left out.
		/// </summary>
		public void HasTermsBeenUpdated(HasTermsBeenUpdatedResult callback)
		{
			var url = string.Format(URL_CONSENT, UserToken.Id);

			StartCoroutine(HttpHelpers.GetCo(url, (s, r, d) =>
			{
				if (!s)
				{
					PVLog.LogError("Error retrieving consent data " + r);
					callback(false, null);
				}
				else
				{
					Permission[] permissions = JsonMapper.ToObject<Permission[]>(d);
					if (permissions.Length == 0)
					{
						// The case where we do not have permissions from that application.
						callback(true, null);
						return;
					}

					bool permissionsChanged = false;
					var list = new List<Permission>();
 					foreach (Permission p in permissions)
					{
						if (!(p.consent_form == 1 && p.policy == 1 && p.terms_conditions == 1))
						{
							permissionsChanged = true;
							list.Add(p);
						}
					}

					// if we dont have permissions for all legal packages, return them all as unpermissioned.
					if (permissions.Length < PVSettings.LegalPackageIDs.Length)
					{
						// For example, take configured ids 1, 2 and 3, with the server returning 1
						// fully accepted and 2 with policy 0. The list then gets 2, and then a
						// zeroed 3, so the callback gets true with both.
						var missingIds =
							PVSettings.LegalPackageIDs.Except(
							permissions.Select(p => p.legal_package_id)
							).ToArray();
						for (int i = 0; i < missingIds.Length; i++)
						{
							Permission p = new Permission(0, 0, 0);
							p.legal_package_id = missingIds[i];
							list.Add(p);
							permissionsChanged = true;
						}
					}

					callback(permissionsChanged, list.ToArray());
				}
			}));
		}

		/// <summary>
		/// Sends one record to the same consent URL; the callback is optional and also runs after a
		/// failure.
		/// </summary>
		public void GiveConsent(Permission permission, System.Action callback)
		{
			var url = string.Format(URL_CONSENT, UserToken.Id);
			var data = JsonMapper.ToJson(permission);

			StartCoroutine(HttpHelpers.PutCo(url, data, (success, r, d) =>
			{
				if (!success)
				{
					PVLog.LogError("Give Consent Failed. " + r + " " + data);
				}

				if(callback != null)
				{
					callback();
				}
			}));
		}

		/// <summary>
		/// Sets the password on the user UserToken identifies, so a token must already be stored,
		/// for example by VerifyForgotPasswordCode.
		/// </summary>
		public void SubmitNewPassword(string email, string password, System.Action<bool> callback)
		{
			var url = string.Format(URL_USERS, UserToken.Id);
			StartCoroutine(SubmitNewPasswordCo(password, url, callback));
		}

		IEnumerator SubmitNewPasswordCo(string password, string url, System.Action<bool> callback)
		{
			bool success = false;
			yield return StartCoroutine(HttpHelpers.PutCo(url, JsonMapper.ToJson(new { password = password }), (s, r, d) =>
			{
				HttpHelpers.LogResponseError("Update Password", s, r, d);
				success = s;
			}));

			callback(success);
		}
	}
}
