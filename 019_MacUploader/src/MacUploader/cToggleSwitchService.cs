/**
 * @file    cToggleSwitchService.cs
 */

namespace MacUploader
{
    /// <summary>
    /// Feature switches are compile-time values here; no setting is read at runtime.
    /// </summary>
    public sealed class cToggleSwitchService
    {
        /**
         * Singleton instance.
         */
        private static cToggleSwitchService moInstance;

        #region CONSTANTS

        private const bool DEFAULT_DISABLE_PEN_MODE          = false;
        private const bool DEFAULT_NON_MYLIFE_BRAND          = false;
        private const bool DEFAULT_DISABLE_OMNIPOD           = false;
        private const bool DEFAULT_DISABLE_BGMETER           = false;

        #endregion

        /**
         * Singleton instance getter method.
         */
        public static cToggleSwitchService Instance
        {
            // Lazy creation without locking; concurrent first access can create two instances.
            get
            {
                // If the instance does not exist
                if (moInstance == null)
                {
                    // Create new instance
                    moInstance = new cToggleSwitchService();
                }

                // Return singleton instance
                return moInstance;
            }
        }


        /**
         * Private constructor that initialize the service instance.
         */
        private cToggleSwitchService()
        {
        }

        /**
         * Gets the value of the 'PenModeDisable' setting.
         */
        public bool DisablePenMode
        {
            get
            {
                return DEFAULT_DISABLE_PEN_MODE;
            }
        }


        /**
         * Gets the value of the 'NonMylifeBrand' setting.
         */
        public bool IsNonMylifeBrand
        {
            get
            {
                // Fixed at true, which differs from DEFAULT_NON_MYLIFE_BRAND.
                return true;
            }
        }


        /**
         * Gets the value of the 'DisableOmniPod' setting.
         */
        public bool DisableOmniPod
        {
            get
            {
                // Fixed at true, which differs from DEFAULT_DISABLE_OMNIPOD.
                return true;
            }
        }


        /**
         * Gets the value of the 'DisableBGMeter' setting.
         */
        public bool DisableBGMeter
        {
            get
            {
                // Fixed at true, which differs from DEFAULT_DISABLE_BGMETER.
                return true;
            }
        }


        /**
         * Gets the value of the 'Region' setting.
         */
        public eRegions Region
        {
            get
            {
                // The region is always Canada, whatever the user's settings are.
                return eRegions.Canada;
            }
        }
    }
}
