/*
 * Keeps one current filter setting for the UI, loaded on first use from the user preferences'
 * default filter, and tells listeners about changes through two events. SetFilterSettings raises
 * CurrentFilterSettingsChanged. ApplyDefaultSettings and ApplyPatientEventTypeIdTrak raise
 * UpdateFilterControlUI so the filter controls can redraw. GetCurrentFilterSettings hands out a
 * fresh object filled by CopyValuesFrom, while the other methods store or edit the held object
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    public class cUIFilterSelectorService : iUIFilterSelectorService
    {
        #region Members
        private IExecutionContext moExecutionContext;
        #endregion
        
        #region Properties
        /// <summary>
        /// Stays null until GetCurrentFilterSettings, SetFilterSettings or ApplyDefaultSettings
        /// assigns it. ApplyPatientEventTypeIdTrak reads it without a null check, so one of those
        /// three must run first.
        /// </summary>
        protected cFilterSettings moCurrentSettings;

        public bool UseMaxAmountOfFilter { get; }

        public int MaxAmountOfFilter { get; }
        #endregion
        public cUIFilterSelectorService(IExecutionContext poExecutionContext)
        {
            moExecutionContext = poExecutionContext;
        }

        #region Events
        public event EventHandler<cFilterSettings> CurrentFilterSettingsChanged;
        public event EventHandler<cFilterSettings> UpdateFilterControlUI;
        #endregion
        #region Methods
        public cFilterSettings GetCurrentFilterSettings()
        {
            if (moCurrentSettings == null)
            {
                moCurrentSettings = moExecutionContext.GetUserPreferences().DefaultFilter;
            }

            // Callers get a new instance, so setting properties on the returned object leaves
            // moCurrentSettings unchanged until the object is passed back through
            // SetFilterSettings.
            cFilterSettings loResult = new cFilterSettings();
            loResult.CopyValuesFrom(moCurrentSettings);

            return loResult;
        }

        public void SetFilterSettings(cFilterSettings poFilterSettings)
        {
            // The reference is stored as given, without a copy. A null argument makes the next
            // GetCurrentFilterSettings reload the default filter.
            moCurrentSettings = poFilterSettings;
            CurrentFilterSettingsChanged?.Invoke(this, moCurrentSettings);
        }

        public void ApplyDefaultSettings()
        {
            moCurrentSettings = moExecutionContext.GetUserPreferences().DefaultFilter;
            UpdateFilterControlUI?.Invoke(this, moCurrentSettings);
        }

        /// <summary>
        /// Switches the two glucose flags to match the tracked event type IDs: 1 drives
        /// ShowDeviceGlucoseEntries and 2 drives ShowManualGlucoseEntries, while a null or empty
        /// list clears both. For example, a list of {1, 5} turns device on and manual off, and 5 is
        /// ignored. The event fires only if at least one flag actually flipped, so repeated calls
        /// with the same list stay silent.
        /// </summary>
        public void ApplyPatientEventTypeIdTrak(List<Int32> pcolEventTypeTrack)
        {
            Boolean llHasChanges = false;
            if (pcolEventTypeTrack == null || !pcolEventTypeTrack.Any())
            {
                if (moCurrentSettings.ShowDeviceGlucoseEntries == true)
                {
                    moCurrentSettings.ShowDeviceGlucoseEntries = false;
                    llHasChanges = true;
                }
                if (moCurrentSettings.ShowManualGlucoseEntries == true)
                {
                    moCurrentSettings.ShowManualGlucoseEntries = false;
                    llHasChanges = true;
                }
            }
            else
            {
                if (pcolEventTypeTrack.Contains(2))
                {
                    if (moCurrentSettings.ShowManualGlucoseEntries == false)
                    {
                        moCurrentSettings.ShowManualGlucoseEntries = true;
                        llHasChanges = true;
                    }
                }
                else
                {
                    if (moCurrentSettings.ShowManualGlucoseEntries == true)
                    {
                        moCurrentSettings.ShowManualGlucoseEntries = false;
                        llHasChanges = true;
                    }
                }

                if (pcolEventTypeTrack.Contains(1))
                {
                    if (moCurrentSettings.ShowDeviceGlucoseEntries == false)
                    {
                        moCurrentSettings.ShowDeviceGlucoseEntries = true;
                        llHasChanges = true;
                    }
                }
                else
                {
                    if (moCurrentSettings.ShowDeviceGlucoseEntries == true)
                    {
                        moCurrentSettings.ShowDeviceGlucoseEntries = false;
                        llHasChanges = true;
                    }
                }
            }

            if (llHasChanges)
            {
                UpdateFilterControlUI?.Invoke(this, moCurrentSettings);
            }
        }
        #endregion
    }
}
