using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.DataSource
{
    public enum eAuthStatus
    {
        /// <summary>
        /// Zero is the default, so an unset status reads as UNKNOWN rather than SUCCESS.
        /// </summary>
        UNKNOWN = 0,
        SUCCESS = 1,
        /// <summary>
        /// Members after SUCCESS take implicit values 2 through 5; reordering changes their
        /// numbers.
        /// </summary>
        WRONG_CREDS,
        USER_NOT_FOUND,
        SURGERY_NOT_PERMITTED,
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
