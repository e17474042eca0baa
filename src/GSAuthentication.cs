/*
 * Signs the player into GameSparks once the service is reachable, and keeps the outcome in static
 * fields that other code reads, such as AccountId, Authenticated and Username. Stored player prefs
 * decide the sign-in route, in this priority: saved username and password, Google Play, Twitch,
 * Facebook, then the device. Each successful route stores login-bonus data through
 * GetLoginBonusInfo and fires the logged-in event. A failed social login falls down the same chain
 * toward device login, while device and credential logins retry against one shared counter. The
 * class also schedules local reminder notifications, sets a username with a generated password,
 * and uploads the player's rank.
 */
using Assets.SimpleAndroidNotifications;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using GooglePlayGames;

public class GSAuthentication : MonoBehaviour
{

    /// <summary>
    /// Outcomes passed to FireOnChangeCredentials when SetUserAndDisplayName finishes.
    /// </summary>
    public enum ResponseType
    {
        NameTaken, 
        PasswordMissmatch,
        Timeout,
        Success,
        Locked,
        WrongPassword,
        UnknownError,
    }

    public static GSAuthentication Instance;
    /// <summary>
    /// Retry budget shared by LoginWithDevice and LoginWithCredentials, so a fallback into device
    /// login spends whatever budget is left. Only the ScheduleAuthentication paths reset it to 10;
    /// a direct call to Authenticate keeps the current count.
    /// </summary>
    private static int _retryCount;

    /// <summary>
    /// Filled from the response UserId on a fresh login, or from the existing GameSparks session in
    /// Authenticate.
    /// </summary>
    public static string AccountId;

    /// <summary>
    /// Every successful route sets this to true, and nothing here sets it back to false.
    /// </summary>
    public static bool Authenticated;
    public static bool UserSelectedUsername;
    public static bool GoogleSynced;
    public static bool TwitchSynced;
    public static bool FacebookSynced;

    /// <summary>
    /// Username, _password and HasUsernameAndPassword are filled only by LoadPlayerPrefInfo. Later
    /// pref writes, such as those in SetUserAndDisplayName, reach these fields only after it runs
    /// again.
    /// </summary>
    public static string Username = string.Empty;
    private static string _password = string.Empty;
    public static bool HasUsernameAndPassword;

    public static List<ResponseType> AuthErrors;


    /// <summary>
    /// Prefs must be loaded before ScheduleAuthentication, because it may call Authenticate at
    /// once, and Authenticate picks the login route from those flags.
    /// </summary>
    void Awake()
    {
        // If there is no instance already
        if (Instance == null)
        {
            // Set the Instance
            Instance = this;
            // Do not destroy this object
            DontDestroyOnLoad(gameObject);

            AuthErrors = new List<ResponseType>();

            LoadPlayerPrefInfo();

            ScheduleAuthentication();
        }
        else
        {
            // Destroy this object to avoid two GSAuthentication instances
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Missing keys count as 0, and each flag becomes true only when its stored int is exactly 1.
    /// When UsernamePasswordSet is 1, both credentials are loaded. A stored Username alone marks
    /// the name as chosen but gives no password, so credential login is not used. This method only
    /// sets flags to true and never clears them.
    /// </summary>
    private static void LoadPlayerPrefInfo()
    {
        int usernamePasswordSet = 0;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet))
        {
            usernamePasswordSet = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet);
        }

        if (usernamePasswordSet == 1)
        {
            HasUsernameAndPassword = true;
            UserSelectedUsername = true;
            // An empty stored Password counts as absent, so GeneratedPassword is used instead;
            // that is the value SetUserAndDisplayName writes.
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Password) && PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Password) != string.Empty)
            {
                _password = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Password);
            }
            else
            {
                _password = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.GeneratedPassword);
            }
            Username = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username);
        }
        else if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Username))
        {
            UserSelectedUsername = true;
            Username = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username);
        }

        int googleSynced = 0;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced))
        {
            googleSynced = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced);
        }

        if (googleSynced == 1)
        {
            GoogleSynced = true;
        }

        int twitchSynced = 0;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced))
        {
            twitchSynced = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced);
        }

        if (twitchSynced == 1)
        {
            TwitchSynced = true;
        }

        int facebookSynced = 0;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.FacebookSynced))
        {
            facebookSynced = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.FacebookSynced);
        }

        if (facebookSynced == 1)
        {
            FacebookSynced = true;
        }
    }

    /// <summary>
    /// If GameSparks is not available yet, a handler waits for it. While subscribed, every
    /// notification with available set to true resets the budget and runs Authenticate again.
    /// </summary>
    private void ScheduleAuthentication()
    {
        if (GS.Available)
        {
            _retryCount = 10;
            Authenticate();
        }
        else
        {
            GS.GameSparksAvailable += (available) =>
            {
                if (available)
                {
                    _retryCount = 10;
                    Authenticate();
                }
            };
        }
    }

    /// <summary>
    /// All pending notifications are cancelled and the 3-day and 7-day reminders are scheduled
    /// again on every call. This moves them forward from the latest sign-in.
    /// </summary>
    public void Authenticate()
    {
        NotificationManager.CancelAll();
        ScheduleBasicNotifications();

        bool forceDeviceLogin = false;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.NextLoginBonus))
        {
            // The value is a DateTime.ToBinary string written by GetLoginBonusInfo, and
            // Convert.ToInt64 throws if it is not numeric.
            long nextBonusBinary = Convert.ToInt64(PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.NextLoginBonus));

            DateTime nextBonusDate = DateTime.FromBinary(nextBonusBinary);
            DateTime nowTime = DateTime.Now;

            // The result is now minus the bonus time. Bonus at 18:00 and now 15:00 gives -3h: not
            // due, so a reminder is set 3h out. Now at 19:00 gives +1h, which is at least 0, so a
            // fresh login is forced.
            TimeSpan diffTime = nowTime.Subtract(nextBonusDate);

            if (diffTime.TotalHours >= 0)
            {
                // This only skips reuse of the existing session. The branch below still picks a
                // route by the normal priority, and the new response passes through
                // GetLoginBonusInfo to refresh the bonus state.
                forceDeviceLogin = true;
            }
            else
            {
                ScheduleDailyLoginNotification(diffTime);
            }
        }

		// Reusing a live session calls neither GetLoginBonusInfo nor any cloud save; it only
		// records the id and fires the event.
		if (GS.Authenticated && !forceDeviceLogin)
		{     
			AccountId = GS.GSPlatform.UserId;
			Authenticated = true;

			if (CustomEventDelegator.Instance != null)
			{
				CustomEventDelegator.Instance.FireUserHasLoggedIn();
			}
		}
		else
		{
			if (HasUsernameAndPassword)
			{
				LoginWithCredentials(Username, _password);
			}
			else if (GoogleSynced)
			{
				// If Play Games is not signed in yet, login waits for the userLoggedInToGooglePlay
				// event. Removing the handler before adding it keeps a single subscription when
				// Authenticate runs more than once.
				if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
				{
					LoginWithGoogleAccount();
				}
				else
				{
					CustomEventDelegator.userLoggedInToGooglePlay -= LoginWithGoogleAccount;
					CustomEventDelegator.userLoggedInToGooglePlay += LoginWithGoogleAccount;
				}
			}
			else if (TwitchSynced)
			{
				LoginWithTwitchAccount();
			}
			else if (FacebookSynced)
			{
				LoginWithFacebookAccount();
			}
			else
			{
				LoginWithDevice();
			}
		}
    }

    /// <summary>
    /// Reminders are skipped only when the Notifications key exists and equals 0; a missing key
    /// counts as enabled. Ids are random values from 0 up to, but not including, int.MaxValue.
    /// </summary>
    public void ScheduleBasicNotifications()
    {
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Notifications) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Notifications) == 0)
        {
            return;
        }

        NotificationParams not3Day = new NotificationParams
        {
            Id = UnityEngine.Random.Range(0, int.MaxValue),
            Delay = TimeSpan.FromDays(3),
            Title = ScriptLocalization._3_day_notification_title,
            Message = ScriptLocalization._3_day_notification_text,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Heart,
            SmallIconColor = new Color(0.85f, 0.68f, 0.28f),
            LargeIcon = "app_icon"
        };

        NotificationManager.SendCustom(not3Day);

        NotificationParams not7Day = new NotificationParams
        {
            Id = UnityEngine.Random.Range(0, int.MaxValue),
            Delay = TimeSpan.FromDays(7),
            Title = ScriptLocalization._7_day_notification_title,
            Message = ScriptLocalization._7_day_notification_text,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Heart,
            SmallIconColor = new Color(0.85f, 0.68f, 0.28f),
            LargeIcon = "app_icon"
        };

        NotificationManager.SendCustom(not7Day);
    }

    /// <summary>
    /// The argument is now minus the bonus time, so it is negative while the bonus lies ahead. Its
    /// absolute value, rounded to whole seconds, becomes the delay. For example, -2h30m gives 9000
    /// s.
    /// </summary>
    private static void ScheduleDailyLoginNotification(TimeSpan timeSinceNextBonus)
    {
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Notifications) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Notifications) == 0)
        {
            return;
        }

        TimeSpan notificationTime = TimeSpan.FromSeconds(Math.Round(Math.Abs(timeSinceNextBonus.TotalSeconds)));

        NotificationParams notDate = new NotificationParams
        {
            Id = UnityEngine.Random.Range(0, int.MaxValue),
            Delay = notificationTime,
            Title = ScriptLocalization.Login_bonus_notification_title,
            Message = ScriptLocalization.Login_bonus_notification_text,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Heart,
            SmallIconColor = new Color(0.85f, 0.68f, 0.28f),
            LargeIcon = "app_icon"
        };

        NotificationManager.SendCustom(notDate);
    }

    /// <summary>
    /// Each attempt waits up to 10 s. A response with errors and the error callback take the same
    /// path: retry while the shared budget is above 0, otherwise show the ConnectionTimeout modal.
    /// A fresh budget of 10 allows 11 attempts.
    /// </summary>
    static void LoginWithDevice()
    {
        new DeviceAuthenticationRequest()
            .SetMaxResponseTimeInMillis(10000)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    AccountId = response.UserId;
                    Authenticated = true;

                    GetLoginBonusInfo(response);

                    if (CustomEventDelegator.Instance != null)
                    {
                        CustomEventDelegator.Instance.FireUserHasLoggedIn();
                    }
                }
                else
                {
                    if (_retryCount > 0)
                    {
                        _retryCount--;
                        LoginWithDevice();
                    }
                    else if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }
                }
            }, (error) =>
            {
                if (_retryCount > 0)
                {
                    _retryCount--;
                    LoginWithDevice();
                }
                else if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
            });
    }

    /// <summary>
    /// On success, any cloud save is applied before GetLoginBonusInfo and the logged-in event, so
    /// listeners see the restored state. Errors in the response are retried without looking at
    /// their details.
    /// </summary>
    static void LoginWithCredentials(string username, string password)
    {
        new AuthenticationRequest()
        .SetUserName(username)
        .SetPassword(password)
        .SetMaxResponseTimeInMillis(10000)
        .Send((response) =>
        {
            if (!response.HasErrors)
            {
                AccountId = response.UserId;

                UserSelectedUsername = true;

                Authenticated = true;

				// The cloud save is applied only when the Cloudsave pref is exactly 1.
				if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) == 1)
				{

					string saveData = response.ScriptData.GetString("playerData");

					// "nosave" is the server's marker for an account that has no cloud save, so
					// nothing is parsed or applied; the sign-in still goes on below.
					if (!saveData.Equals("nosave"))
					{
						var scriptdata = JSON.Parse(saveData);

						GameManager.CurrentGameState.ApplyCloudSave(scriptdata, false);
					}
				}

                GetLoginBonusInfo(response);

                if (CustomEventDelegator.Instance != null)
                {
                    CustomEventDelegator.Instance.FireUserHasLoggedIn();
                }
            }
            else
            {
                if (_retryCount > 0)
                {
                    _retryCount--;
                    LoginWithCredentials(username, password);
                }
                else if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
            }

        }, (error) =>
        {
            // A locked account or unrecognised credentials shows its modal at once without using
            // the retry budget. Any other detail is retried like a timeout.
            switch (error.Errors.GetString("DETAILS"))
            {
                case "LOCKED":
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.AccountLocked);
                    }
                    break;
                case "UNRECOGNISED":
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.WrongCredentials);
                    }
                    break;
                default:
                    if (_retryCount > 0)
                    {
                        _retryCount--;
                        LoginWithCredentials(username, password);
                    }
                    else if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }
                    break;
            }
        });
    }

    /// <summary>
    /// This path never retries. Its error callback passes control to the next synced route instead.
    /// </summary>
    private static void LoginWithGoogleAccount()
    {
        string authcode = GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode();

        string displayName = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();

        // With no server auth code, this returns without any fallback, leaving the sign-in state
        // unchanged.
        if (authcode == null || authcode.Equals(string.Empty))
        {
            return;
        }

        // The display name comes from the Play Games profile, and SetSwitchIfPossible is true.
        new GooglePlayConnectRequest()
            .SetCode(authcode)
            .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
            .SetDisplayName(displayName)
            .SetSwitchIfPossible(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // If pwset is missing or false, the Username and UserSelectedUsername loaded
                    // from prefs stay as they are.
                    bool? hasUsername = response.ScriptData.GetBoolean("pwset");
                    if (hasUsername != null)
                    {
                        if (hasUsername == true)
                        {
                            UserSelectedUsername = true;
                            Username = response.DisplayName;
                        }
                    }
                    AccountId = response.UserId;
                    Authenticated = true;

                    GetLoginBonusInfo(response);

                    if (CustomEventDelegator.Instance != null)
                    {
                        CustomEventDelegator.Instance.FireUserHasLoggedIn();
                    }

					// On the social routes, the cloud save is applied after the logged-in event
					// has fired, unlike the credential route.
					if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) == 1)
					{

						string saveData = response.ScriptData.GetString("playerData");

						// This return only leaves the callback early. Sign-in, bonus data and the
						// event have already run, so only the cloud-save step is skipped.
						if (saveData.Equals("nosave"))
						{
							return;
						}

						var scriptdata = JSON.Parse(saveData);

						GameManager.CurrentGameState.ApplyCloudSave(scriptdata, false);
					}
                }
            }, (error) =>
            {
                // The fallback order is Twitch, then Facebook, then device; each of those has its
                // own fallback on failure.
                if (TwitchSynced)
                {
                    LoginWithTwitchAccount();
                }
                else if (FacebookSynced)
                {
                    LoginWithFacebookAccount();
                }
                else
                {
                    LoginWithDevice();
                }
            });
    }

    /// <summary>
    /// The access token is read from prefs with no check for a missing or empty value. The Twitch
    /// display name is not synced.
    /// </summary>
    public static void LoginWithTwitchAccount()
    {
        string accessToken = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.TwitchToken);

        new TwitchConnectRequest()
            .SetAccessToken(accessToken)
            .SetDoNotLinkToCurrentPlayer(false)
            .SetSyncDisplayName(false)
            .SetSwitchIfPossible(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    bool? hasUsername = response.ScriptData.GetBoolean("pwset");
                    if (hasUsername != null)
                    {
                        if (hasUsername == true)
                        {
                            UserSelectedUsername = true;
                            Username = response.DisplayName;
                        }
                    }

                    AccountId = response.UserId;
                    Authenticated = true;

                    GetLoginBonusInfo(response);

                    if (CustomEventDelegator.Instance != null)
                    {
                        CustomEventDelegator.Instance.FireUserHasLoggedIn();
                    }

					if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) == 1)
					{
						string saveData = response.ScriptData.GetString("playerData");

						if (saveData.Equals("nosave"))
						{
							return;
						}


						var scriptdata = JSON.Parse(saveData);

						GameManager.CurrentGameState.ApplyCloudSave(scriptdata, false);
					}
                }
            }, (error) =>
            {
                // A failed Twitch login moves to Facebook if synced, otherwise to device login.
                if (FacebookSynced)
                {
                    LoginWithFacebookAccount();
                }
                else
                {
                    LoginWithDevice();
                }
            });
    }

    /// <summary>
    /// This works the same as the Twitch route but with the stored Facebook token.
    /// </summary>
    public static void LoginWithFacebookAccount()
    {
        string accessToken = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.FacebookToken);

        new FacebookConnectRequest()
            .SetAccessToken(accessToken)
            .SetDoNotLinkToCurrentPlayer(false)
            .SetSyncDisplayName(false)
            .SetSwitchIfPossible(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    bool? hasUsername = response.ScriptData.GetBoolean("pwset");
                    if (hasUsername != null)
                    {
                        if (hasUsername == true)
                        {
                            UserSelectedUsername = true;
                            Username = response.DisplayName;
                        }
                    }

                    AccountId = response.UserId;
                    Authenticated = true;

                    GetLoginBonusInfo(response);

                    if (CustomEventDelegator.Instance != null)
                    {
                        CustomEventDelegator.Instance.FireUserHasLoggedIn();
                    }

					if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) == 1)
					{

						string saveData = response.ScriptData.GetString("playerData");

						if (saveData.Equals("nosave"))
						{
							return;
						}

						var scriptdata = JSON.Parse(saveData);

						GameManager.CurrentGameState.ApplyCloudSave(scriptdata, false);
					}
                }
            }, (error) =>
            {
                // Device login then retries with whatever budget the earlier steps left.
                LoginWithDevice();
            });
    }


    /// <summary>
    /// Each ScriptData field is optional, and a missing one leaves its pref untouched. Prefs are
    /// saved once at the end. Routes that reuse an existing session do not reach this method.
    /// </summary>
    public static void GetLoginBonusInfo(GameSparks.Api.Responses.AuthenticationResponse response)
    {
        // Only an explicit true clears ClaimedLoginDays; false or missing keeps it.
        bool? resetLoginBonus = response.ScriptData.GetBoolean("resetBonus");
        if (resetLoginBonus != null)
        {
            if ((bool)resetLoginBonus)
            {
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.ClaimedLoginDays, 0);
            }
        }

        int? daysInARow = response.ScriptData.GetInt("daysInARow");
        if (daysInARow != null)
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.CurrentLoginDays, (int)daysInARow);
        }

        bool? bonusIsReady = response.ScriptData.GetBoolean("bonus");
        if (bonusIsReady != null)
        {
            if ((bool)bonusIsReady)
            {
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.BonusIsReady, 1);
            }
            else
            {
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.BonusIsReady, 0);
            }
        }

        // nextBonus is read as milliseconds from now, not as an absolute time. For example,
        // 7200000 stores now + 2h, and diff comes out near -2h, so the reminder is set for about
        // 7200 s.
        double? nextLoginBonusDateMillis = response.ScriptData.GetDouble("nextBonus");
        if (nextLoginBonusDateMillis != null)
        {
            DateTime nextLoginBonusDate = DateTime.Now.AddMilliseconds((double)nextLoginBonusDateMillis);
            // This is stored with ToBinary so that Authenticate can rebuild it with
            // DateTime.FromBinary.
            PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.NextLoginBonus, nextLoginBonusDate.ToBinary().ToString());

            TimeSpan diff = DateTime.Now.Subtract(nextLoginBonusDate);
            ScheduleDailyLoginNotification(diff);
        }

        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// An empty name does nothing and fires no event. Otherwise the same string becomes both the
    /// user name and the display name, and the password is replaced with a generated one.
    /// </summary>
    public void SetUserAndDisplayName(string newDisplayName)
    {
		string randomPw = RandomPassGenerator.GetPassword(6); // generate a generic password so the user can log back in with the username if a password was not set.
        
		if(newDisplayName.Length > 0)
        {
			new ChangeUserDetailsRequest()
				.SetUserName(newDisplayName)
				.SetDisplayName(newDisplayName)
				.SetMaxResponseTimeInMillis(10000)
				.SetNewPassword(randomPw)
				.Send((response) =>
					{
						if (!response.HasErrors)
						{
							PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Username, newDisplayName);			
							PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.GeneratedPassword, randomPw);      
							// UsernamePasswordSet = 1 makes the next LoadPlayerPrefInfo use
							// credential login. It uses GeneratedPassword unless a non-empty
							// Password pref exists.
							PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.DenyOnlineGame, 0);
							PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet, 1);

							ZPlayerPrefs.Save();
							UserSelectedUsername = true;
							CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.Success);

                            //Upload rank to GameSparks to Not lose Max Level
                            UploadRank();
						}
						else
						{
							// Both callbacks map errors the same way. Taken username gives
							// NameTaken, unrecognised details give PasswordMissmatch, and any
							// other error is reported as Timeout.
							if (response.Errors.ContainsKey("USERNAME") && response.Errors.GetString("USERNAME").Equals("TAKEN"))
							{
								CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.NameTaken);
							}
							else if (response.Errors.ContainsKey("DETAILS") && response.Errors.GetString("DETAILS").Equals("UNRECOGNISED"))
							{
								CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.PasswordMissmatch);
							}
							else
							{
								CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.Timeout);
							}
						}
					}, (error) =>
						{
							if (error.Errors.ContainsKey("USERNAME") && error.Errors.GetString("USERNAME").Equals("TAKEN"))
							{
								CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.NameTaken);
							}
							else if (error.Errors.ContainsKey("DETAILS") && error.Errors.GetString("DETAILS").Equals("UNRECOGNISED"))
							{
								CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.PasswordMissmatch);
							}
							else
							{
								CustomEventDelegator.Instance.FireOnChangeCredentials(ResponseType.Timeout);
							}
						});
        }
    }

    /// <summary>
    /// This starts a chain of at most three sends.
    /// </summary>
    public void UploadRank()
    {
        UploadRank(3);
    }

    /// <summary>
    /// Each failure lowers tries before the check. Starting from 3, the first failure leaves 2 and
    /// sends again, the next leaves 1 and sends again, and the third leaves 0 and stops, so there
    /// are three sends in all. A successful response is ignored. The rank is read from the game
    /// state on each attempt, and the request is marked durable.
    /// </summary>
    private void UploadRank(int tries)
    {
        new LogEventRequest()
                        .SetEventKey("SetPlayerRank")
                        .SetEventAttribute("rank", GameManager.CurrentGameState.GetRankingLevel())
                        .SetDurable(true)
                        .Send((response) =>
                        {
                        },
                            (error) =>
                            {
                                tries--;
                                if (tries > 0)
                                {
                                    UploadRank(tries);
                                }
                            });

    }
}
