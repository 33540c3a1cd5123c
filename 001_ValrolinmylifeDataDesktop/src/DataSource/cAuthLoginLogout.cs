/*
 * Logs a user in through the auth service as soon as the object is built, and logs them out on
 * Dispose. The constructor sends platform, app version and credentials, turns known fault codes
 * into AuthStatus, parses the JSON reply into LoginData and sets LoginSuccess only for a nonempty
 * UserId. Dispose logs out through the same client with the stored token.
 */
using System;
using System.ServiceModel;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop.AuthServiceReference;
using Valrolin.mylife.Data.Desktop.Exceptions;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EntitiesWS;

namespace Valrolin.mylife.Data.Desktop.DataSource {
  public class cAuthLoginLogout : IDisposable {
    private bool mbDisposed = false;
    private MylifeAuthServiceClient moAuthService = null;
    public cAuthDTO LoginData { get; private set; }
    

    /// <summary>
    ///   Returns the result form the login attempt
    /// </summary>
    public eAuthStatus AuthStatus { get; private set; }

    /// <summary>
    /// When login failed this returns the Guid.Empty text; on success LoginData is known to be
    /// non-null, so reading its token cannot hit a null.
    /// </summary>
    public string AuthToken {
      get { return LoginSuccess ? LoginData.AuthToken : Guid.Empty.ToString(); }
    }

    /// <summary>
    /// Reads LoginData without a check, so call it only after LoginSuccess is true.
    /// </summary>
    public Guid UserId {
      get { return LoginData.UserId; }
    }

    /// <summary>
    ///   Set to true if the login was successfull
    /// </summary>
    public bool LoginSuccess { get; private set; }


    public cAuthLoginLogout(MylifeAuthServiceClient poAuthService, iAuthData poAuthData) {
      moAuthService = poAuthService;

      string lcResult = "";
      LoginSuccess = false;
      AuthStatus = eAuthStatus.LoginInProgress;

      // test for plattform --> for surgeon accounts
      try {
        lcResult = poAuthService.Login((int) poAuthData.Platform, poAuthData.AppVersion, poAuthData.User, poAuthData.Password);
      } catch (FaultException faultException) {        
        // Only these two fault codes set a specific status; any other fault code leaves AuthStatus
        // at LoginInProgress.
        if (faultException.Code.Name == "Err_SurgeryNotPermittedPlatform") {
          AuthStatus = eAuthStatus.WrongPlatform;
        } else if (faultException.Code.Name == "WrongCredentials") {
          AuthStatus = eAuthStatus.WrongCredentials;
        }

        aLogger.LogWarning(this, " Authentication error,\n" + poAuthData.User + "\n");
        aLogger.LogExceptionAsWarning(this, faultException);
        return;

      } catch (Exception ex) {
        aLogger.LogWarning(this, " Authentication error,\n" + poAuthData?.User + "\n");
        aLogger.LogExceptionAsWarning(this, ex);
        return;
      }

      #region if logged in

      // A null reply is treated as an unknown user.
      if(lcResult == null) {
        AuthStatus = eAuthStatus.AuthenticationFailed;
        aLogger.LogError(this, " Authentication error: user not found:,\n" + poAuthData.User);
        return;
      } else {
        try {
        LoginData = lcResult.JsonDeserialize<cAuthDTO>();
        } catch (JsonException e) {
          // A malformed reply leaves LoginData null, which the check below turns into a failed
          // login with no specific status.
          aLogger.LogException(GetType(), e, " Authentication error. Illegal JSON string\n");
        }
      }
      
      // Success needs both a parsed reply and a nonempty UserId.
      LoginSuccess = LoginData != null && LoginData.UserId != Guid.Empty;

      if (!LoginSuccess) {
        aLogger.LogError(this, " Authentication error: user empty\n" + poAuthData.User);
        return;
      }

      AuthStatus = eAuthStatus.LoginSuccess;

      #endregion
    }


    public void Dispose() {
      if (!mbDisposed) {
        mbDisposed = true;
        if (LoginData != null) {
          // Logs out whenever a reply was parsed, even if LoginSuccess is false; mbDisposed stops
          // a second Logout call.
          moAuthService.Logout(LoginData.AuthToken);
        }
      }
    }
  }
}
