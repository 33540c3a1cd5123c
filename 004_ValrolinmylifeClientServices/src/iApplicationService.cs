/*
 * Declares two time-span enums and a contract for application-wide services. The contract covers
 * temp files, per-user and local data paths, the execution path, a dialog service, dispatcher
 * invocation and platform lookup.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no member.
    /// </summary>
    public enum eDashboardTimeSpan
    {
        SevenDays = 1,
        TwoWeeks = 2,
        OneMonth = 3,
        TwoMonths = 4,
        ThreeMonths = 5,
        SixMonths = 6,
        OneYear = 7
    }


    /// <summary>
    /// Also numbered from 1, up to 13 at OneYear, and 0 is unnamed.
    /// </summary>
    public enum eTimeSpan
    {
        OneDay = 1,
        TwoDays = 2,
        ThreeDays = 3,
        FourDays = 4,
        FiveDays = 5,
        SixDays = 6,
        SevenDays = 7,
        TwoWeeks = 8,
        OneMonth = 9,
        TwoMonths = 10,
        ThreeMonths = 11,
        SixMonths = 12,
        OneYear = 13
    }

    public interface iApplicationService
    {
        string GetCurrentUserIconDirectory();

        /// <summary>
        ///     Get temporary file name.
        ///     Do not forget to delete the file when done.
        /// </summary>
        string GetTempFileName(bool pbCreateEmpty = true);

        /// <summary>
        ///     Get temporary file name with auto-deletion on app exit.
        /// </summary>
        string GetTempFileNameWithAutoDeletion(bool pbCreateEmpty = true);

        /// <summary>
        ///     currentUserApplicationDataPath
        /// </summary>
        string GetCurrentUserApplicationDataPath();

        string GetLocalApplicationDataPath();

        void SetCurrentUserApplicationDataPath(string ptPath);

        string GetApplicationExecutionPath();

        void DoEvents();

        iDialogService GetDialogService();

        void InvokeCurrentApplicationDispatcher(int piPriority, System.Action poAction);

        /// <summary>
        /// Returns the ePlatform value that the preferences factory compares with Desktop.
        /// </summary>
        ePlatform GetPlatform();
    }
}
