/*
 * Connects the game to Facebook login and AWS: Cognito for identity and synced preferences,
 * DynamoDB for level metadata and usernames, and S3 for serialized level files and thumbnails.
 * Awake starts the Facebook SDK, Start builds the Cognito credentials and opens the synced
 * preference dataset, and a successful Facebook login passes its token to Cognito, whose identity
 * callback creates the DynamoDB and S3 clients. Every storage call is asynchronous and reports
 * back through a callback or by filling lists on LevelCreatorMenu.Instance. Paged queries keep
 * their DynamoDB continuation keys in fields, so later calls resume where the previous page ended.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync;
using Amazon.CognitoSync.SyncManager;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Assets.Scripts.Helpers;
using Assets.Scripts.UI;
using LevelCreator;
using UnityEngine.Purchasing;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class AWSManager : MonoBehaviour
	{
		/// <summary>
		/// S3 bucket for level data; each level is stored under "&lt;levelId&gt;-public" and
		/// "&lt;levelId&gt;-private" keys.
		/// </summary>
		private static string _dataBucket = "leveldata";
		/// <summary>
		/// S3 bucket for thumbnails, keyed by the bare level id.
		/// </summary>
		private static string _thumbBucket = "levelthumbs";
		/// <summary>
		/// Page size used only by QueryCreate; the discover queries use a fixed 20.
		/// </summary>
		private static int _queryLimit = 100;

		private const string TABLE_USERS = "lc_users";
		private const string TABLE_LEVELS = "lc_levels";

		private string _appLink_Android = "https://play.google.com/store/apps/details?id=com.pelvavan.acrosplat";
		private string _appLink_iOS = "https://itunes.apple.com/us/app/acrosplat/id1097981861?ls=1&mt=8";

		private static readonly string[] _fbAdminIds =
		{
			"FB_ADMIN_ID_1",
			"FB_ADMIN_ID_2"
		};

		/// <summary>
		/// Reads the Cognito identity cached on _credentials, so it needs Start to have run, and it
		/// is only the logged-in identity after IdentityReceived succeeds.
		/// </summary>
		public string LocalAuthorId
		{
			get { return _credentials.GetCachedIdentityId(); }
		}

		private LevelCreationData _currentLevelObject_Public;

		public LevelCreationData CurrentLevelObject_Public
		{
			get { return _currentLevelObject_Public; }
			set { _currentLevelObject_Public = value; }
		}

		private LevelCreationData _currentLevelObject_Private;

		public LevelCreationData CurrentLevelObject_Private
		{
			get { return _currentLevelObject_Private; }
			set { _currentLevelObject_Private = value; }
		}

		private LevelCreationData _currentLevelMeta;

		public LevelCreationData CurrentLevelMeta
		{
			get { return _currentLevelMeta; }
			set { _currentLevelMeta = value; }
		}

		/// <summary>
		/// Static, so every instance shares it; it stays null until Start opens it, and until then
		/// the SetPref calls do nothing and the GetPref calls return their defaults.
		/// </summary>
		private static Dataset _awsPrefs;

		/// <summary>
		/// Values are stored as strings; GetPrefInt parses them back.
		/// </summary>
		public static void SetPrefInt(string key, int val)
		{
			if (_awsPrefs != null)
				_awsPrefs.Put(key, val.ToString());
		}

		public static void SetPrefString(string key, string val)
		{
			if (_awsPrefs != null)
				_awsPrefs.Put(key, val);
		}

		public static void SetPrefBool(string key, bool val)
		{
			if (_awsPrefs != null)
				_awsPrefs.Put(key, val.ToString());
		}

		/// <summary>
		/// Returns defaultValue when the dataset isn't open, when Get throws (the exception is
		/// swallowed), when the stored string is null or empty, or when it doesn't parse; for
		/// example a stored "abc" gives defaultValue.
		/// </summary>
		public static int GetPrefInt(string key, int defaultValue)
		{
			if (_awsPrefs != null)
			{
				var strVal = "";
				try
				{
					strVal = _awsPrefs.Get(key);
				}
				catch
				{

				}
				if (string.IsNullOrEmpty(strVal))
					return defaultValue;

				int val;
				if (int.TryParse(strVal, out val))
					return val;
				return defaultValue;
			}
			return defaultValue;
		}

		/// <summary>
		/// An empty stored string counts as missing and yields defaultValue.
		/// </summary>
		public static string GetPrefString(string key, string defaultValue)
		{
			if (_awsPrefs != null)
			{
				var val = "";
				try
				{
					val = _awsPrefs.Get(key);
				}
				catch
				{

				}
				if (string.IsNullOrEmpty(val))
					return defaultValue;
				return val;
			}
			return defaultValue;
		}

		/// <summary>
		/// Parses with bool.TryParse, which accepts the "True"/"False" text that SetPrefBool writes
		/// through ToString.
		/// </summary>
		public static bool GetPrefBool(string key, bool defaultValue)
		{
			if (_awsPrefs != null)
			{
				var strVal = "";
				try
				{
					strVal = _awsPrefs.Get(key);
				}
				catch
				{

				}
				if (string.IsNullOrEmpty(strVal))
					return defaultValue;

				bool val;
				if (bool.TryParse(strVal, out val))
					return val;
				return defaultValue;
			}
			return defaultValue;
		}

		//************************************************************

		private CognitoAWSCredentials _credentials;

		private AmazonS3Client _s3Client;

		private AmazonDynamoDBClient _dbClient;

		private DynamoDBContext _context;

		private CognitoSyncManager _syncManager;

		/// <summary>
		/// The Facebook SDK may already be initialized by an earlier load, so the init branch and
		/// the else branch both end by activating the app and refreshing the login lock.
		/// </summary>
		private void Awake()
		{
			if (!FB.IsInitialized)
			{
				// Initialize the Facebook SDK
				UnityInitializer.AttachToGameObject(this.gameObject);
				FB.Init(() =>
				{
					// Signal an app activation App Event
					FB.ActivateApp();
					// Continue with Facebook SDK
					CheckFBStatus();
				}, null);
			}
			else
			{
				FB.ActivateApp();
				CheckFBStatus();
			}
		}

		private void Start()
		{
			// All later AWS clients and LocalAuthorId depend on this object, so no AWS call may
			// run before Start.
			_credentials = new CognitoAWSCredentials(
				"YOUR_COGNITO_IDENTITY_POOL_ID", // identity pool ID
				RegionEndpoint.USWest2 // Region
			);

			_syncManager = new CognitoSyncManager(_credentials,
				new AmazonCognitoSyncConfig
				{
					RegionEndpoint = RegionEndpoint.USWest2
				});

			// Opens the shared preference dataset and starts a sync in the background; preference
			// reads made before the sync finishes see whatever is stored locally.
			_awsPrefs = _syncManager.OpenOrCreateDataset("awsPrefs");
			_awsPrefs.SynchronizeAsync();
		}


		/// <summary>
		/// Locks the create button unless Facebook is initialized and logged in; the login error
		/// panel is shown only when a caller asks for it, which FacebookLoginCallback does after a
		/// failed login.
		/// </summary>
		private void CheckFBStatus(bool shouldShowError = false)
		{
			if (FB.IsInitialized && FB.IsLoggedIn)
			{
				Manager.MainMenu.menuTitle.createButtonLock.SetActive(false);
			}
			else
			{
				Manager.MainMenu.menuTitle.createButtonLock.SetActive(true);
				if (shouldShowError)
					Manager.MainMenu.loginError.SetActive(true);
			}
		}

		private void FacebookLoginCallback(ILoginResult result)
		{
			if (FB.IsLoggedIn)
			{
				CheckFBStatus();
				AddFacebookTokenToCognito();
			}
			else
			{
				CheckFBStatus(true);
			}
		}

		/// <summary>
		/// Switches on the developer test levels only when the Graph call succeeded and the
		/// returned id is in _fbAdminIds.
		/// </summary>
		private void FacebookNameResult(IGraphResult result)
		{
			if (result.Error == null)
			{
				if (_fbAdminIds.Contains(result.ResultDictionary["id"].ToString()))
				{
					DeveloperTestLevels.Instance.SetActive();
				}
			}
		}

		/// <summary>
		/// The Graph profile request runs in parallel with the Cognito steps. The Facebook token
		/// must be added as a login before requesting the identity id, so the id returned belongs
		/// to the authenticated user.
		/// </summary>
		private void AddFacebookTokenToCognito()
		{
			FB.API("/me?fields=id,first_name", HttpMethod.GET, FacebookNameResult);
			_credentials.AddLogin("graph.facebook.com", AccessToken.CurrentAccessToken.TokenString);
			_credentials.GetIdentityIdAsync(IdentityReceived);
		}

		/// <summary>
		/// On success creates the AWS clients before opening the level creator menu, since the
		/// menu's work uses them; on failure nothing happens and the clients stay unset.
		/// </summary>
		private void IdentityReceived(AmazonCognitoIdentityResult<string> result)
		{
			if (result.Exception == null)
			{
				GetClientAndContext();
				Manager.MainMenu.ShowLevelCreatorMenu();
			}
		}

		//**************************************************************

		private string _username;

		/// <summary>
		/// Names are lowercased before both the lookup and the save, so names differing only in
		/// case count as the same. The lookup asks the username index for at most one match; an
		/// empty result saves the name through SetUsername, a match or a failed query reports
		/// false.
		/// </summary>
		public void TrySetUsername(string newUsername, Action<bool> AfterTry)
		{
			newUsername = newUsername.ToLower();
			_dbClient.QueryAsync(new QueryRequest
			{
				TableName = TABLE_USERS,
				IndexName = "username-index",
				Limit = 1,
				KeyConditionExpression = "username = :v_name",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue> {{":v_name", new AttributeValue {S = newUsername}}}
			}, result =>
			{
				if (result.Exception != null)
				{
					// A failed lookup can't tell whether the name is free.
					CustomLogger.LogError("Result " + result.Exception.Message);
					AfterTry(false);
					return;
				}
				if (result.Response == null || result.Response.Items.Count < 1)
				{
					// no results are found, set username as desired
					SetUsername(newUsername, AfterTry);
				}
				else
				{
					// result is already in use
					AfterTry(false);
				}
			});
		}

		/// <summary>
		/// Saves a record keyed by the Cognito identity, so a second call for the same user
		/// replaces that user's earlier name.
		/// </summary>
		public void SetUsername(string newUsername, Action<bool> AfterTry)
		{
			LCUsername lcUser = new LCUsername
			{
				userId = LocalAuthorId,
				username = newUsername
			};
			
			_context.SaveAsync(lcUser, result =>
			{
				if (result.Exception == null)
					AfterTry(true);
				else
				{
					CustomLogger.LogError(result.Exception.Message);
					AfterTry(false);
				}
			});
		}

		/// <summary>
		/// Loads the current user's record and caches the name in _username, which CreateAll and
		/// UpdatePlayerMeta later write into level records; reports false both on error and when
		/// the user has no name yet.
		/// </summary>
		public void GetUsername(Action<bool> AfterTry)
		{
			_context.LoadAsync<LCUsername>(LocalAuthorId, result =>
			{
				if (result.Exception != null)
				{
					Debug.LogException(result.Exception);
					AfterTry(false);
					return;
				}

				if (result.Result != null)
				{
					_username = result.Result.username;
					AfterTry(true);
				}
				else
					AfterTry(false);
			});
		}
		
		/// <summary>
		/// Already logged in skips the Facebook prompt and goes straight to Cognito; otherwise
		/// FacebookLoginCallback continues after the prompt.
		/// </summary>
		public void LoginLevelCreator()
		{
			if (FB.IsLoggedIn)
			{
				AddFacebookTokenToCognito();
			}
			else
			{
				var permissions = new List<string>()
				{
					"email",
					"public_profile"
				};
				FB.LogInWithReadPermissions(
					permissions,
					FacebookLoginCallback
					);
			}
		}
		
		/// <summary>
		/// Opens the Facebook feed dialog; the result is passed to FeedCallback, which does nothing
		/// with it.
		/// </summary>
		public void LoginToShare(string linkName, string linkCaption, string linkDescription)
		{
			Uri linkTarget = new Uri(_appLink_Android);

			FB.FeedShare(
				string.Empty,
				linkTarget,
				linkName,
				linkCaption,
				linkDescription,
				new Uri("http://www.studio.example/images/app-icon-120x120.png"),
				string.Empty,
				FeedCallback
				);
		}

		public void ShareGameViaFacebook()
		{
			LoginToShare(
				"AcroSplat",
				"Having fun, mixing paint",
				"Join the iconic Red, Blue, Yellow, Purple, Orange and yes, even Green blobs as they set out to join the circus"
			);
		}

		private void FeedCallback(IShareResult result)
		{

		}


		//*********************************************************************

		public void GetClientAndContext()
		{
			AmazonDynamoDBConfig ddbConfig = new AmazonDynamoDBConfig();
			ddbConfig.ServiceURL = "dynamodb.us-west-2.amazonaws.com";
			ddbConfig.RegionEndpoint = RegionEndpoint.USWest2;
			ddbConfig.Timeout = new System.TimeSpan(0, 0, 16);

			AmazonS3Config s3Config = new AmazonS3Config();
			s3Config.ServiceURL = "s3-us-west-2.amazonaws.com";
			s3Config.RegionEndpoint = RegionEndpoint.USWest2;
			s3Config.Timeout = new System.TimeSpan(0, 0, 16);

			_dbClient = new AmazonDynamoDBClient(_credentials, ddbConfig);
			_s3Client = new AmazonS3Client(_credentials, s3Config);

			_context = new DynamoDBContext(_dbClient);
		}

		/// <summary>
		/// The lcd.synced flag chooses between creating fresh records with zeroed counters and
		/// updating the existing ones.
		/// </summary>
		public void CreateOrUpdateAll(LevelCreationData lcd)
		{
			if (!lcd.synced)
			{
				CreateAll(lcd);
			}
			else
			{
				UpdateAll(lcd);
			}
		}

		/// <summary>
		/// Reports true only after three checks in a chain: the metadata record exists and is
		/// published, the public level file downloads and deserializes, and the thumbnail
		/// downloads. Any failure ends the chain with false.
		/// </summary>
		public void CheckLevelSharable(string levelId, Action<bool> report)
		{
			_context.LoadAsync<LevelCreationMetaTable>(levelId, result =>
			{
				if (result.Exception != null)
				{
					Debug.LogException(result.Exception);
					report(false);
					return;
				}

				if (result.Result == null || !result.Result.IsPublished)
				{
					report(false);
					return;
				}

				// retrieve the public file object
				CheckPublicObject(levelId, report);
			});
		}

		/// <summary>
		/// Deserializes into _currentLevelObject_Public as a side effect, so a successful check
		/// also leaves the public level loaded. A null Response throws inside the try and is
		/// reported as false.
		/// </summary>
		private void CheckPublicObject(string levelId, Action<bool> report)
		{
			_s3Client.GetObjectAsync(_dataBucket, levelId + "-public", responseObj =>
			{
				var response = responseObj.Response;
				try
				{
					if (response.ResponseStream != null)
					{
						// Reads the whole stream in one call, sized by the stream's Length.
						byte[] byteArrayPublic = new byte[response.ResponseStream.Length];
						response.ResponseStream.Read(byteArrayPublic, 0, (int)response.ResponseStream.Length);
						if (!Utilities.FileSerializer.DeSerialize(byteArrayPublic, out _currentLevelObject_Public))
						{
							CustomLogger.LogError("Failed to DeSerialize public level object");
							report(false);
						}
						else
						{
							CheckLevelThumb(levelId, report);
						}
					}
					else
						report(false);
				}
				catch (Exception e)
				{
					CustomLogger.LogError(e.Message);
					report(false);
				}
			});
		}

		/// <summary>
		/// Only the absence of an exception matters here; the thumbnail bytes are not read.
		/// </summary>
		private void CheckLevelThumb(string levelId, Action<bool> report)
		{
			_s3Client.GetObjectAsync(_thumbBucket, levelId, responseObj =>
			{
				if (responseObj.Exception != null)
				{
					CustomLogger.LogError("Error with thumb " + responseObj.Exception.Message);
					report(false);
					return;
				}

				report(true);
			});
		}

		/// <summary>
		/// Calls OnLevelObjectLoaded even when deserialization fails, after only logging; if the
		/// download fails, the exception is logged and the menu is never notified.
		/// </summary>
		public void GetPublicLevelObject(string levelId, bool isPlay)
		{
			_s3Client.GetObjectAsync(_dataBucket, levelId + "-public", responseObj =>
			{
				var response = responseObj.Response;
				try
				{
					if (response.ResponseStream != null)
					{
						byte[] byteArrayPublic = new byte[response.ResponseStream.Length];
						response.ResponseStream.Read(byteArrayPublic, 0, (int) response.ResponseStream.Length);
						if (!Utilities.FileSerializer.DeSerialize(byteArrayPublic, out _currentLevelObject_Public))
						{
							CustomLogger.LogError("Failed to DeSerialize public level object");
						}
						LevelCreatorMenu.Instance.OnLevelObjectLoaded(isPlay);
					}
				}
				catch (Exception e)
				{
					CustomLogger.LogError(e.Message);
				}
			});
		}

		/// <summary>
		/// The download exception is only logged; a missing response then throws inside the try and
		/// is logged again, and the menu is not notified.
		/// </summary>
		public void GetPrivateLevelObject(string levelId, bool isPlay)
		{
			_s3Client.GetObjectAsync(_dataBucket, levelId + "-private", responseObj =>
			{
				if (responseObj.Exception != null)
				{
					CustomLogger.LogError("Getting Private Error " + responseObj.Exception.Message);
				}
				var response = responseObj.Response;
				try
				{
					if (response.ResponseStream != null)
					{
						byte[] byteArrayPrivate = new byte[response.ResponseStream.Length];
						response.ResponseStream.Read(byteArrayPrivate, 0, (int)response.ResponseStream.Length);
						if (!Utilities.FileSerializer.DeSerialize(byteArrayPrivate, out _currentLevelObject_Private))
						{
							CustomLogger.LogError("Failed to DeSerialize public level object");
						}
						LevelCreatorMenu.Instance.OnLevelObjectLoaded(isPlay);
					}
				}
				catch (Exception e)
				{
					CustomLogger.LogError(e.Message);
				}
			});
		}

		/// <summary>
		/// SetThumb is called only when the image bytes arrive; on error it is never called.
		/// </summary>
		public void GetLevelThumb(string levelId, Action<Texture2D> SetThumb)
		{
			_s3Client.GetObjectAsync(_thumbBucket, levelId, responseObj =>
			{
				if (responseObj.Exception != null)
				{
					CustomLogger.LogError("Error with thumb " + responseObj.Exception.Message);
					return;
				}

				var response = responseObj.Response;
				try
				{
					if (response.ResponseStream != null)
					{
						byte[] storedThumb = new byte[response.ResponseStream.Length];
						response.ResponseStream.Read(storedThumb, 0, (int) response.ResponseStream.Length);

						// The 170 by 300 size is only a starting size; LoadImage resizes the
						// texture to the decoded image.
						Texture2D tex = new Texture2D(170, 300, TextureFormat.RGB24, false);
						tex.LoadImage(storedThumb);
						tex.Apply();
						SetThumb(tex);
					}
				}
				catch (Exception e)
				{
					CustomLogger.LogError(e.Message);
				}
			});
		}

		/// <summary>
		/// Loads the metadata record, applies the deltas and saves the whole record back. BestScore
		/// changes only when the new score is strictly higher, and then takes the cached _username.
		/// </summary>
		public void UpdatePlayerMeta(LevelCreationData lcd, int additionalRating = 0, int additionalPlay = 0, int additionalCompletion = 0, int bestScore = 0)
		{
			LevelCreationMetaTable level = null;
			_context.LoadAsync<LevelCreationMetaTable>(lcd.levelId, result =>
			{
				if (result.Exception == null)
				{
					level = result.Result;

					if (bestScore > level.BestScore)
					{
						level.BestScore = bestScore;
						level.BestScoreName = _username;
					}
					level.Plays += additionalPlay;

					// A rating counts once per device per level: the new star count is
					// incremented, the star count stored in PlayerPrefs from the last rating is
					// decremented, and the new rating is stored. For example, re-rating from 3 to
					// 5 does CountR5++ and CountR3--; rating 4 again adds and removes one, so
					// nothing changes. Values outside 1 to 5 are ignored by both switches.
					if (additionalRating > 0)
					{
						switch (additionalRating)
						{
							case 1:
								level.CountR1++;
								break;
							case 2:
								level.CountR2++;
								break;
							case 3:
								level.CountR3++;
								break;
							case 4:
								level.CountR4++;
								break;
							case 5:
								level.CountR5++;
								break;
						}

						var previousRating = PlayerPrefs.GetInt(string.Format("{0}_StoredRating", lcd.levelId), 0);
						switch (previousRating)
						{
							case 1:
								level.CountR1--;
								break;
							case 2:
								level.CountR2--;
								break;
							case 3:
								level.CountR3--;
								break;
							case 4:
								level.CountR4--;
								break;
							case 5:
								level.CountR5--;
								break;
						}
						PlayerPrefs.SetInt(string.Format("{0}_StoredRating", lcd.levelId), additionalRating);

						// Copies the new counts into the matching discover panel, found by
						// GameObject name equal to the level id, so the stars on screen update
						// without a new query.
						if (LevelCreatorMenu.Instance)
						{
							var match = LevelCreatorMenu.Instance.GeneratedDiscoverPanels.FirstOrDefault(x=>x.name.Equals(lcd.levelId));
							if (match)
							{
								var panel = match.GetComponent<PanelLevel>();
								panel.LevelInfo.countR1 = level.CountR1;
								panel.LevelInfo.countR2 = level.CountR2;
								panel.LevelInfo.countR3 = level.CountR3;
								panel.LevelInfo.countR4 = level.CountR4;
								panel.LevelInfo.countR5 = level.CountR5;
								panel.UpdateRating(panel.LevelInfo.RatingMode);
							}
						}
					}

					level.Completions += additionalCompletion;

					_context.SaveAsync<LevelCreationMetaTable>(level, res =>
					{
						if (res.Exception == null)
						{
						}
					});
				}
				else
					CustomLogger.LogError("Error updating: " + result.Exception.Message);
			});
		}

		/// <summary>
		/// Increments the report counter with a load and a save; errors are not reported back.
		/// </summary>
		public void ReportLevel(string levelId)
		{
			LevelCreationMetaTable level = null;
			_context.LoadAsync<LevelCreationMetaTable>(levelId, result =>
			{
				if (result.Exception == null)
				{
					level = result.Result;
					level.Reports++;

					_context.SaveAsync<LevelCreationMetaTable>(level, res =>
					{
						if (res.Exception == null)
						{
						}
					});
				}
			});
		}

		/// <summary>
		/// Stamps the level with the current identity and cached name, then starts three writes
		/// that run independently: the metadata record with all counters zeroed, the name-to-id
		/// search record, and the S3 files. No callback waits for them.
		/// </summary>
		private void CreateAll(LevelCreationData lcd)
		{
			lcd.authorId = LocalAuthorId;
			lcd.authorName = _username;

			LevelCreationMetaTable level = new LevelCreationMetaTable()
			{
				LevelId = lcd.levelId,
				ModifiedDate = lcd.modifiedDate,
				DayOfYear = lcd.dayOfYear,
				Week = lcd.week,
				AuthorId = lcd.authorId,
				AuthorName = lcd.authorName,
				CreateDate = lcd.createDate,
				IsPublished = lcd.isPublished,
				LevelName = lcd.levelName,
				CreatorVersion = lcd.creatorVersion,
				CountR1 = 0,
				CountR2 = 0,
				CountR3 = 0,
				CountR4 = 0,
				CountR5 = 0,
				BestScore = 0,
				BestScoreName = string.Empty,
				Plays = 0,
				Completions = 0
			};

			// SearchByName loads this record by level name, so the name is its key and the record
			// maps a name to one level id.
			LevelNameSearch lns = new LevelNameSearch()
			{
				LevelId = lcd.levelId,
				LevelName = lcd.levelName
			};

			_context.SaveAsync<LevelCreationMetaTable>(level, result =>
			{
				if (result.Exception == null)
				{
					
				}
				else
					CustomLogger.LogError(result.Exception.Message);
			});

			_context.SaveAsync<LevelNameSearch>(lns, result =>
			{
				if (result.Exception == null)
				{
					
				}
				else
					CustomLogger.LogError(result.Exception.Message);
			});

			CreateLevelData(lcd);
		}
		
		/// <summary>
		/// The metadata and file updates run independently, in no guaranteed order.
		/// </summary>
		private void UpdateAll(LevelCreationData lcd)
		{
			UpdateMeta(lcd);
			UpdateLevelData(lcd);
		}

		/// <summary>
		/// Loads the stored record and overwrites its descriptive fields, leaving counters and best
		/// score as they are.
		/// </summary>
		public void UpdateMeta(LevelCreationData lcd)
		{
			LevelCreationMetaTable level = null;
			_context.LoadAsync<LevelCreationMetaTable>(lcd.levelId, result =>
			{
				if (result.Exception == null)
				{
					level = result.Result;

					level.LevelId = lcd.levelId;
					level.ModifiedDate = lcd.modifiedDate;
					level.DayOfYear = lcd.dayOfYear;
					level.Week = lcd.week;
					level.AuthorId = lcd.authorId;
					level.AuthorName = lcd.authorName;
					level.CreateDate = lcd.createDate;
					// if a level is published, we can't unpublish it
					if (!level.IsPublished) level.IsPublished = lcd.isPublished;
					level.LevelName = lcd.levelName;
					level.CreatorVersion = lcd.creatorVersion;
					
					_context.SaveAsync<LevelCreationMetaTable>(level, res =>
					{
						if (res.Exception == null)
						{
						}
					});
				}
			});
		}

		/// <summary>
		/// Writes the same serialized bytes under both keys: the public key only when published,
		/// the private key always. The level also becomes _currentLevelObject_Private.
		/// </summary>
		private void CreateLevelData(LevelCreationData lcd)
		{
			_currentLevelObject_Private = lcd;
			byte[] byteArray_LCD;
			Utilities.FileSerializer.Serialize(lcd, out byteArray_LCD);
			
			if (lcd.isPublished)
				UploadObject(_dataBucket, lcd.levelId + "-public", byteArray_LCD);
			UploadObject(_dataBucket, lcd.levelId + "-private", byteArray_LCD);
		}

		public void UpdateLevelData(LevelCreationData lcd)
		{
			_currentLevelObject_Private = lcd;
			byte[] byteArray_LCD;
			Utilities.FileSerializer.Serialize(lcd, out byteArray_LCD);

			// build and publish
			if (lcd.isPublished)
				UploadObject(_dataBucket, lcd.levelId + "-public", byteArray_LCD);

			UploadObject(_dataBucket, lcd.levelId + "-private", byteArray_LCD);
		}

		public void UpdateThumb(string levelId, byte[] thumbBytes)
		{
			UploadObject(_thumbBucket, levelId, thumbBytes);
		}

		/// <summary>
		/// Uploads with a private ACL. A failure is only logged, as the HTTP status when a response
		/// exists, otherwise the exception message.
		/// </summary>
		private void UploadObject(string bucketName, string fileName, byte[] obj)
		{
			PostObjectRequest request = new PostObjectRequest()
			{
				Bucket = bucketName,
				Key = fileName,
				InputStream = new MemoryStream(obj),
				CannedACL = S3CannedACL.Private
			};

			_s3Client.PostObjectAsync(request, responseObj =>
			{
				if (responseObj.Exception != null)
				{
					CustomLogger.LogError(responseObj.Response != null
						? responseObj.Response.HttpStatusCode.ToString()
						: responseObj.Exception.Message);
				}
			});
		}

		/// <summary>
		/// The three deletes start together; afterRemove depends only on the metadata delete, and
		/// the S3 deletes are not waited for.
		/// </summary>
		public void DeleteAll(string levelId, Action afterRemove)
		{
			DeleteMeta(levelId, afterRemove);
			DeleteLevelData(levelId);
			DeleteThumb(levelId);
		}

		/// <summary>
		/// afterRemove is called only when the delete succeeds and a fresh load finds no record; in
		/// every other case it is never called.
		/// </summary>
		private void DeleteMeta(string levelId, Action afterRemove)
		{
			_context.DeleteAsync<LevelCreationMetaTable>(levelId, res =>
			{
				if (res.Exception == null)
				{
					// verify it's really gone
					_context.LoadAsync<LevelCreationMetaTable>(levelId, result =>
					{
						var level = result.Result;
						if (level == null)
						{
							// Level is really gone
							afterRemove();
						}
					});
				}
			});
		}

		private void DeleteLevelData(string levelId)
		{
			DeleteObject(_dataBucket, levelId + "-public");
			DeleteObject(_dataBucket, levelId + "-private");
		}

		private void DeleteThumb(string levelId)
		{
			DeleteObject(_thumbBucket, levelId);
		}

		/// <summary>
		/// Deletes a single key through the multi-object delete request.
		/// </summary>
		private void DeleteObject(string bucketName, string fileName)
		{
			List<KeyVersion> objs = new List<KeyVersion>() {new KeyVersion() {Key = fileName}};
			DeleteObjectsRequest request = new DeleteObjectsRequest()
			{
				BucketName = bucketName,
				Objects = objs
			};
			
			_s3Client.DeleteObjectsAsync(request, responseObj =>
			{
				if (responseObj.Exception != null)
				{
					CustomLogger.LogError("Failed deletion");
				}
			});
		}

		//*********************************
		
		public void QueryCreate(Action<bool> Complete)
		{
			_dbClient.QueryAsync(new QueryRequest
			{
				TableName = TABLE_LEVELS,
				IndexName = "AuthorId-index",
				Limit = _queryLimit,
				ExclusiveStartKey = _lastCreateKeyEvaluated,
				ReturnConsumedCapacity = "TOTAL",
				KeyConditionExpression = "AuthorId = :v_auth",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue> {{":v_auth", new AttributeValue {S = LocalAuthorId}}}
			}, result =>
			{
				if (result.Exception != null)
				{
					CustomLogger.LogError("Result " + result.Exception.Message);
					Complete(false);
					return;
				}

				foreach (var item in result.Response.Items)
				{
					GenerateMetaFromDictionary(item, false);
				}

				_lastCreateKeyEvaluated = result.Response.LastEvaluatedKey;
				Complete(true);
			});
		}

		/// <summary>
		/// With justReport the callback only tells whether a level with that exact name exists.
		/// Otherwise the level's metadata is loaded by id and added to SearchResults only if it is
		/// published.
		/// </summary>
		public void SearchByName(string levelName, bool justReport, Action<bool> Complete)
		{
			_context.LoadAsync<LevelNameSearch>(levelName, result =>
			{
				if (result.Exception != null)
				{
					Debug.LogException(result.Exception);
					Complete(false);
					return;
				}

				if (result.Result == null)
				{
					Complete(false);
					return;
				}

				if (justReport)
				{
					Complete(true);
					return;
				}

				_context.LoadAsync<LevelCreationMetaTable>(result.Result.LevelId, result2 =>
				{
					if (result2.Exception != null)
					{
						Debug.LogException(result2.Exception);
						Complete(false);
						return;
					}

					if (result2.Result == null || !result2.Result.IsPublished)
					{
						Complete(false);
						return;
					}

					var lvl = new LevelCreationData();
					lvl.levelId = result2.Result.LevelId;
					lvl.modifiedDate = result2.Result.ModifiedDate;
					lvl.authorId = result2.Result.AuthorId;
					lvl.authorName = result2.Result.AuthorName;
					lvl.createDate = result2.Result.CreateDate;
					lvl.isPublished = result2.Result.IsPublished;
					lvl.levelName = result2.Result.LevelName;
					lvl.creatorVersion = result2.Result.CreatorVersion;

					lvl.dayOfYear = result2.Result.DayOfYear;
					lvl.week = result2.Result.Week;
					lvl.countR1 = result2.Result.CountR1;
					lvl.countR2 = result2.Result.CountR2;
					lvl.countR3 = result2.Result.CountR3;
					lvl.countR4 = result2.Result.CountR4;
					lvl.countR5 = result2.Result.CountR5;
					lvl.highScore = result2.Result.BestScore;
					lvl.highScoreName = result2.Result.BestScoreName;
					lvl.plays = result2.Result.Plays;
					lvl.completions = result2.Result.Completions;

					LevelCreatorMenu.Instance.SearchResults.Add(lvl);

					Complete(true);
				});
			});
		}

		//***************
		private Dictionary<string, AttributeValue> _lastCreateKeyEvaluated;
		
		//***************
		private Dictionary<string, AttributeValue> _lastPublishedByDateKeyEvaluated;

		/// <summary>
		/// Pages published levels on the IsPublished-ModifiedDate index, newest first because
		/// ScanIndexForward is false. isFresh restarts from the first page; otherwise the query
		/// resumes from the stored key. Complete is called on error too.
		/// </summary>
		public void QueryPublishedMostRecent(bool isFresh, Action Complete)
		{
			_dbClient.QueryAsync(new QueryRequest
			{
				TableName = TABLE_LEVELS,
				IndexName = "IsPublished-ModifiedDate-index",
				Limit = 20,
				ScanIndexForward = false,
				ExclusiveStartKey = isFresh ? null : _lastPublishedByDateKeyEvaluated,
				ReturnConsumedCapacity = "TOTAL",
				KeyConditionExpression = "IsPublished = :v_published",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue> {{":v_published", new AttributeValue {N = "1"}}}
			}, result =>
			{
				if (result.Exception != null)
				{
					CustomLogger.LogError("Result " + result.Exception.Message);
					Complete();
					return;
				}

				foreach (var item in result.Response.Items)
				{
					GenerateMetaFromDictionary(item);
				}

				_lastPublishedByDateKeyEvaluated = result.Response.LastEvaluatedKey;
				Complete();
			});
		}

		void ResponseAWS(object sender, ResponseEventArgs e)
		{
			Debug.LogWarning(e.ToString());
		}
		
		//*************************
		private Dictionary<string, AttributeValue> _lastPublishedTodayKeyEvaluated;

		/// <summary>
		/// Lists levels whose DayOfYear equals today's UTC day and that have at least one play,
		/// ordered by plays descending. Plays &gt; 0 leaves out never-played levels.
		/// </summary>
		public void QueryPublishedMostPopularToday(bool isFresh, Action Complete)
		{
			_dbClient.QueryAsync(new QueryRequest
			{
				TableName = TABLE_LEVELS,
				IndexName = "DayOfYear-Plays-index",
				Limit = 20,
				ScanIndexForward = false,
				ExclusiveStartKey = isFresh ? null : _lastPublishedTodayKeyEvaluated,
				ReturnConsumedCapacity = "TOTAL",
				KeyConditionExpression = "DayOfYear = :v_day and Plays > :v_plays",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue>
				{
					{":v_day", new AttributeValue {N = DateTime.UtcNow.DayOfYear.ToString()}},
					{":v_plays", new AttributeValue {N = "0"}}
				}
			}, result =>
			{
				if (result.Exception != null)
				{
					CustomLogger.LogError("Result " + result.Exception.Message);
					Complete();
					return;
				}

				foreach (var item in result.Response.Items)
				{
					GenerateMetaFromDictionary(item);
				}

				_lastPublishedTodayKeyEvaluated = result.Response.LastEvaluatedKey;
				Complete();
			});
		}
		
		//*************************
		private Dictionary<string, AttributeValue> _lastPublishedWeekKeyEvaluated;

		/// <summary>
		/// The week number is the UTC day of year divided by 7 with integer division; for example
		/// day 15 gives 2 and day 6 gives 0. It must match the Week value stored in level records
		/// for the key condition to find them.
		/// </summary>
		public void QueryPublishedMostPopularWeek(bool isFresh, Action Complete)
		{
			_dbClient.QueryAsync(new QueryRequest
			{
				TableName = TABLE_LEVELS,
				IndexName = "Week-Plays-index",
				Limit = 20,
				ScanIndexForward = false,
				ExclusiveStartKey = isFresh ? null : _lastPublishedWeekKeyEvaluated,
				ReturnConsumedCapacity = "TOTAL",
				KeyConditionExpression = "Week = :v_week and Plays > :v_plays",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue>
				{
					{":v_week", new AttributeValue {N = (DateTime.UtcNow.DayOfYear / 7).ToString()}},
					{":v_plays", new AttributeValue {N = "0"}}
				}
			}, result =>
			{
				if (result.Exception != null)
				{
					CustomLogger.LogError("Result " + result.Exception.Message);
					Complete();
					return;
				}

				foreach (var item in result.Response.Items)
				{
					GenerateMetaFromDictionary(item);
				}

				_lastPublishedWeekKeyEvaluated = result.Response.LastEvaluatedKey;
				Complete();
			});
		}
		
		//*************************
		private Dictionary<string, AttributeValue> _lastPublishedAllKeyEvaluated;

		/// <summary>
		/// All published levels with at least one play, ordered by plays descending, paged by
		/// _lastPublishedAllKeyEvaluated.
		/// </summary>
		public void QueryPublishedMostPopularAllTime(bool isFresh, Action Complete)
		{
			_dbClient.QueryAsync(new QueryRequest
			{
				TableName = TABLE_LEVELS,
				IndexName = "IsPublished-Plays-index",
				Limit = 20,
				ScanIndexForward = false,
				ExclusiveStartKey = isFresh ? null : _lastPublishedAllKeyEvaluated,
				ReturnConsumedCapacity = "TOTAL",
				KeyConditionExpression = "IsPublished = :v_pub and Plays > :v_plays",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue> {{":v_pub", new AttributeValue {N = "1"}}, {":v_plays", new AttributeValue {N = "0"}}}
			}, result =>
			{
				if (result.Exception != null)
				{
					CustomLogger.LogError("Result " + result.Exception.Message);
					Complete();
					return;
				}

				foreach (var item in result.Response.Items)
				{
					GenerateMetaFromDictionary(item);
				}

				_lastPublishedAllKeyEvaluated = result.Response.LastEvaluatedKey;
				Complete();
			});
		}
		
		/// <summary>
		/// Converts a raw DynamoDB item into LevelCreationData; unknown attributes are skipped.
		/// Numbers arrive as strings in N and are parsed with int.Parse, which throws on bad text;
		/// a date that fails TryParse becomes the default DateTimeOffset.
		/// </summary>
		private void GenerateMetaFromDictionary(Dictionary<string, AttributeValue> attributeList, bool isDiscoverLevel = true)
		{
			var lvl = new LevelCreationData();
			foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
			{
				switch (kvp.Key)
				{
					case "LevelId":
						lvl.levelId = kvp.Value.S;
						break;
					case "ModifiedDate":
						DateTimeOffset modDate;
						DateTimeOffset.TryParse(kvp.Value.S, out modDate);
						lvl.modifiedDate = modDate.UtcDateTime;
						break;
					case "AuthorId":
						lvl.authorId = kvp.Value.S;
						break;
					case "AuthorName":
						lvl.authorName = kvp.Value.S;
						break;
					case "CreateDate":
						DateTimeOffset createDate;
						DateTimeOffset.TryParse(kvp.Value.S, out createDate);
						lvl.createDate = createDate.UtcDateTime;
						break;
					case "IsPublished":
						// IsPublished is stored as the number 1 for published levels, matching the
						// key values the published queries use.
						lvl.isPublished = (kvp.Value.N.Equals("1"));
						break;
					case "LevelName":
						lvl.levelName = kvp.Value.S;
						break;
					case "CreatorVersion":
						lvl.creatorVersion = int.Parse(kvp.Value.N);
						break;
					case "DayOfYear":
						lvl.dayOfYear = int.Parse(kvp.Value.N);
						break;
					case "Week":
						lvl.week = int.Parse(kvp.Value.N);
						break;
					case "CountR1":
						lvl.countR1 = int.Parse(kvp.Value.N);
						break;
					case "CountR2":
						lvl.countR2 = int.Parse(kvp.Value.N);
						break;
					case "CountR3":
						lvl.countR3 = int.Parse(kvp.Value.N);
						break;
					case "CountR4":
						lvl.countR4 = int.Parse(kvp.Value.N);
						break;
					case "CountR5":
						lvl.countR5 = int.Parse(kvp.Value.N);
						break;
					case "BestScore":
						lvl.highScore = int.Parse(kvp.Value.N);
						break;
					case "BestScoreName":
						lvl.highScoreName = kvp.Value.S;
						break;
					case "Plays":
						lvl.plays = int.Parse(kvp.Value.N);
						break;
					case "Completions":
						lvl.completions = int.Parse(kvp.Value.N);
						break;
				}
			}
			
			// Sorts the level into a list: the user's own levels go to CreateLevels only from
			// QueryCreate (isDiscoverLevel false) and are dropped from discover results; other
			// authors' levels go to DiscoverLevels only when published.
			if (lvl.authorId.Equals(LocalAuthorId))
			{
				if (!isDiscoverLevel)
					LevelCreatorMenu.Instance.CreateLevels.Add(lvl);
			}
			else if (lvl.isPublished)
			{
				LevelCreatorMenu.Instance.DiscoverLevels.Add(lvl);
			}
		}

		/// <summary>
		/// A coroutine, so it must be started with StartCoroutine. It makes a plain request to the
		/// DynamoDB regional endpoint and passes false on any request error, otherwise true.
		/// </summary>
		public IEnumerator CheckConnection(Action<bool> action)
		{
			WWW www = new WWW("http://dynamodb.us-west-2.amazonaws.com/");

			yield return www;
			
			if (www.error != null)
			{
				Debug.LogWarning(www.error);
				action(false);
			}
			else
			{
				action(true);
			}
		}
	}
}
