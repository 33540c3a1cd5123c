namespace Valrolin.mylife.Core.ToggleSwitch
{
    /// <summary>
    /// This class is a Core class that provides the current feature toggle switch values.
    /// </summary>
    public sealed class cToggleSwitchService
    {
        /// <summary>
        /// Created on first read of Instance, not at type load; stays null until then.
        /// </summary>
        private static cToggleSwitchService moInstance = null;

        //default values
        private const bool DEFAULT_DISABLE_PEN_MODE = false;
        private const bool DEFAULT_NON_ALTEVO_BRAND = false;
        /// <summary>
        /// The only default set to true, so the bolus pump is off while pen mode and the meter stay
        /// on.
        /// </summary>
        private const bool DEFAULT_DISABLE_OMNIPOD = true;
        private const bool DEFAULT_DISABLE_BGMETER = false;

        private cToggleSwitchService()
        {
        }

        /// <summary>
        /// Singleton object
        /// </summary>
        public static cToggleSwitchService Instance
        {
            get
            {
                // No lock: two threads reading Instance at once can each build an instance, but
                // every getter returns constants, so callers see the same values either way.
                if (moInstance == null)
                {
                    moInstance = new cToggleSwitchService();
                }
                return moInstance;
            }
        }

        /// <summary>
        /// Gets the value for the toggle-switch "disable_pen_mode".
        /// </summary>
        public bool DisablePenMode
        {
            get
            {
                return DEFAULT_DISABLE_PEN_MODE;
            }
        }

        /// <summary>
        /// Gets the value for the toggle-switch "altevo_brand".
        /// </summary>
        public bool IsNonMylifeBrand
        {
            get
            {
                return DEFAULT_NON_ALTEVO_BRAND;
            }
        }

        /// <summary>
        /// Gets the value for the toggle-switch "disable_omnipod".
        /// </summary>
        public bool DisableOmniPod
        {
            get
            {
                return DEFAULT_DISABLE_OMNIPOD;
            }
        }

        /// <summary>
        /// Gets the value for the toggle-switch "disable_bgmeter".
        /// </summary>
        public bool DisableBGMeter
        {
            get
            {
                return DEFAULT_DISABLE_BGMETER;
            }
        }

        public bool IsDataEntryInClinicModeAllowed
        {
            get
            {
                // Fixed at false with no named default constant, so this switch cannot be changed
                // alongside the other defaults.
                return false;
            }
        }

        public eRegions Region
        {
            get
            {
                // Always EU; Canada and US are never returned here.
                return eRegions.EU;
            }
        }
    }

    public enum eRegions
    {
        /// <summary>
        /// Explicit numbers keep a region's value stable if members are reordered.
        /// </summary>
        EU = 0,
        Canada = 1,
        US = 2,
        Rowe = 3,
        RussiaPilot = 4
    }
}
