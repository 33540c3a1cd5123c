/*
 * Presents logbook events for a date range as a chronologically sorted set of per-day models.
 * SetEventsToDisplay is the entry point: it stores the profile and formatting, lets
 * cLogbookLogbookViewCalculator build the day models, and wraps them in a cModelSorter. It then
 * sets HasData, and each property setter raises its own change notification.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cLogbookView : cViewModelBase
    {
        private bool mbHasData;
        private cPatientProfile cPatientProfile;

        public cLogbookView(cLanguageService poLanguageService)
            : base(poLanguageService)
        {
        }

        public bool HasData
        {
            get { return mbHasData; }
            // Raises PropertyChanged on every assignment, even when the value is the same.
            set
            {
                mbHasData = value;
                RaisePropertyChanged("HasData");
            }
        }

        public iFormatting Formatting { get; set; }

        public cPatientProfile PatientProfile
        {
            get => cPatientProfile;
            set
            {
                cPatientProfile = value;
                RaisePropertyChanged("PatientProfile");
            }
        }

        public void SetEventsToDisplay(List<cEvent> pcolEvents, eBloodGlucoseUnit pePreferredBloodGlucoseUnit,
            NodaTime.LocalDate pdtDateFrom, NodaTime.LocalDate pdtDateTo, cDateTimeService poDateTimeService,
            iFormatting poFormatting, cPatientProfile poPatientProfile)
        {
            PatientProfile = poPatientProfile;
            Formatting = poFormatting;
            var oCalculator = new cLogbookLogbookViewCalculator(poFormatting, poDateTimeService);
            // The calculator gets a null last argument; only the Values of its result are kept,
            // and the keys are dropped before the sorter orders them with the chronological day
            // comparer.
            var current = oCalculator.Start(pdtDateFrom, pdtDateTo, pcolEvents, pePreferredBloodGlucoseUnit, null);
            Events =
                new cModelSorter<cDayEventSortModel>(current.Values.ToList(),
                    new SortingComparer.ChronologicalDayEventModelComparer());

            // Comes from the input list, not from the calculated day models, and is assigned after
            // Events.
            HasData = pcolEvents.Any();
        }
        
        private cModelSorter<cDayEventSortModel> moEvents;

        public cModelSorter<cDayEventSortModel> Events
        {
            get { return moEvents; }
            set
            {
                moEvents = value;
                RaisePropertyChanged("Events");
            }
        }
    }
}
