/*
 * Carries the settings and flags for waiting on an online sync: timing limits, completion and
 * authentication flags, platform, and a caller note. Some getters fill in a default when the field
 * is unset and store that default back in the field. A zero sleep interval becomes 250 ms, a zero
 * maximum wait becomes 15000 ms, and a null last-access string becomes empty. Setting one of these
 * numbers to 0 therefore does not disable it, because the next read returns the default again.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services.Startup
{
    public class cWaitingForSyncOnline
    {
        string mtNameOfOperation;
        int miThreadSleepValueForLoopInMiliSeconds;
        bool mbClientHasAuthenticationProblem;
        int miMaximumWaitingTimeForOnlineSyncInMiliSeconds;
        bool mbIsFinished;
        ePlatform mePlatformInformation;
        string mtLastAccessFromWhichMethod;

        public string NameOfOperation
        {
            get { return mtNameOfOperation; }

            set { mtNameOfOperation = value; }
        }

        public int ThreadSleepValueForLoopInMiliSeconds
        {
            get
            {
                // A value of 0 means unset, so the loop interval can never be read as 0. A
                // negative value is returned as is.
                if (miThreadSleepValueForLoopInMiliSeconds == 0)
                {
                    miThreadSleepValueForLoopInMiliSeconds = 250;
                }
                return miThreadSleepValueForLoopInMiliSeconds;
            }

            set { miThreadSleepValueForLoopInMiliSeconds = value; }
        }

        public bool ClientHasAuthenticationProblem
        {
            get { return mbClientHasAuthenticationProblem; }

            set { mbClientHasAuthenticationProblem = value; }
        }

        public int MaximumWaitingTimeForOnlineSyncInMiliSeconds
        {
            get
            {
                // As with the sleep interval, 0 counts as unset. Any other value, including a
                // negative one, is returned unchanged.
                if (miMaximumWaitingTimeForOnlineSyncInMiliSeconds == 0)
                {
                    // default value is 15000 miliseconds = 15 seconds.
                    miMaximumWaitingTimeForOnlineSyncInMiliSeconds = 15000;
                }
                return miMaximumWaitingTimeForOnlineSyncInMiliSeconds;
            }
            set { miMaximumWaitingTimeForOnlineSyncInMiliSeconds = value; }
        }

        public bool IsFinished
        {
            get
            {
                return mbIsFinished;
            }
            set { mbIsFinished = value; }
        }

        public ePlatform PlatformInformation
        {
            get
            {
                return mePlatformInformation;
            }
            set { mePlatformInformation = value; }
        }

        public string LastAccessFromWhichMethod
        {
            get
            {
                // This getter never returns null, so callers can use the string without a null
                // check.
                if (mtLastAccessFromWhichMethod == null)
                {
                    mtLastAccessFromWhichMethod = "";
                }
                return mtLastAccessFromWhichMethod;
            }
            set { mtLastAccessFromWhichMethod = value; }
        }
    }
}
