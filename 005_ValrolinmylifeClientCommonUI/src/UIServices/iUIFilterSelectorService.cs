/*
 * Holds the current cFilterSettings for the UI. Callers read them, replace them, reset them to
 * defaults or apply a list of event type ids, and observe changes through two events that carry
 * the settings.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    public interface iUIFilterSelectorService
    {
        /// <summary>
        /// Whether a filter count limit applies, with MaxAmountOfFilter giving the limit.
        /// </summary>
        bool UseMaxAmountOfFilter { get; }
        int MaxAmountOfFilter { get; }

        event EventHandler<cFilterSettings> CurrentFilterSettingsChanged;
        event EventHandler<cFilterSettings> UpdateFilterControlUI;
        cFilterSettings GetCurrentFilterSettings();
        void SetFilterSettings(cFilterSettings poFilterSettings);
        void ApplyDefaultSettings();
        void ApplyPatientEventTypeIdTrak(List<int> pcolEventTypeTrack);
    }
}
