/*
 * Abstract base for page view models, holding the language, formatting, patient and filter
 * selector services given to its constructor. PageName is filled from the abstract GetPageName at
 * construction and filled again whenever the language service raises LanguageChangedEvent.
 * IsCurrentPage and PageName go through MvvmLight's Set, so bindings are notified when their value
 * changes. Whether the filter header shows depends on the active patient differing from the
 * patient service's null patient, and derived pages can override that and the patient control
 * check.
 */
using System;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using NodaTime;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Base
{
    public abstract class cPageViewModelBase : cViewModelBase, IPageViewModel
    {
        private cLanguageService moLanguageService;
        private iUIPatientService moUIPatientService;
        private iUIFilterSelectorService moFilterSelectorService;

        /// <summary>
        /// Placeholder text that the constructor replaces through GetPageName.
        /// </summary>
        private String mtPageName = "To be translated";

        private bool mbIsCurrentPage = false;

        // ReSharper disable once InconsistentNaming
        protected iFormatting gj;

        public abstract eHelpMark HelpMark { get; }
        public abstract String GetPageName();
        public bool IsCurrentPage
        {
            get => mbIsCurrentPage;
            set => Set(() => IsCurrentPage, ref mbIsCurrentPage, value);

        }

        public iFormatting Formatting => gj;

        protected cPageViewModelBase(cLanguageService poLanguage, iFormatting poFormatting, iUIPatientService poUIPatientSErvice, iUIFilterSelectorService poFilterselectorService) : base(poLanguage)
        {
            moLanguageService = poLanguage;
            moFilterSelectorService = poFilterselectorService;
            gj = poFormatting;
            moUIPatientService = poUIPatientSErvice;
            // GetPageName is virtual and runs here, before a derived constructor body, so an
            // override must not rely on fields the derived constructor sets.
            PageName = GetPageName();

            // Removing first keeps exactly one handler attached; the subscription also lets the
            // language service keep this page reachable for as long as it lives.
            moLanguageService.LanguageChangedEvent -= PoLanguage_LanguageChangedEvent;
            moLanguageService.LanguageChangedEvent += PoLanguage_LanguageChangedEvent;
        }

        private void PoLanguage_LanguageChangedEvent(object poSender, EventArgs poEventArgs)
        {
            PageName = GetPageName();
        }

        public virtual void BeforePageIsClosed()
        {

        }

        public virtual void BeforePageIsDisplayed()
        {
        }

        public String PageName
        {
            get => mtPageName;
            set { Set(() => PageName, ref mtPageName, value); }
        }

        public iUIPatientService PatientService => moUIPatientService;

        public iUIFilterSelectorService FilterSelectorService => moFilterSelectorService;

        /// <summary>
        /// Always false for every page, since it is neither virtual nor settable.
        /// </summary>
        public bool SecondaryDateRangeNeeded => false;

        /// <summary>
        /// Computed on each read and never announced through PropertyChanged, so bindings see a new
        /// value only when they read again.
        /// </summary>
        public bool IsFilterHeaderSectionAvailable => GetFilterHeaderSectionAvailable();

        public bool IsPatientControlAvailable => GetIsPatientControlAvailable();

        public bool IsCancelled { get; set; }

        public virtual bool PageIsNotToBeDisplayed { get; }

        protected virtual bool GetFilterHeaderSectionAvailable()
        {
            // Compares patient IDs rather than instances; GetActivePatient and its Patient must be
            // non-null here, or the read throws.
            if (moUIPatientService.GetActivePatient().Patient.Id == moUIPatientService.NullPatient.Patient.Id)
            {
                return false;
            }
            return true;
        }
        protected virtual bool GetIsPatientControlAvailable()
        {
            return true;
        }
    }
}
