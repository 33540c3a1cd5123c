using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Data.Models;
using Valrolin.mylife.Data.DefaultValues;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Startup;
using System.ServiceModel;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
	/// <summary>
	/// Handles data exchange to and from the server
	/// </summary>
	public class cOnlineDataSource : IOnlineDataSource
	{
		/// <summary>
		/// This name is shared by every client that uses the same patient directory, so only one of
		/// them runs a patient list sync at a time.
		/// </summary>
		public const string ONLINE_SYNC_LOCK_FILE = "onlineSync";
		private cDeviceTypeDTO[] soDeviceTypeCache = null;

		private string mtAppDirectory;
		private string mtPatientDirectory;
		private cAsyncExceptionHandler moAsyncExceptionHandler;

		private cWebserviceProxy moWebServiceProxy;
		private IPatientDataSource moPatientDataSource;
		private IEventDataSource moEventDataSource;
		private IDeviceDataSource moDeviceDataSource;
		private IUserDataSource moUserDataSource;
		private ICGMRestCloudDataSource moRestCloudDataSource;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="ptPatientDirectory">Directory containing the patient data</param>
		/// <param name="ptAppDirectory">Directory containing app data</param>
		/// <param name="poWebServiceProxy">Webservice settings</param>
		/// <param name="poPatientDataSource"></param>
		/// <param name="poEventDataSource"></param>
		public cOnlineDataSource(string ptPatientDirectory, string ptAppDirectory, cWebserviceProxy poWebServiceProxy, IPatientDataSource poPatientDataSource, IEventDataSource poEventDataSource, IDeviceDataSource poDeviceDataSource, IUserDataSource poUserDataSource, ICGMRestCloudDataSource poRestCloudDataSource, cAsyncExceptionHandler poAsyncExceptionHandler = null)
		{
			moAsyncExceptionHandler = poAsyncExceptionHandler;
			mtAppDirectory = ptAppDirectory;
			mtPatientDirectory = ptPatientDirectory;

			moPatientDataSource = poPatientDataSource;
			moEventDataSource = poEventDataSource;
			moDeviceDataSource = poDeviceDataSource;
			moUserDataSource = poUserDataSource;

			moRestCloudDataSource = poRestCloudDataSource;

			moWebServiceProxy = poWebServiceProxy;
		}

		public async Task<string> SendSupportDetails(byte[] poLogFile, byte[] poSettingsFile, List<KeyValuePair<string, string>> poParams, int plattform, string ptCountry)
		{
			// The parameters are sent as a single JSON string and not as separate fields.
			string logParams = JsonConvert.SerializeObject(poParams);
			string countrySelectorUrl = await moWebServiceProxy.GetCloudService().GetCountrySelectorUrlAsync().ConfigureAwait(false);

			// The country DTO comes from the user location service at the selector URL. Only its
			// IsoAlpha2 code is sent on with the support details.
			cCsCountry countryCsDto = JsonConvert.DeserializeObject<cCsCountry>(moWebServiceProxy.GetUserLocationService(countrySelectorUrl).GetCountry(ptCountry));
			return moWebServiceProxy.GetCloudService().SendSupportDetails(poLogFile, poSettingsFile, logParams, plattform, countryCsDto.IsoAlpha2);
		}

		/// <summary>
		/// Loads the distributors from storage, or the default distributors if none are stored
		/// </summary>
		/// <returns></returns>
		public cValrolinDistributorDTO[] GetValrolinDistributors()
		{
			using (new cGlobalLock(mtAppDirectory))
			using (cZipArchiveDistributors loArchive = new cZipArchiveDistributors(mtAppDirectory))
			{
				List<cValrolinDistributorDTO> loResult;
				// When no list is stored, the built-in default distributors are returned and
				// nothing is written back.
				return loArchive.ZipEntryDistributors.TryGetList(out loResult) ? loResult.ToArray() : cDefaultValues.ValrolinDistributors;
			}
		}

		/// <summary>
		/// Syncs distributors from cloud into storage
		/// </summary>		
		public async Task<bool> SyncDistributors(iAuthData poAuthData)
		{
			using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
			{
				bool loSyncSuccesful = loAuth.LoginSuccess;

				if (loSyncSuccesful)
				{
					loSyncSuccesful = await SyncDistributors(loAuth.AuthToken).ConfigureAwait(false);
				}

				return loSyncSuccesful;
			}
		}

		public async Task<bool> SyncDistributors(string ptAuthToken)
		{
			try
			{
				List<cValrolinDistributorDTO> loDistributors;
				DateTime loLastUpdateTimeStamp;

				// The archive is read under the global lock, the lock is released during the
				// network call, and it is taken again only for the write. Another writer in
				// between can be overwritten by the list built from this earlier read.
				using (new cGlobalLock(mtAppDirectory))
				using (var loArchive = new cZipArchiveDistributors(mtAppDirectory))
				{
					if (loArchive.ZipEntryDistributors.TryGetList(out loDistributors) && loDistributors != null && loDistributors.Any())
					{
						// Get updates from server
						loLastUpdateTimeStamp = loDistributors.Max(loEntry => loEntry.LastEditTimeStamp);
					}
					else
					{
						loDistributors = new List<cValrolinDistributorDTO>();
						loLastUpdateTimeStamp = DateTime.MinValue;
					}
				}

				string ltServerResponse;

				try
				{
					ltServerResponse = moWebServiceProxy.GetCloudService().GetValrolinDistributorList(ptAuthToken, loLastUpdateTimeStamp);
				}
				catch (EndpointNotFoundException loException)
				{
					aLogger.LogWarning(this, "Cloud webservice not reachable: " + loException.Message);
					// An unreachable endpoint is logged as a warning and returns false. Every
					// other exception, including a failed deserialize, falls to the outer handler
					// and is logged as an exception.
					return false;
				}


				List<cValrolinDistributorDTO> loServerDistributors = ltServerResponse.JsonDeserialize<List<cValrolinDistributorDTO>>();

				// An empty server answer leaves the archive untouched and returns false, the same
				// result as a failure.
				if (loServerDistributors.Any())
				{

					aLogger.LogInfo(this, "New distributors found. Count: " + loServerDistributors.Count);
					IEnumerable<int> loQueryServerIds = loServerDistributors.Select(loServerDistributor => loServerDistributor.Id);
					// Every local entry whose Id also comes from the server is removed first, then
					// only the non-deleted server entries are added back. A server entry marked
					// Deleted therefore removes the local copy without replacing it. Example:
					// local Ids {1,2,3}, server sends 2 (edited) and 3 (Deleted), result is {1,
					// new 2}.
					loDistributors.RemoveAll(loEntry => loQueryServerIds.Contains(loEntry.Id));
					loDistributors.AddRange(loServerDistributors.Where(loDistr => loDistr.Deleted == false));

					using (new cGlobalLock(mtAppDirectory))
					using (var loArchive = new cZipArchiveDistributors(mtAppDirectory))
					{
						loArchive.ZipEntryDistributors.PutList(loDistributors);
					}

					return true;
				}
				else
				{
					aLogger.LogInfo(this, "Distributor updates: no new data available");
				}
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
			}
			return false;
		}

		/// <summary>
		/// Gets patient, if cloud changes will not be downloaded or any event results are from cloud.
		/// This is meant to be used on mobile devices.
		/// </summary>
		/// <returns></returns>
		public cPatientDTO GetPatientForDataUploader(Guid poPatientId, iAuthData poAuthData, Guid poPatientOnlineId)
		{
			try
			{
				using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
				{
					if (!loAuth.LoginSuccess)
					{
						return null;
					}

					return GetPatientForDataUploader(poPatientId, poPatientOnlineId, loAuth.AuthToken);
				}
			}
			catch (cPatientDataSynchronizer.cSyncCancelledException)
			{
				return null;
			}
		}

		/// <summary>
		/// Synchronizes patient data and returns the online id of the cloud patient, or empty guid, if no cloud patient exists.
		/// </summary>
		/// <returns></returns>
		public Guid SynchronizePatientData(Guid poPatientId, iAuthData poAuthData, aChoosePatientProfileDialog poDialog)
		{
			try
			{
				using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
				{
					if (!loAuth.LoginSuccess)
					{
                        poDialog.ShowAuthErrorMessage();
						// The dialog shows the auth error before returning. Callers get the same
						// Guid.Empty as for a cancelled sync.
						return Guid.Empty;
					}

					cPatientDTO loPatientDTO = SynchronizePatientData(poPatientId, loAuth.AuthToken, false, poDialog);

					// An empty OnlineId from the synchronizer is passed through and means no cloud
					// patient exists.
					return loPatientDTO.OnlineId;
				}
			}
			catch (cPatientDataSynchronizer.cSyncCancelledException)
			{
				return Guid.Empty;
			}
		}

		/// <summary>
		/// Synchrozes patient data with the server
		/// </summary>
		/// <returns></returns>
		public cPatientDTO SynchronizePatientData(Guid poPatientId, string ptAuthToken, bool pbGetNewPatient, aChoosePatientProfileDialog poDialog)
		{
			iPatientDataSynchronizer loPatientDataSync = new cPatientDataSynchronizer(
				mtPatientDirectory,
				moWebServiceProxy,
				moPatientDataSource,
				moEventDataSource,
				moDeviceDataSource,
				moAsyncExceptionHandler,
				true);

			return loPatientDataSync.SynchronizePatientData(poPatientId, ptAuthToken, pbGetNewPatient, poDialog);
		}

		/// <summary>
		/// Gets patient, if cloud changes will not be downloaded or any event results are from cloud.
		/// This is meant to be used on mobile devices.
		/// </summary>
		/// <returns></returns>
		public cPatientDTO GetPatientForDataUploader(Guid poPatientId, Guid poOnlinePatientId, string ptAuthToken)
		{
			cPatientDataSynchronizer loPatientDataSync = new cPatientDataSynchronizer(
				mtPatientDirectory,
				moWebServiceProxy,
				moPatientDataSource,
				moEventDataSource,
				moDeviceDataSource,
				moAsyncExceptionHandler,
				true);

			return loPatientDataSync.GetPatient(poOnlinePatientId, poPatientId, ptAuthToken);
		}

		/// <summary>
		/// Get last sync time for specified patient
		/// </summary>
		/// <param name="poPatientId">The patient id to get sync time for</param>
		/// <returns>The time of last successful sync, or null if no sync was performed so far</returns>
		public DateTime? GetLastSynchronizationDateTime(Guid poPatientId)
		{
			// An empty id returns null without a lookup.
			if (poPatientId != Guid.Empty)
			{
				cPatientDTO loPatient = moPatientDataSource.GetPatientById(poPatientId, true);

				// DateTime.MinValue marks a patient that has never synced and is mapped to null.
				if (loPatient.LastClientSyncTimeStamp != DateTime.MinValue)
				{
					return loPatient.LastClientSyncTimeStamp;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets a list of all supported device types on the current desktop
		/// Note: This list is only from the cloud server. This means the device types do not depend on the local language
		/// or country the user selected in settings.
		/// </summary>
		/// <returns></returns>
		public cDeviceTypeDTO[] GetDeviceTypes()
		{
			// Once loaded, the device types are never reloaded from the archive for the life of
			// this instance, so later changes to the archive are not seen here.
			if (soDeviceTypeCache != null)
			{
				return soDeviceTypeCache;
			}

			using (new cGlobalLock(mtAppDirectory))
			using (cZipArchiveDeviceType loArchive = new cZipArchiveDeviceType(mtAppDirectory))
			{
				cDeviceTypeDTO[] loResult;

				List<cDeviceTypeDTO> loResultList;
				if (loArchive.ZipEntryDeviceTypes.TryGetList(out loResultList))
				{
					loResult = loResultList.ToArray();
				}
				else
				{
					// When nothing is stored, the defaults are written back, so later reads find a
					// stored list.
					loResult = cDefaultValues.DeviceTypes;

					loArchive.ZipEntryDeviceTypes.PutList(loResult);
				}

				// cache DeviceTypes
				soDeviceTypeCache = loResult;

				return loResult;
			}
		}

		/// <summary>
		/// Tries to retrieve an app update from the cloud service
		/// </summary>
		/// <param name="ptAuthToken">Authentication token</param>
		/// <param name="piPlatform"></param>
		/// <param name="ptVersion"></param>
		/// <returns></returns>
		public Task<string> CheckForUpdateAsync(string ptAuthToken, ePlatform piPlatform, string ptVersion, string ptLanguage)
		{
			return moWebServiceProxy.GetCloudService().CheckForUpdateAsync(ptAuthToken, (int)piPlatform, ptVersion, ptLanguage);
		}

		public async Task<bool> InvitePatient(cPatientDTO poPatient, string ptLanguage, iAuthData poAuthData)
		{
			using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
			{
				bool loSyncSuccesful = loAuth.LoginSuccess;

				if (loSyncSuccesful)
				{
					loSyncSuccesful = await moWebServiceProxy.GetCloudService().InviteUserAsync(poPatient.EmailAddress, poPatient.LastName, poPatient.FirstName, ptLanguage, loAuth.AuthToken);
				}

				return loSyncSuccesful;
			}
		}

		public async Task<string> GetServiceAddress(string ptLogin)
		{
			try
			{
				string ltCountrySelectorUrl = await moWebServiceProxy.GetCloudService().GetCountrySelectorUrlAsync().ConfigureAwait(false);

				if (string.IsNullOrEmpty(ltCountrySelectorUrl))
				{
					// An empty selector URL is turned into an exception, so it ends in the catch
					// below and the method returns null.
					throw new Exception("Unknown country selector address");
				}

				return await moWebServiceProxy.GetUserLocationService(ltCountrySelectorUrl).GetUserServerAsync(ptLogin).ConfigureAwait(false);
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
				return null;
			}

		}

		/// <summary>
		/// Download pairing information from server and update local database to reflect patients, which were recently paired or unpaired
		/// </summary>
		/// <param name="poCancellationToken">A cancellationToken to allow the algorithm to cancel when external signals are completed - e.g. user stops the sync process - or exceptions are thrown</param>
		/// <param name="poOnPatientAdded">Action to execute when a new patient is added</param>
		/// <param name="poOnPatientDeleted">Action to execute when a patient is deleted</param>
		/// <param name="ptErrorText">if not null, this contains the error message to display</param>
		public bool SyncPatientList(iAuthData poAuthData, CancellationToken poCancellationToken, Action<Guid> poOnPatientAdded, Action<Guid> poOnPatientDeleted, Action poOnPatientDataSharingFinished, out string ptErrorText)
		{
			try
			{
				// Get exclusive access to patient directory. This ensures, that at any point in time, only one device is trying to update pairing information.
				// Catch file lock exception, if the lock already exists
				using (new cLockFile(mtPatientDirectory, ONLINE_SYNC_LOCK_FILE, 0))
				{
					using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
					{
						if (!loAuth.LoginSuccess)
						{
							ptErrorText = MylifeTranslationDesigner.GetString("UserNotAuthenticated");
						    // Errors from flagging the sync manager are logged and swallowed, so
						    // the method still returns false with its error text.
						    try {
						        cSyncManager.moSyncManager.setAuthenticationErrorTrue();
						    }
						    catch (Exception ex) {
						        aLogger.LogException(this, ex);
						    }
							return false;
						}

						return new cPatientListSynchronizer(
							mtPatientDirectory,
							moWebServiceProxy,
							moPatientDataSource,
							moEventDataSource,
							moDeviceDataSource,
							moUserDataSource,
							moAsyncExceptionHandler).SyncPatientList(loAuth.AuthToken, loAuth.UserId, poCancellationToken, poOnPatientAdded, poOnPatientDeleted, poOnPatientDataSharingFinished, out ptErrorText);
					}
				}
			}
			catch (cFileLockedException)
			{
				aLogger.LogInfo(this, "Another client already started SyncPatientList");
				ptErrorText = null;
				return true;
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);

				ptErrorText = null;
				return false;
			}
		}

		/// <summary>
		/// Fetches information about the patientcount from the server.
		/// </summary>
		public int GetPatientCount(iAuthData poAuthData)
		{
			using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
			{
				if (!loAuth.LoginSuccess)
				{
					return 0;
				}

				// New Guid array with a null first argument asks for rights without local
				// pairings. Only new entries where the user is being monitored are counted.
				return moWebServiceProxy.GetSyncService().SyncPatientList(null, new Guid[] { }, loAuth.AuthToken)
					.JsonDeserialize<List<cPatientRightsDTO>>()
					.Count(loEntry => loEntry.Access == cPatientRightsDTO.cPatientEntryType.BeingMonitored && loEntry.IsNew);
			}
		}

		/// <summary>
		/// Fetches the online patient list information from the server.
		/// </summary>
		public bool getOnlinePatientListInformation(iAuthData poAuthData)
		{
			try
			{
				// Get exclusive access to patient directory. This ensures, that at any point in time, only one device is trying to update pairing information.
				// Catch file lock exception, if the lock already exists
				using (new cLockFile(mtPatientDirectory, ONLINE_SYNC_LOCK_FILE, 0))
				{
					using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
					{
						if (!loAuth.LoginSuccess)
						{
							return false;
						}

						return new cPatientListSynchronizer(
							mtPatientDirectory,
							moWebServiceProxy,
							moPatientDataSource,
							moEventDataSource,
							moDeviceDataSource,
							moUserDataSource,
							moAsyncExceptionHandler).getOnlinePatientListInformation(loAuth.AuthToken, loAuth.UserId);
					}
				}
			}
			catch (cFileLockedException)
			{
				aLogger.LogInfo(this, "Another client already started SyncPatientList");
				return true;
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);

				return false;
			}
		}

		/// <summary>
		/// Checks if data source can be used (e.g. to login on server or receive data)
		/// </summary>
		/// <returns></returns>
		public eAuthStatus AuthenticateUser(iAuthData poAuthData)
		{
			// This only reads AuthStatus and does not wrap the login in a using block.
			var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData);
			return loAuth.AuthStatus;
		}

		/// <summary>
		/// Re-creates the web service proxy
		/// </summary>
		/// <param name="ptBaseUrl">Base url</param>
		public void RecreateWebServiceProxy(string ptBaseUrl)
		{
			// This replaces the proxy for all later calls. A call already in progress keeps the
			// proxy it started with.
			moWebServiceProxy = new cWebserviceProxy(ptBaseUrl);
		}

		/// <summary>
		/// This method downloads information about pairings and permissions given by the cloud user.
		/// It can be merged to SyncPatientList. SyncPatientList stores the results in a data structure,
		/// this method only returns a dictionary. This is better for an UI display (Cloud Sync Status Dialog).
		/// </summary>
		public List<cPatientRightsDTO> GetCloudPatientsSyncInfo(iAuthData poAuthData)
		{
			using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
			{
				if (!loAuth.LoginSuccess)
				{
					return null;
				}

				// Only patients with an online id are paired, so only they go into the lookup
				// keyed by OnlineId. ToDictionary throws if two local patients share an OnlineId.
				Predicate<cPatientDTO> loPredicate = (cPatientDTO loPatient) => loPatient.OnlineId != Guid.Empty;

				// For each local pairing, we need local patientId, online patientId and online userId of the patient who created the data. If it is not the current user, he/she is working as caregiver
				var loLocalPairingLookup = moPatientDataSource.GetPatients(loPredicate).ToDictionary(loPatient => loPatient.OnlineId, loPatient => new {
					ptPatientId = loPatient.Id,
					pnOnlineUserId = loPatient.OnlineUserId
				});

				// Send local online patient ids. Server will return a list of patientRights, which were modified since this client had last online connection
				string ltReceivedData = moWebServiceProxy.GetSyncService().SyncPatientList(null, loLocalPairingLookup.Keys.ToArray(), loAuth.AuthToken);

				// An empty response and a failed deserialize both return null, the same as a
				// failed login.
				if (string.IsNullOrEmpty(ltReceivedData))
				{
					return null;
				}

				// DeSerialize the response and build a lookup for better access
				try
				{
					return ltReceivedData.JsonDeserialize<List<cPatientRightsDTO>>();
				}
			    catch (Exception loEx)
			    {
			        aLogger.LogException(GetType(), loEx);
			    }
            }

            return null;
		}

		public List<cLanguagePackDTO> CheckForLanguageUpdates(ePlatform pePlatform, string ptVersion, DateTime poLastUpdate)
		{
			try
			{
				string ltReceivedData = moWebServiceProxy.GetCloudService().CheckForLanguageUpdate((int)pePlatform, ptVersion, poLastUpdate);

				// An empty response means no language updates and returns null instead of an empty
				// list.
				if (string.IsNullOrEmpty(ltReceivedData))
				{
					return null;
				}

				return ltReceivedData.JsonDeserialize<List<cLanguagePackDTO>>();
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
				// Unlike most methods here, failures are rethrown wrapped after logging, so
				// callers must handle them.
				throw new Exception("Error checking for language updates", loEx);
			}
		}
		
		
		public async Task<bool> GetCGMReadings(Guid poOnlinePatientId, iAuthData poAuthData, DateTime poDateFrom, DateTime poDateTo)
		{
			cCountryDTO loCountryDTO;
			try
			{
				// Country lookup failures return false before any login is attempted.
				loCountryDTO = await GetCGMCountryDTO().ConfigureAwait(false);
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
				return false;
			}

			using (var loAuth = new cAuthLoginLogout(moWebServiceProxy.GetAuthService(), poAuthData))
			{
				if (loAuth.LoginSuccess)
				{
					try
					{
						// The REST base URL is set from the country service on every call. A
						// concurrent call on the shared data source could change it between SetUrl
						// and the fetch.
						moRestCloudDataSource.SetUrl(loCountryDTO.RestServiceUrl);

						await moRestCloudDataSource.GetCGMReadings(poOnlinePatientId, loAuth.AuthToken, poDateFrom, poDateTo);
						return true;
					}
					catch (Exception loEx)
					{
						aLogger.LogException(this, loEx);
					}
				
				}

				// Reached both when login fails and when the fetch throws after a successful
				// login. Both cases flag an authentication error on the sync manager.
				try
				{
					cSyncManager.moSyncManager.setAuthenticationErrorTrue();
				}
				catch (Exception ex)
				{
					aLogger.LogException(this, ex);
				}
				
				return false;
			}
		}

		/// <summary>
		/// This uses an existing token directly and does not log in or out, and it never flags an
		/// authentication error.
		/// </summary>
		public async Task<bool> GetCGMReadings(Guid poOnlinePatientId, DateTime poDateFrom, DateTime poDateTo, string ptOldCloudToken)
		{
			cCountryDTO loCountryDTO;
			try
			{
				loCountryDTO = await GetCGMCountryDTO().ConfigureAwait(false);
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
				return false;
			}

			try
			{
				moRestCloudDataSource.SetUrl(loCountryDTO.RestServiceUrl);

				await moRestCloudDataSource.GetCGMReadings(poOnlinePatientId, ptOldCloudToken, poDateFrom, poDateTo).ConfigureAwait(false);
				return true;
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
				return false;
			}

		}

		/// <summary>
		/// The country comes from the installation country in user preferences, not from the login
		/// account.
		/// </summary>
		private async Task<cCountryDTO> GetCGMCountryDTO()
		{
			string ltCountrySelectorUrl = await moWebServiceProxy.GetCloudService().GetCountrySelectorUrlAsync().ConfigureAwait(false);

			if (string.IsNullOrEmpty(ltCountrySelectorUrl))
			{
				throw new Exception("Unknown country selector address");
			}

			// The installation country from user preferences is sent to the location service. Its
			// answer decides which REST service holds the readings.
			string ltCsStrDTO = await moWebServiceProxy.GetUserLocationService(ltCountrySelectorUrl).GetCountry20Async(moUserDataSource.GetUserPreferences().InstallationCountryName).ConfigureAwait(false);

			return ltCsStrDTO.JsonDeserialize<cCountryDTO>();
		}

	}
}
