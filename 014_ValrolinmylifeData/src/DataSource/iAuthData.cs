using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.DataSource
{
    public enum eAuthStatus
    {
        /// <summary>
        /// Zero is the default, so an unset status reads as LoginInProgress rather than LoginSuccess.
        /// </summary>
        LoginInProgress = 0,
        LoginSuccess = 1,
        /// <summary>
        /// Members after LoginSuccess take implicit values 2 through 5; reordering changes their
        /// numbers.
        /// </summary>
        WrongCredentials,
        AuthenticationFailed,
        WrongPlatform,
        TECHNICAL_FAILURE
    }

    public interface iAuthData
    {
        string User { get; }
        string Password { get; }
        ePlatform Platform { get; }
        string AppVersion { get; }
    }
}
