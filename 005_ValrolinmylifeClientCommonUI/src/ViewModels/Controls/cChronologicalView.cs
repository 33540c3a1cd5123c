/*
 * Holds the events shown in a chronological list and the selected one, and can bring a chosen
 * event into view when the view loads. Events are handed in through SetEventsToDisplay or grown
 * with EventAdded. OnViewLoaded then looks up EventToScrollTo by event id and asks the view,
 * through the SelectItemOnDataGrid callback, to select that row.
 */
using System;
using System.Linq;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cChronologicalView : cViewModelBase
    {
        #region attributes

        private cModelSorter<cEventPresenter> mcolEvents;
        private cPositionModel<cEventPresenter> moSelectedEvent;

        #endregion

        #region cTor

        public cChronologicalView(cLanguageService poLanguageService) : base(poLanguageService)
        {
        }

        #endregion

        #region public

        public void SetEventsToDisplay(cModelSorter<cEventPresenter> pcolEventsToDisplay)
        {
            Events = pcolEventsToDisplay;
        }

        #endregion

        #region properties

        public cModelSorter<cEventPresenter> Events
        {
            get
            {
                return mcolEvents;
            }
            set
            {
                // MvvmLight's Set raises PropertyChanged only when a different collection is
                // assigned.
                Set(() => Events, ref mcolEvents, value);
            }
        }

        public cPositionModel<cEventPresenter> SelectedEvent
        {
            get
            {
                return moSelectedEvent;
            }
            set
            {
                moSelectedEvent = value;
                RaisePropertyChanged("SelectedEvent");
            }
        }

        /// <summary>
        /// The view supplies this callback, and it is called with the matching cPositionModel and
        /// true. If it is left null, a scroll request does nothing.
        /// </summary>
        public Action<object, bool> SelectItemOnDataGrid { get; set; }

        public cEventPresenter EventToScrollTo { get; set; }

        #endregion

        #region private methods

        public void EventAdded(cEventPresenter poEvent)
        {
            Events.Add(poEvent);

            // Adding to the collection does not replace it, so the Events setter would not notify;
            // this raises the change by hand.
            RaisePropertyChanged("Events");

            cPositionModel<cEventPresenter> loSelectedEvent = Events.Last();
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Needed to focus/highlight a new event from the dashboard.
            if (EventToScrollTo != null)
            {
                cPositionModel<cEventPresenter> loItem =
                    Events.Where(x => x.Model.Event.EventId == EventToScrollTo.Event.EventId).FirstOrDefault();
                if (loItem != null)
                {
                    SelectItemOnDataGrid?.Invoke(loItem, true);
                    // EventToScrollTo is cleared only on a match, so an event not yet in Events is
                    // looked for again on the next load.
                    EventToScrollTo = null;
                }
            }
        }

        #endregion
    }
}
