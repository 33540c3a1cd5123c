/*
 * Connects this desktop uploader to the remote service: it picks a server, finds the user's home
 * server, checks for updates, logs in, lists patients, reads the last stored pump settings,
 * uploads device data and registers new devices. It is a single shared instance.
 * InitializeServerURL must run first, because every client that is built later combines its
 * endpoint with ServerURL. GetAuthUserFromWs or GetPatientListFromWs then fills AuthUser, whose
 * token the data calls need. Each remote call creates a fresh generated WCF client, subscribes to
 * its Completed event and then starts the call. A TaskCompletionSource turns the event-based
 * result into a Task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EntitiesWS;

namespace MacUploader
{
    /// <summary>
    /// Provides all methods for the sytem communication between the ypsopump and/or unio hardware and the mylife server system.
    /// </summary>
    public class cSyncServices
    {
        /// <summary>
        /// Root addresses for each region and system. GetURLToServer picks one of the four unless
        /// the user defaults name a server.
        /// </summary>
        private const string mtUrlTestSystem_EU = "http://test-eu.uploader.example";
        private const string mtUrlLive_EU = "https://live-eu.uploader.example";
        private const string mtUrlTestSystem_Canada = "http://test-ca.uploader.example";
        private const string mtUrlLive_Canada = "https://live-ca.uploader.example";

        /// <summary>
        /// Relative service paths. Path.Combine appends them to a root or country-selector URL. On
        /// macOS the path separator is '/', so the result is a valid URL.
        /// </summary>
        private const string mtCloudServiceAddress = "mylifeCloudService/MylifeMobileCloudService.svc";
        private static readonly string mtSyncServiceUrl = "mylifeSyncService/MylifeMobileSyncService.svc";
        private const string mtLocationServiceAddress = "UserLocationService/MobileUserLocationService.svc";

        private const string mtAuthServiceUrl = "mylifeAuthService/MylifeMobileAuthService.svc";

        // Mac operating systems
        private const int miAppPlatform = 5;

        /// <summary>
        /// Backing field for Instance. It is created on first access and kept for the life of the
        /// process.
        /// </summary>
        private static cSyncServices moInstance;
        /// <summary>
        /// Filled by GetLastSettingsFromWs for the matching pump version. It is null when the
        /// server returned no settings. It keeps its earlier value when the call throws.
        /// </summary>
        public cYpsopumpSettingsDTO11 LastSettingsPump11 { get; set; }
        public cYpsopumpSettingsDTO15 LastSettingsPump15 { get; set; }
        /// <summary>
        /// Shared by all send methods. Each send resets it to false when it starts and sets it to
        /// true when the server reports an error. With overlapping sends, the latest writer wins.
        /// </summary>
        public bool ServerError { get; set; }

        /// <summary>
        /// The constructor is private, so the only instance is the one handed out by Instance.
        /// </summary>
        private cSyncServices()
        {
        }

        /// <summary>
        /// Set only by GetAuthUserFromWs after a successful login. addNewDeviceAsync and
        /// GetPatientListFromWs read its AuthToken, so it must be non-null before those calls.
        /// </summary>
        public cAuthDTO AuthUser { get; set; }

        /// <summary>
        /// Lazily creates the single instance on first read and returns the same object on every
        /// later read.
        /// </summary>
        public static cSyncServices Instance
        {
            get
            {
                if (moInstance == null)
                {
                    moInstance = new cSyncServices();
                }

                return moInstance;
            }
        }

        /// <summary>
        /// Base address for the login, sync and update clients. It stays null until
        /// InitializeServerURL has run, and Path.Combine throws ArgumentNullException on a null
        /// argument.
        /// </summary>
        public string ServerURL { get; set; }

        /// <summary>
        /// Set by InitializeServerURL from the cloud service's answer. It is the base for the
        /// user-location lookups.
        /// </summary>
        public string CountrySelectorURL { get; set; }

        /// <summary>
        /// Path.Combine with a single element returns that element unchanged. The result still
        /// contains the {0} placeholder, so callers must format in the language before using it.
        /// </summary>
        public string RegisterURL
        {
            get { return Path.Combine(new[] { ServerURL + "/register?lang={0}" }); }
        }

        /// <summary>
        /// Builds the manual path from ServerURL and the current culture. For example, culture "de"
        /// yields ServerURL + "/AppData/Download/Documents/de/MacUploaderManual.pdf".
        /// </summary>
        public string ManualURL
        {
            get
            {
                return Path.Combine(ServerURL, "AppData/Download/Documents/" + cSettings.Instance.CurrentCulture + "/MacUploaderManual.pdf");
            }
        }

        /// <summary>
        /// Chooses the root server. A non-blank "ServerURL" user default wins. Otherwise the toggle
        /// region selects Canada or EU, and pbIsLiveSystem picks live or test within it. For
        /// example, Canada with false returns the Canadian test constant. Any other region throws
        /// NotImplementedException.
        /// </summary>
        private string GetURLToServer(bool pbIsLiveSystem)
        {
            // A server named in the user defaults (key "ServerURL") stands for both systems.
            var ltConfiguredServer = Foundation.NSUserDefaults.StandardUserDefaults.StringForKey("ServerURL");
            if (!string.IsNullOrWhiteSpace(ltConfiguredServer))
                return ltConfiguredServer;

            // Region is read from the toggle service on each comparison, so a region change takes
            // effect the next time this is called.
            if (cToggleSwitchService.Instance.Region == eRegions.Canada)
            {
                if (pbIsLiveSystem)
                    return mtUrlLive_Canada;
                else
                    return mtUrlTestSystem_Canada;
            }
            else if (cToggleSwitchService.Instance.Region == eRegions.EU)
            {
                if (pbIsLiveSystem)
                    return mtUrlLive_EU;
                else
                    return mtUrlTestSystem_EU;
            }
            else
                throw new NotImplementedException("GetURLToServer does not yet know " + cToggleSwitchService.Instance.Region);
        }

        /// <summary>
        /// Initialized the connection.
        /// </summary>
        public async Task InitializeServerURL(string ptUserLogin, bool pbIsLiveSystem = true )
        {
            // A thrown NotImplementedException for an unknown region propagates to the caller,
            // because this line is outside any try.
            string ltRootServerURL = GetURLToServer(pbIsLiveSystem);

            // This call is not guarded. If the cloud service fails or is cancelled, the exception
            // propagates, and both CountrySelectorURL and ServerURL keep their previous values.
            CountrySelectorURL = await GetCountrySelectorUrlAsync( ltRootServerURL );

            // only for existing user
            if( string.IsNullOrWhiteSpace( ptUserLogin ))
                ServerURL = ltRootServerURL;
            else
            {
                // For a known login, ask the location service for the user's home server.
                // TryGetUserServerAsync already returns the root when the login is unknown.
                try
                {
                    ServerURL = await TryGetUserServerAsync(CountrySelectorURL, ptUserLogin, ltRootServerURL);
                }
                catch
                {
                    // Any failure of the location lookup, including cancellation, falls back to
                    // the regional root. Login therefore still has a server to talk to.
                    ServerURL = ltRootServerURL;
                }
            }
        }

        /// <summary>
        /// Builds a new binding for each client. Buffer and message limits are 10485760 bytes (10 ×
        /// 1024 × 1024, i.e. 10 MiB), and the send, open and receive timeouts are all five minutes.
        /// Larger uploads or slower answers fail with a WCF fault, which reaches the Completed
        /// handlers as Error.
        /// </summary>
        private static BasicHttpBinding GetDefaultBinding()
        {
            var ltBinding = new BasicHttpBinding
            {
                Name = "basicHttpBinding",
                MaxBufferSize = 10485760,
                MaxReceivedMessageSize = 10485760,
                SendTimeout = new TimeSpan(0, 5, 0),
                OpenTimeout = new TimeSpan(0, 5, 0),
                ReceiveTimeout = new TimeSpan(0, 5, 0),
            };

            return ltBinding;
        }

        /// <summary>
        /// Flips the persisted live/test flag, then re-resolves all URLs for the stored login. The
        /// dialog shows the resulting ServerURL, which may be the user's home server rather than
        /// the root.
        /// </summary>
        public async Task SwitchServerBetweenLiveAndTest(string ptLogin)
        {
            // The flag is toggled before InitializeServerURL reads it, so the new value decides
            // which root is used.
            cSettings.Instance.IsLiveSystem = !cSettings.Instance.IsLiveSystem;

            await this.InitializeServerURL(cSettings.Instance.GetSettings(cSettings.eSettingsKey.Login), cSettings.Instance.IsLiveSystem);

            cDialog.ShowDialog("Switched to: " + this.ServerURL);
        }

        /// <summary>
        /// Returns the url to the countryselector webservice
        /// </summary>
        private Task<string> GetCountrySelectorUrlAsync(string ptRootServerURL)
        {
            // The task completes exactly once, through the Completed handler: with an exception on
            // Error, cancelled on Cancelled, or with the service's string result.
            var ltTaskSource = new TaskCompletionSource<string>();

            var ltEndpoint = new EndpointAddress(Path.Combine(ptRootServerURL, mtCloudServiceAddress));
            var ltWebServive = new MylifeCloudServiceClient(GetDefaultBinding(), ltEndpoint);
            // The handler is attached before the call starts, so a completion cannot be missed.
            // Error takes priority over Cancelled.
            ltWebServive.GetCountrySelectorUrlCompleted += delegate(object poSender, GetCountrySelectorUrlCompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile(" GetCountrySelectorUrl " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };
            ltWebServive.GetCountrySelectorUrlAsync();

            return ltTaskSource.Task;
        }

        /// <summary>
        /// Tries to obtain the user's server. If the server is not available, the ptFallBackServerURL is returned.
        /// </summary>
        public async Task<string> TryGetUserServerAsync(string ptCountrySelectorUrl, string ptUserName, string ptFallBackServerURL)
        {
            // First checks whether the login exists in the location service. Only an existing
            // login triggers the second request for its home server.
            bool isUserLoginExisting = await this.IsUserLoginExisting(ptCountrySelectorUrl, ptUserName);

            // An unknown login returns the fallback unchanged, so new users stay on the regional
            // root server.
            if (!isUserLoginExisting)
                return ptFallBackServerURL;

            // An exception or cancellation from either lookup is not caught here.
            // InitializeServerURL catches it and uses the root.
            return await this.GetUserServerAsyncForExistingUser(ptCountrySelectorUrl, ptUserName);
        }

        private Task<bool> IsUserLoginExisting(string ptCountrySelectorUrl, string ptUserLogin)
        {
            Util.WriteToFile(" UserExistsAsync " + ptCountrySelectorUrl + " " + ptUserLogin);

            var ltTaskSource = new TaskCompletionSource<bool>();

            // Both location lookups combine the country-selector URL, not ServerURL, with the
            // location service path.
            var ltEndpoint = new EndpointAddress(Path.Combine(ptCountrySelectorUrl, mtLocationServiceAddress));
            var ltWebServive = new UserLocationServiceClient(GetDefaultBinding(), ltEndpoint);
            ltWebServive.UserExistsCompleted += delegate(object poSender, UserExistsCompletedEventArgs poArgumentes)
            {
                // A failed or cancelled call completes the task accordingly, so the exception is
                // caught in InitializeServerURL.
                if (poArgumentes.Error != null)
                {
                    ltTaskSource.SetException(poArgumentes.Error);
                    Util.WriteToFile(" UserExistsAsync " + poArgumentes.Error);
                }
                else if (poArgumentes.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArgumentes.Result);
                }
            };
            // Starts the existence check for the given login. The bool result arrives in the
            // handler above.
            ltWebServive.UserExistsAsync(ptUserLogin);

            return ltTaskSource.Task;
        }

        private Task<string> GetUserServerAsyncForExistingUser(string ptCountrySelectorUrl, string ptUserName)
        {
            Util.WriteToFile(" GetUserServerAsync " + ptCountrySelectorUrl + " " + ptUserName );

            var ltTaskSource = new TaskCompletionSource<string>();

            // Same endpoint as IsUserLoginExisting. The returned string becomes ServerURL in
            // InitializeServerURL.
            var ltEndpoint = new EndpointAddress(Path.Combine(ptCountrySelectorUrl, mtLocationServiceAddress));
            var ltWebServive = new UserLocationServiceClient(GetDefaultBinding(), ltEndpoint);
            ltWebServive.GetUserServerCompleted += delegate(object poSender, GetUserServerCompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile(" GetUserServerAsync " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };
            ltWebServive.GetUserServerAsync(ptUserName);

            return ltTaskSource.Task;
        }

        /// <summary>
        /// Returns the result of the appcast request. Therefore ciAppPlatform is hardcoded with the values defined in the cAppUpdateService
        /// </summary>
        public async Task<string> CheckForUpdateAsync()
        {
            // Any failure, including a null ServerURL, a service fault or JSON that cannot be
            // parsed, is caught and turned into an empty string.
            try
            {
                // The platform constant, app version and culture are sent with the fixed token
                // string "a". The reply is a JSON text or empty.
                string lsCheckForUpdateAsyncResult = await this.CheckForUpdateAsync("a", miAppPlatform, cSettings.GetAppVersion(), cSettings.Instance.CurrentCulture);

                // An empty reply leaves cSettings.ApplicationUpdateDTO untouched, so a value from
                // an earlier check stays in place.
                if (!lsCheckForUpdateAsyncResult.Equals(""))
                {
                    cApplicationUpdateDTO loApplicationUpdateDTO = JsonConvert.DeserializeObject<cApplicationUpdateDTO>(lsCheckForUpdateAsyncResult);
                    // The parsed update description is stored in settings for other parts of the
                    // app. The raw JSON is still returned to the caller.
                    cSettings.Instance.ApplicationUpdateDTO = loApplicationUpdateDTO;
                }

                return lsCheckForUpdateAsyncResult;
            }
            catch (Exception loEx)
            {
                Console.WriteLine("There is no connection" + Environment.NewLine + loEx.Message + Environment.NewLine + loEx.StackTrace);
                // Callers cannot tell "no update" from "no connection": both return an empty
                // string.
                return "";
            }
        }

        /// <summary>
        /// Checks with the server if and what update is actually available.
        /// </summary>
        private Task<string> CheckForUpdateAsync(string poAuthToken, int piAppPlatform, string ptAppVersion, string ptLanguage)
        {
            Util.WriteToFile(" CheckForUpdateAsync  " + poAuthToken + " " + piAppPlatform + " " + ptAppVersion + " " + ptLanguage);

            var ltTaskSource = new TaskCompletionSource<string>();

            // Uses ServerURL, so it depends on InitializeServerURL having run. The
            // country-selector lookup instead takes its root as a parameter.
            var ltEndpoint = new EndpointAddress(Path.Combine(ServerURL, mtCloudServiceAddress));
            var ltWebServive = new MylifeCloudServiceClient(GetDefaultBinding(), ltEndpoint);
            ltWebServive.CheckForUpdateCompleted += delegate(object poSender, CheckForUpdateCompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile(" CheckForUpdateAsync " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };
            ltWebServive.CheckForUpdateAsync(poAuthToken, piAppPlatform, ptAppVersion, ptLanguage);

            return ltTaskSource.Task;
        }

        #region Login
        
        /// <summary>
        /// create the login authoritazion webservice
        /// </summary>
        /// <returns></returns>
        public MylifeAuthServiceClient CreateAuthService()
        {
            // Endpoint is ServerURL plus the auth service path. A new client is created on each
            // call.
            EndpointAddress ltEndpoint = new EndpointAddress(Path.Combine(ServerURL, mtAuthServiceUrl));
            var lAuthService = new MylifeAuthServiceClient(GetDefaultBinding(), ltEndpoint);
            return lAuthService;
        }

        /// <summary>
        /// Login wbservice Async
        /// </summary>
        /// <param name="ptLogin"></param>
        /// <param name="ptPassword"></param>
        /// <returns></returns>
        public Task<string> LoginAsync(string ptLogin, string ptPassword)
        {
            // Only the login name is written to the log file, not the password.
            Util.WriteToFile(" LoginAsync login = " + ptLogin);
            var ltTaskSource = new TaskCompletionSource<string>();
            var lAuthService = CreateAuthService();

            lAuthService.LoginCompleted += delegate(object poSender, LoginCompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile(" LoginAsync " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };

            // The same platform constant and app version as the update check are sent along with
            // the credentials.
            var lsAppVersion = cSettings.GetAppVersion();

            // Starts the login. The handler above completes the task with the service's JSON
            // string, which GetAuthUserFromWs deserializes into cAuthDTO.
            lAuthService.LoginAsync(miAppPlatform, lsAppVersion, ptLogin, ptPassword);

            return ltTaskSource.Task;
        }

        // Login gescheitert -> return false
        public async Task<bool> GetAuthUserFromWs( string ptUser, string ptPassword)
        {
            // Returns true only when the login call succeeds and its JSON deserializes. A service
            // fault, a cancellation or a JSON error lands in the catch.
            try
            {
                // AuthUser is assigned after deserialization, so a failed login leaves the
                // previous AuthUser in place.
                var authUserObject = JsonConvert.DeserializeObject<cAuthDTO>(await LoginAsync(ptUser, ptPassword));

                AuthUser = authUserObject;
                return true;
            }
            catch (Exception)
                {
                // The exception is discarded. The cause of the failure is only visible in the log
                // written by LoginAsync.
                return false;
            }
        }

        /// <summary>
        /// Endpoint is ServerURL plus the sync service path. Every patient, settings, upload and
        /// device call builds its own client here.
        /// </summary>
        public MylifeSyncServiceClient CreateSyncService()
        {
            EndpointAddress ltEndpoint = new EndpointAddress(Path.Combine(ServerURL, mtSyncServiceUrl));
            var lSyncService = new MylifeSyncServiceClient(GetDefaultBinding(), ltEndpoint);
            return lSyncService;
        }
        #endregion

        #region getPatienlistFromWs
        /// <summary>
        /// Logs in and then fetches the patient names. The tuple's bool is true only when both
        /// steps succeed. The list is empty whenever the bool is false.
        /// </summary>
        public async Task<Tuple<bool, List<cPatientNamesDTO>>> GetPatientListFromWs(string ptUserName, string ptUserPassword)
        {
            var lcolPatients = new List<cPatientNamesDTO>();

            try
            {
                Util.WriteToFile("getPatientListFromWs UserName = " + ptUserName);

              // Login replaces AuthUser on success. The following lines read the token from that
              // fresh value.
              if(  await GetAuthUserFromWs(ptUserName, ptUserPassword)) 
                {
                    // Instance is this same object, so lcolAuthUser is the AuthUser just set.
                    cAuthDTO lcolAuthUser = cSyncServices.Instance.AuthUser;

                    Console.WriteLine("User authentication successfull");
                    Util.WriteToFile("User authentication successfull");

                    Console.WriteLine("UserId: " + lcolAuthUser.UserId);
                    Util.WriteToFile("UserId: " + lcolAuthUser.UserId);

                    var lsWsResponse = "";
                
                    // The reply is a JSON array of patient names, passed to the server with the
                    // session token from the login above.
                    lsWsResponse = await GetPatientNamesAsync(AuthUser.AuthToken);

                    Util.WriteToFile("lsWsResponse = " + lsWsResponse);

                    // If the reply parses to null, Count throws NullReferenceException. The catch
                    // then returns false with the still-empty list.
                    var patientNamesList = JsonConvert.DeserializeObject<List<cPatientNamesDTO>>(lsWsResponse);

                    for (int iCount = 0; iCount < patientNamesList.Count; iCount++)
                    {
                        lcolPatients.Add(patientNamesList[iCount]);
                    }
                }
                else
                {
                    Console.WriteLine("User authentication failed");
                    Util.WriteToFile("User authentication failed");
                    // Authentication failure returns early with an empty list, skipping the
                    // patient request entirely.
                    return new Tuple<bool, List<cPatientNamesDTO>>(false, lcolPatients);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
                Util.WriteToFile("getPatientListFromWs Error: " + e.Message);

                // Nothing is added to the list before the loop, so any exception here also yields
                // an empty list.
                return (new Tuple<bool, List<cPatientNamesDTO>>(false, lcolPatients));
            }

            // Reached only after a successful login and parse. An empty JSON array gives (true,
            // empty list).
            return new Tuple<bool, List<cPatientNamesDTO>>(true, lcolPatients);
        }

        /// <summary>
        /// Returns an array of patient names
        /// </summary>
        public Task<string> GetPatientNamesAsync(string ptAuthToken)
        {
            Util.WriteToFile("getPatientNamesAsync");

            var ltTaskSource = new TaskCompletionSource<string>();

            // Each call gets a new sync client, so concurrent calls do not share handlers.
            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();
            ltWebServive.GetPatientNamesCompleted += delegate(object poSender, GetPatientNamesCompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile("getPatientNamesAsync " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };
            ltWebServive.GetPatientNamesAsync(ptAuthToken);

            return ltTaskSource.Task;
        }

        #endregion
        #region getLastSettingsFromWs
        /// <summary>
        /// Fetches and parses the last stored settings for the given patient and device serial into
        /// the property matching the pump version. It returns true on success. A version not listed
        /// in the switch does nothing and also returns true.
        /// </summary>
        public async Task<bool> GetLastSettingsFromWs(Guid poPatientId, string ptSerialNumber, string ptAuthToken, cQuarovoPumpImport.eQuarovoPumpVersion pePumpVersion)
        {
            string lsWsResponse = "";

            try
            {
                // The version-10 enum value reads the "11" settings and the version-15 value reads
                // the "15" settings. Each fills only its own property.
                switch (pePumpVersion)
                {
                    case cQuarovoPumpImport.eQuarovoPumpVersion.QuarovoPump_10:

                        lsWsResponse = await Instance.GetLastYpsopumpSetting11Async(poPatientId, ptSerialNumber, ptAuthToken);
                        cYpsopumpSettingsDTO11 cSyncSerPump11 = new cYpsopumpSettingsDTO11();
                            
                        // A null reply stores null into LastSettingsPump11. The default object
                        // created above is discarded in both branches.
                        if (!(lsWsResponse == null))
                        {
                            cSyncSerPump11 = JsonConvert.DeserializeObject<cYpsopumpSettingsDTO11>(lsWsResponse);
                        }
                        else
                        { cSyncSerPump11 = null; }

                        // Assigned only when the call and the parse succeed. An exception skips
                        // this line, so the previous value stays.
                        LastSettingsPump11 = cSyncSerPump11;

                        break;
                    case cQuarovoPumpImport.eQuarovoPumpVersion.QuarovoPump_15:

                        lsWsResponse = await Instance.GetLastYpsopumpSetting15Async(poPatientId, ptSerialNumber, ptAuthToken);

                        cYpsopumpSettingsDTO15 cSyncSerPump15 = new cYpsopumpSettingsDTO15();

                        if (!(lsWsResponse is null))
                        {
                            cSyncSerPump15 = JsonConvert.DeserializeObject<cYpsopumpSettingsDTO15>(lsWsResponse);
                        }
                        else
                        { cSyncSerPump15 = null; }

                        // Same rule as the version-11 branch: null means the server returned no
                        // settings.
                        LastSettingsPump15 = cSyncSerPump15;

                        break;
                }

                // Success here only means no exception. The Last* property may still be null.
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Util.WriteToFile("getLastSettingsFromWs =" + e.Message + "");
                // Failure is reported through the return value only. The exception text goes to
                // the console and the log file.
                return false;
            }
        }

        /// <summary>
        /// Returns the last ypsopump settings that have been submitted by ypsopump.
        /// This is used for cross-validation such that the Web app user is not requested to enter a device serial number.
        /// </summary>
        public Task<string> GetLastYpsopumpSetting11Async(Guid poPatientId, string ptSerialNumber, string ptAuthToken)
        {
            // Patient id and serial are written to the log file before the request.
            Util.WriteToFile("GetLastYpsopumpSetting11Async " + "poPatientId =" + poPatientId + "ptSerialNumber " + ptSerialNumber);

            var ltTaskSource = new TaskCompletionSource<string>();

            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();
            ltWebServive.GetLastYpsopumpSetting11Completed += delegate(object poSender, GetLastYpsopumpSetting11CompletedEventArgs poArguments)
            {
                // Every error path completes the task with the original exception. Callers see it
                // when they await.
                try
                {
                    if (poArguments.Error != null)
                    {
                        if (poArguments.Error.Message.Equals("The operation has timed out."))
                        {
                            Util.WriteToFile("GetLastYpsopumpSetting11Async " + poArguments.Error);
                            ltTaskSource.SetException(poArguments.Error);
                        }
                        else
                        {
                            Util.WriteToFile("GetLastYpsopumpSetting11Async " + poArguments.Error);
                            ltTaskSource.SetException(poArguments.Error);
                        }
                    }
                    else if (poArguments.Cancelled)
                    {
                        ltTaskSource.SetCanceled();
                    }
                    else
                    {
                        ltTaskSource.SetResult(poArguments.Result);
                    }
                }
                catch (Exception)
                {
                    throw new Exception("TIMEOUT");
                }

            };
            ltWebServive.GetLastYpsopumpSetting11Async(poPatientId, ptSerialNumber, ptAuthToken);

            return ltTaskSource.Task;
        }

        /// <summary>
        /// Returns the last ypsopump settings that have been submitted by ypsopump.
        /// This is used for cross-validation such that the Web app user is not requested to enter a device serial number.
        /// </summary>
        public Task<string> GetLastYpsopumpSetting15Async(Guid poPatientId, string ptSerialNumber, string ptAuthToken)
        {
            Util.WriteToFile("GetLastYpsopumpSetting15Async " + "poPatientId =" +  poPatientId +  "ptSerialNumber " + ptSerialNumber);

            var ltTaskSource = new TaskCompletionSource<string>();

            // The version-15 lookup uses the same pattern as version 11, without the extra try
            // block in its handler.
            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();

            ltWebServive.GetLastYpsopumpSetting15Completed += delegate(object poSender, GetLastYpsopumpSetting15CompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile("GetLastYpsopumpSetting15Async " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };
           ltWebServive.GetLastYpsopumpSetting15Async(poPatientId, ptSerialNumber, ptAuthToken);

            return ltTaskSource.Task;
        }
        #endregion

        #region SaveYpsopumpData11

        /// <summary>
        /// Saves the ypsopump data 11 asynchronously.
        /// </summary>
        public Task<bool> SendYpsopumpData11Async(Guid poPatientId, cQuarovoPumpImportData11DTO poPumpImportSettings, 
            string ptAuthToken, ManualResetEventSlim poManualResetEvent)
        {
            // Clears the shared error flag for this upload. The Completed handler sets it to true
            // on a fault.
            ServerError = false;

            // The DTO is serialized here only for the log line. The client receives the object
            // itself.
            string lsJsonPumpImportSettings = JsonConvert.SerializeObject(poPumpImportSettings);

            Util.WriteToFile(" SendYpsopumpData11Async " + "poPatientId " + poPatientId + " poPumpImportSettings " +  lsJsonPumpImportSettings);

            var ltTaskSource = new TaskCompletionSource<bool>();

            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();

            // Only errors and cancellations complete the task. Callers wait for the end of the
            // call through the reset event, and check ServerError.
            ltWebServive.SendYpsopumpData11Completed += delegate(object poSender, AsyncCompletedEventArgs poArguments)
            {
                try
                {
                    if (poArguments.Error != null)
                    {
                        ltTaskSource.SetException(poArguments.Error);
                        ServerError=true;
                        Util.WriteToFile(" SendYpsopumpData11Async " + poArguments.Error);
                    }
                    else if (poArguments.Cancelled)
                    {
                        ltTaskSource.SetCanceled();
                    }
                }
                finally
                {
                    // Set in finally, so the waiting caller is released on error, cancellation and
                    // success alike, even if completing the task throws.
                    poManualResetEvent.Set();
                }
            };
            // The client sends the import data for the patient with the caller's token, not
            // AuthUser's token.
            ltWebServive.SendYpsopumpData11Async(poPatientId, poPumpImportSettings, ptAuthToken);

            return ltTaskSource.Task;
        }

        #endregion
        #region SaveYpsopumpData15

        /// <summary>
        /// Sends the ypsopump data 15 asynchronously.
        /// </summary>
        public Task<bool> SendYpsopumpData15Async(Guid poPatientId, cQuarovoPumpImportData15DTO poPumpImportSettings, 
            string ptAuthToken, ManualResetEventSlim poManualResetEvent)
        {
            // Same flow as SendYpsopumpData11Async, but here ServerError is set before the task is
            // faulted.
            ServerError = false;

            string lsJsonPumpImportSettings = JsonConvert.SerializeObject(poPumpImportSettings);

            Util.WriteToFile(" SendYpsopumpData15Async " + "poPatientId " + poPatientId + " poPumpImportSettings " + lsJsonPumpImportSettings);

            var ltTaskSource = new TaskCompletionSource<bool>();

            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();

            // An exception inside the handler is written to the console and not rethrown. The
            // reset event is still set in finally.
            ltWebServive.SendYpsopumpData15Completed += delegate(object poSender, AsyncCompletedEventArgs poArguments)
            {
                try
                {
                    if (poArguments.Error != null)
                    {
                        ServerError = true;
                        ltTaskSource.SetException(poArguments.Error);
                        Util.WriteToFile(" SendYpsopumpData15Async " + poArguments.Error);
                    }
                    else if (poArguments.Cancelled)
                    {
                        ltTaskSource.SetCanceled();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // Releases whoever waits on the event, whatever the outcome of the call.
                    poManualResetEvent.Set();
                }
            };
            ltWebServive.SendYpsopumpData15Async(poPatientId, poPumpImportSettings, ptAuthToken);
            
            return ltTaskSource.Task;

        }

        /// <summary>
        /// Uploads the version-15 data with service information. Reset event, ServerError and error
        /// handling work the same way as in SendYpsopumpData15Async.
        /// </summary>
        public Task<bool> SendYPImportData15WithServiceAsync(Guid poPatientId, cYPImportData15WithServiceDTO poPumpImportSettings,
            string ptAuthToken, ManualResetEventSlim poManualResetEvent)
        {
            // Cleared per upload. The handler sets it to true when the server reports an error.
            ServerError = false;

            string lsJsonPumpImportSettings = JsonConvert.SerializeObject(poPumpImportSettings);

            Util.WriteToFile(" SendYPImportData15WithServiceAsync " + "poPatientId " + poPatientId + " poPumpImportSettings " + lsJsonPumpImportSettings);

            var ltTaskSource = new TaskCompletionSource<bool>();

            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();

            ltWebServive.SendYPImportData15WithServiceCompleted += delegate(object poSender, AsyncCompletedEventArgs poArguments)
            {
                try
                {
                    if (poArguments.Error != null)
                    {
                        ServerError = true;
                        ltTaskSource.SetException(poArguments.Error);
                        Util.WriteToFile(" SendYPImportData15WithServiceAsync " + poArguments.Error);
                    }
                    else if (poArguments.Cancelled)
                    {
                        ltTaskSource.SetCanceled();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // The waiting caller is released here for every outcome of this upload.
                    poManualResetEvent.Set();
                }
            };
            ltWebServive.SendYPImportData15WithServiceAsync(poPatientId, poPumpImportSettings, ptAuthToken);

            return ltTaskSource.Task;

        }


        #endregion
        #region SaveUnioData

        /// <summary>
        /// Sends the unio data asynchronously.
        /// </summary>
        public Task<bool> SendUnioDataAsync(Guid poPatientId, string poUnioImportData, string ptAuthToken, ManualResetEventSlim poManualReset)
        {
            // Resets the shared error flag for this upload. The handler sets it to true after
            // logging and faulting the task.
            ServerError = false;

            // The device data is passed as a ready-made string and logged in full before sending.
            Util.WriteToFile("SendUnioDataAsync  poPatientId = " + poPatientId + " poUnioImportData = " + poUnioImportData);

            var ltTaskSource = new TaskCompletionSource<bool>();

            MylifeSyncServiceClient ltWebServive = this.CreateSyncService();

            ltWebServive.SendUnioDataCompleted += delegate(object poSender, System.ComponentModel.AsyncCompletedEventArgs poArguments)
            {
                    try
                    {
                    if (poArguments.Error != null)
                    {
                        Util.WriteToFile("SendUnioDataAsync = " + poArguments.Error);
                        ltTaskSource.SetException(poArguments.Error);
                        ServerError = true;
                    }
                    else if (poArguments.Cancelled)
                    {
                        ltTaskSource.SetCanceled();
                    }
                }
                finally
                {
                    // Set in finally, so the caller waiting on poManualReset always continues
                    // after the server answers.
                    poManualReset.Set();
                }
            };
            ltWebServive.SendUnioDataAsync(poPatientId, poUnioImportData, ptAuthToken);

            return ltTaskSource.Task;
        }

        #endregion

        #region add new device
        /// <summary>
        /// Adds a new device asynchronously.
        /// </summary>
        public Task<Boolean> addNewDeviceAsync(string ptDeviceString)
        {
            // The task completes with the service's bool result on success, or faults or is
            // cancelled like the other calls.
            var ltTaskSource = new TaskCompletionSource<Boolean>();

            // Instance is this object, so the client uses the current ServerURL.
            MylifeSyncServiceClient ltWebServive = Instance.CreateSyncService();

            ltWebServive.AddDeviceCompleted += delegate(object poSender, AddDeviceCompletedEventArgs poArguments)
            {
                if (poArguments.Error != null)
                {
                    ltTaskSource.SetException(poArguments.Error);
                    Util.WriteToFile("addNewDeviceAsync " + poArguments.Error);
                }
                else if (poArguments.Cancelled)
                {
                    ltTaskSource.SetCanceled();
                }
                else
                {
                    ltTaskSource.SetResult(poArguments.Result);
                }
            };
            Util.WriteToFile("addNewDeviceAsync createNewDeviceString =" + ptDeviceString);

            // Reads AuthUser.AuthToken, so a successful login must come before this call.
            ltWebServive.AddDeviceAsync(ptDeviceString, Instance.AuthUser.AuthToken);

            return ltTaskSource.Task;
        }

        /// <summary>
        /// Builds the JSON description of the connected device for addNewDeviceAsync. The device id
        /// is new, the patient is the one selected in the UI, and the device starts inactive with
        /// an AddDate of 0.
        /// </summary>
        public string createNewDeviceString()
        {
            cQuarovoPumpImport lQuarovoPumpImport = new cQuarovoPumpImport();
            cDeviceDTO loNewDevice = new cDeviceDTO();

            // A fresh Guid on every call, so two calls for the same hardware produce two different
            // device ids.
            loNewDevice.DeviceId = Guid.NewGuid();
            // Throws NullReferenceException if no patient is selected in the UI service.
            loNewDevice.PatientId = cUIPatientService.Instance.SelectedPatient.PatientId;
            loNewDevice.AddDate = 0;
            loNewDevice.RemoveDate = null;
            loNewDevice.LastDeviceImportId = null;
            loNewDevice.Active = false;

            // GetYpsopumpMode picks between the pump branch (DeviceTypeId 1) and the other device
            // branch (DeviceTypeId 3).
            if (lQuarovoPumpImport.GetYpsopumpMode())
            {
                loNewDevice.DeviceTypeId = 1;
                loNewDevice.SerialNumber = lQuarovoPumpImport.getCurrentDeviceNr();
                loNewDevice.Version = GetAsciiString(lQuarovoPumpImport.getMasterSoftwareVersionByte());


                // Only a pump reporting version "15" gets the three service versions filled in.
                // Every other pump version gets empty strings.
                if (lQuarovoPumpImport.getPumpVersion().Equals("15"))
                {
                    // Each version field is decoded by GetAsciiString. It is null when the source
                    // bytes hold no zero terminator.
                    loNewDevice.HistoryServiceVersion = GetAsciiString(lQuarovoPumpImport.getHistoryServiceVersionByte());
                    loNewDevice.PumpBaseServiceVersion = GetAsciiString(lQuarovoPumpImport.getPumpBaseServiceVersionByte());
                    loNewDevice.SettingsServiceVersion = GetAsciiString(lQuarovoPumpImport.getSettingsServiceVersionByte());
                }
                else
                {
                    loNewDevice.HistoryServiceVersion = "";
                    loNewDevice.PumpBaseServiceVersion = "";
                    loNewDevice.SettingsServiceVersion = "";
                }

            }
            else
            {
                // The importer comes from cUnioImport.getImporter rather than a new instance.
                cUnioImport loUnioImport = cUnioImport.getImporter();
                loNewDevice.DeviceTypeId = 3;
                // Called for its side effect only; its return value is not used. It runs before
                // the device number is read.
                loUnioImport.getRealUnioId();
                loNewDevice.SerialNumber = loUnioImport.getCurrentDeviceNr();
                loNewDevice.Version = "";
            }

            // The whole DTO is serialized with default Json.NET settings, so null properties
            // appear as JSON nulls.
            return JsonConvert.SerializeObject(loNewDevice);

        }
        /// <summary>
        /// Decodes a zero-terminated byte buffer. For example, {0x31, 0x2E, 0x30, 0x00, 0xFF} gives
        /// "1.0" and ignores everything after the first zero. A buffer of zeros only gives "".
        /// </summary>
        public static string GetAsciiString(byte[] paString)
        {
            byte[] ltA = paString;

            // Array.IndexOf throws ArgumentNullException for a null array, so the caller must pass
            // a buffer.
            int ltIndex = Array.IndexOf<byte>(ltA, 0);
            // Without a terminating zero byte the method returns null, not the whole buffer.
            if (ltIndex < 0)
                return null;
            // Decodes as UTF-8 up to the terminator. For ASCII bytes this gives the same text as
            // ASCII decoding.
            return Encoding.UTF8.GetString(ltA, 0, ltIndex);
        }

        #endregion

    }
}
