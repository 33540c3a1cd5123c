/*
 * Backs a window that lists a patient's event types, each with a tracked checkbox, and offers
 * commands to create, edit, delete and close. InitializeEvents rebuilds the list from the event
 * service and the profile's tracked-id list whenever either of them changes. Each item gets
 * callbacks into UpdateTrackedEventsWith and into the AllChecked refresh. Create and edit build a
 * cManagePatientEventType dialog model and hand it out through ManagePatientEventTypeRequestEvent;
 * when that model raises PatientEventTypeModifiedEvent, the type is added or updated through the
 * service. Tracking changes are saved to the profile at once through the patient service and
 * reported through OnPatientEventTypeTrackChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cPatientEventTypes : cViewModelWithInitialization
    {

        #region private attribute

        /// <summary>
        /// Its ListOfTrackedEventTypeIDs is edited in place and then saved whole through
        /// moPatientService.UpdateProfile.
        /// </summary>
        private readonly cPatientProfile moPatientProfile;
        private readonly IPatientService moPatientService;
        private readonly iMessageService moMessagingService;
        private readonly iEventService moEventService;
        /// <summary>
        /// Dialog model opened last by edit or new. The save handlers read the event type from this
        /// field, not from the sender, so it must still be the dialog that raised the event.
        /// </summary>
        private cManagePatientEventType moManagePatientEventTypeVM;
        private cModelSorter<cPatientEventTypesListItem> moPatientEventTypesList;
        private cPositionModel<cPatientEventTypesListItem> moSelectedObject;
        /// <summary>
        /// Set false only in the constructor and true on each selection change; it is read only by
        /// CanRaiseApply.
        /// </summary>
        private bool mbApplyIsActivated;
        private readonly iApplicationService moApplicationService;

        #endregion

        #region public delegates

        /// <summary>
        /// Receivers get either a single event type id with its new state, or -1 with the new state
        /// of every type after a mass selection.
        /// </summary>
        public delegate void OnPatientEventTypeTrackChangedDelegate(int piEventTypeId, bool pbNewTrackStatus);

        #endregion

        #region public event handling

        public event OnPatientEventTypeTrackChangedDelegate OnPatientEventTypeTrackChanged;

        #endregion

        #region constructor

        public cPatientEventTypes(iApplicationService poApplicationService, cPatientProfile poPatientProfile,
            IPatientService poPatientService, iMessageService poMessagingService, iEventService poEventService)
        {
            moApplicationService = poApplicationService;
            moPatientProfile = poPatientProfile;
            moPatientService = poPatientService;
            moMessagingService = poMessagingService;
            moEventService = poEventService;
            moSelectedObject = null;
            moPatientEventTypesList =
                new cModelSorter<cPatientEventTypesListItem>(new List<cPatientEventTypesListItem>(), new ModelComparer());

            mbApplyIsActivated = false;
            // The services and profile must be assigned before this call, because InitializeEvents
            // reads them to fill the list.
            InitializeEvents();

            ApplyEventsCommand = new RelayCommand(OnApplyCommand);
            CloseWindowCommand = new RelayCommand(CloseWindowAction); // Just closes the window    
            // Edit and Delete use GetSelectedEventIsUserDefined as their can-execute check, so
            // they stay off until a user-defined type is selected.
            EditEventTypeCommand = new RelayCommand(OnEditEventTypeAction, GetSelectedEventIsUserDefined);
            NewEventTypeCommand = new RelayCommand(OnNewEventTypeAction);
            DeleteEventTypeCommand = new RelayCommand(DeleteEventTypeAction, GetSelectedEventIsUserDefined);
        }

        #endregion constructor

        #region public attribute

        public RelayCommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// command that is used for button "Delete"
        /// </summary>
        public RelayCommand DeleteEventTypeCommand { get; private set; }

        /// <summary>
        /// command that is used for button "Edit"
        /// </summary>
        public RelayCommand EditEventTypeCommand { get; private set; }

        /// <summary>
        /// Command for "Apply"
        /// </summary>
        public RelayCommand ApplyEventsCommand { get; private set; }

        /// <summary>
        /// to hide the ScrollBarThumb
        /// </summary>
        public bool IsScrollBarThumbVisible
        {
            // Fixed at false, so a binding to it always hides the thumb.
            get { return false; }
        }

        public RelayCommand NewEventTypeCommand { get; private set; }

        public cModelSorter<cPatientEventTypesListItem> PatientEventTypesList
        {
            get { return moPatientEventTypesList; }
            set { Set(() => PatientEventTypesList, ref moPatientEventTypesList, value); }
        }

        public cPositionModel<cPatientEventTypesListItem> SelectedEventType
        {
            get { return moSelectedObject; }
            set
            {
                mbApplyIsActivated = true;
                Set(() => SelectedEventType, ref moSelectedObject, value);
                // These re-raise CanExecuteChanged so the Edit and Delete buttons re-check whether
                // the newly selected type is user-defined.
                DeleteEventTypeCommand.RaiseCanExecuteChanged();
                EditEventTypeCommand.RaiseCanExecuteChanged();
                ApplyEventsCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region IApplyStates

        #region Command Implementation

        private bool CanRaiseApply()
        {
            return mbApplyIsActivated;
        }

        /// <summary>
        /// command that is used for button "Apply"
        /// </summary>
        private void OnApplyCommand()
        {
            // Apply only closes the window, because UpdateTrackedEventsWith already saved each
            // tracking change when its checkbox changed.
            CloseWindowAction();
        }

        #endregion Command Implementation

        #region public properties

        public bool AllChecked
        {
            // True when every listed item is tracked; an empty list also gives true, since
            // Enumerable.All returns true on no elements. Setting it runs EventMassSelection
            // instead of touching the items one by one.
            get { return moPatientEventTypesList.All(x => x.Model.EventIsTracked); }
            set { this.EventMassSelection(value); }
        }

        /// <summary>
        /// For true, adds every id the service lists that is not yet tracked, saves the profile,
        /// rebuilds the list and reports -1. If the service returns null or no definitions, nothing
        /// is changed or reported. For false, clears all tracked ids, saves and rebuilds without
        /// asking the service.
        /// </summary>
        public void EventMassSelection(bool pbSelectAll)
        {
            if (pbSelectAll)
            {
                var loPatientEventTypes = this.moEventService.GetPatientEventTypes(this.moPatientProfile.PatientId);
                if (loPatientEventTypes != null && loPatientEventTypes.TypeDefinitions?.Any() == true)
                {
                    for (var i = 0; i < loPatientEventTypes.TypeDefinitions.Count; i++)
                    {
                        // Ids that are already tracked are skipped, so each id is in the list
                        // once.
                        var liId = loPatientEventTypes.TypeDefinitions.ElementAt(i).Id;
                        if (!this.moPatientProfile.ListOfTrackedEventTypeIDs.Contains(liId))
                        {
                            this.moPatientProfile.ListOfTrackedEventTypeIDs.Add(liId);
                        }
                    }

                    // The profile is saved once after the loop, not once per id.
                    this.moPatientService.UpdateProfile(this.moPatientProfile);

                    // Rebuilding creates new items from the saved ids, so the checkboxes show the
                    // new state without going through each item's setter.
                    this.InitializeEvents();
                    if (this.OnPatientEventTypeTrackChanged != null)
                    {
                        this.OnPatientEventTypeTrackChanged(-1, pbSelectAll);
                    }
                }
            }
            else
            {
                this.moPatientProfile.ListOfTrackedEventTypeIDs.Clear();
                this.moPatientService.UpdateProfile(this.moPatientProfile);

                this.InitializeEvents();

                    if (this.OnPatientEventTypeTrackChanged != null)
                    {
                        this.OnPatientEventTypeTrackChanged(-1, false);
                    }

            }
        }

        #endregion

        #endregion

        #region view related attribute

        public Func<Window> GetViewWindow { get; set; }

        #endregion view related attribute

        #region view methods

        /// <summary>
        /// Entry point for the view that bypasses the command, so it repeats the command's
        /// user-defined check before editing.
        /// </summary>
        public void EditSelectedEventType()
        {
            if (GetSelectedEventIsUserDefined())
            {
                OnEditEventTypeAction();
            }
        }

        #endregion view methods

        #region action

        public void CloseWindowAction()
        {
            OnCloseWindowRequestEvent();
        }

        private void DeleteEventTypeAction()
        {
            OnConfirmDeleteEventType();
        }

        /// <summary>
        /// Only ArgumentException is caught here; it is logged and shown, and the caller still
        /// rebuilds the list afterwards.
        /// </summary>
        private void DeleteSelectedEventType()
        {
            try
            {
                this.moEventService.DeleteEventType(this.moPatientProfile.PatientId,
                    this.SelectedEventType.Model.EventType.Id);
            }
            catch (ArgumentException exception)
            {
                aLogger.LogException(this, exception);
                this.moMessagingService.DisplayException(exception, true);
            }
        }

        private bool GetSelectedEventIsUserDefined()
        {
            // False when nothing is selected. Built-in types, whose IsUserDefined is false, cannot
            // be edited or deleted.
            return SelectedEventType != null && SelectedEventType.Model.EventType.IsUserDefined;
        }

        #endregion action

        #region private methods

        /// <summary>
        /// Each call replaces the whole list with new items. Every item carries its tracked flag
        /// from the profile plus the two callbacks. The new list goes through the
        /// PatientEventTypesList setter, so bound views are notified. The selection field is left
        /// unchanged.
        /// </summary>
        private void InitializeEvents()
        {
            var loEventTypes = moEventService.GetPatientEventTypes(moPatientProfile.PatientId);
            
            var loTrackedEvents = moPatientProfile.ListOfTrackedEventTypeIDs;
            var loEventTypesModelList = loEventTypes.TypeDefinitions.ConvertAll<cPatientEventTypesListItem>(
                new Converter<cEventType, cPatientEventTypesListItem>(loEventType =>
                {
                    return new cPatientEventTypesListItem(
                        loEventType,
                        loTrackedEvents.Contains(loEventType.Id),
                        UpdateTrackedEventsWith,
                        UpdateAllValuesSelectedFromElementInList);
                }));
            // ModelComparer orders the items by ascending event type id.
            PatientEventTypesList = new cModelSorter<cPatientEventTypesListItem>(loEventTypesModelList, new ModelComparer());
        }

        private void UpdateAllValuesSelectedFromElementInList()
        {
            // Each item calls this after its tracked state changes, so the header checkbox
            // re-reads AllChecked.
            this.RaisePropertyChanged(() => AllChecked);
        }

        private void OnCloseWindowRequestEvent()
        {
            CloseWindowRequestEvent?.Invoke(this, EventArgs.Empty);
        }

        private void OnConfirmDeleteEventType()
        {
            // The format string gets the type's description as its only argument.
            string ltQuestion = string.Format(MylifeTranslationDesigner.GetString("AreYouSureYouWantToDeleteEventTypeX"),
                SelectedEventType.Model.EventType.DescriptionLabel);
            bool lbResult = moMessagingService.DisplayMessage(
                MylifeTranslationDesigner.GetString("ConfirmDelete"), ltQuestion, TypeOfMessage.Question, true);
            // If the user declines the confirmation, the type and the list are left untouched.
            if (!lbResult)
            {
                return;
            }
            DeleteSelectedEventType();
            // The list is rebuilt after the delete so the removed type disappears from it.
            InitializeEvents();
        }

        private void OnEditEventTypeAction()
        {
            // The dialog edits a clone, so the listed type stays unchanged if the dialog is
            // cancelled. The clone is written back only in OnPatientEventTypeUpdatedEvent.
            var loEventType = (cEventType)SelectedEventType.Model.EventType.Clone();
            this.moManagePatientEventTypeVM = new cManagePatientEventType(moApplicationService,
                MylifeTranslationDesigner.GetString("NewEvent"), loEventType);
            this.moManagePatientEventTypeVM.PatientEventTypeModifiedEvent += OnPatientEventTypeUpdatedEvent;
            OnEditEventTypeRequestEvent(this.moManagePatientEventTypeVM);
        }

        private void OnEditEventTypeRequestEvent(cManagePatientEventType poPatientEventType)
        {
            ManagePatientEventTypeRequestEvent?.Invoke(this, poPatientEventType);
        }

        private void OnNewEventTypeAction()
        {
           // A new type starts user-defined with the Boolean value type, so the dialog preselects
           // Boolean. Its id is assigned only after saving.
           var loEventType = new cEventType() { IsUserDefined = true, ValueType = eEventValueType.Boolean };

            this.moManagePatientEventTypeVM = new cManagePatientEventType(moApplicationService,
                MylifeTranslationDesigner.GetString("NewEvent"), loEventType);
            this.moManagePatientEventTypeVM.PatientEventTypeModifiedEvent += OnPatientEventTypeAddedEvent;
            OnEditEventTypeRequestEvent(this.moManagePatientEventTypeVM);
        }

        /// <summary>
        /// Gives the new type an id before storing it. The id is 1000 when the service returns
        /// nothing or holds no user-defined type; otherwise it is one more than the highest id
        /// among all types. Example: ids 1, 2, 1000 and 1001 with user-defined types present give
        /// 1002, while ids 1 to 20, all built-in, give 1000.
        /// </summary>
        private void OnPatientEventTypeAddedEvent(object sender, EventArgs e)
        {
            const int lcLowestEventTypeId = 1000;
            var loPatientEventCollection = moEventService.GetPatientEventTypes(moPatientProfile.PatientId);
            if (loPatientEventCollection != null)
            {
                if (loPatientEventCollection.TypeDefinitions.Any(x => x.IsUserDefined))
                {
                    this.moManagePatientEventTypeVM.EventType.Id = loPatientEventCollection.TypeDefinitions
                        .OrderByDescending(x => x.Id).First().Id + 1;
                }
                else
                {
                    this.moManagePatientEventTypeVM.EventType.Id = lcLowestEventTypeId;
                }
            }
            else
            {
                this.moManagePatientEventTypeVM.EventType.Id = lcLowestEventTypeId;
            }
            // The new id is tracked and the profile saved before the type itself is added to the
            // service.
            UpdateTrackedEventsWith(this.moManagePatientEventTypeVM.EventType.Id, true);
            this.moEventService.AddEventType(moPatientProfile.PatientId, this.moManagePatientEventTypeVM.EventType);

            InitializeEvents();
        }

        private void OnPatientEventTypesChangedEvent()
        {
            PatientEventTypesChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs only after the dialog's own validation has passed, since the dialog raises
        /// PatientEventTypeModifiedEvent only then. It saves the clone and tells listeners before
        /// the list is rebuilt.
        /// </summary>
        private void OnPatientEventTypeUpdatedEvent(object sender, EventArgs e)
        {
            moEventService.UpdateEventType(moPatientProfile.PatientId, this.moManagePatientEventTypeVM.EventType);
            OnPatientEventTypesChangedEvent();
            InitializeEvents();
        }

        /// <summary>
        /// List items call this with the requested state and show the result it returns. When
        /// adding, it saves the profile and returns whether the profile returned by UpdateProfile
        /// contains the id, or true if the id was already tracked. When removing a tracked id, it
        /// returns whether the id is still in the returned profile, so the result is false after a
        /// successful removal.
        /// </summary>
        private bool UpdateTrackedEventsWith(int piEventTypeId, bool pbNewTrackStatus)
        {
            if (pbNewTrackStatus)
            {
                if (!moPatientProfile.ListOfTrackedEventTypeIDs.Contains(piEventTypeId))
                {
                    moPatientProfile.ListOfTrackedEventTypeIDs.Add(piEventTypeId);
                    var bResult = UpdatePatientProfile().ListOfTrackedEventTypeIDs.Contains(piEventTypeId);
                    if (OnPatientEventTypeTrackChanged != null)
                    {
                        OnPatientEventTypeTrackChanged(piEventTypeId, pbNewTrackStatus);
                    }
                    return bResult;    
                }
                else
                {
                    return true;
                }
            }
            else
            {
                if (moPatientProfile.ListOfTrackedEventTypeIDs.Contains(piEventTypeId))
                {
                    moPatientProfile.ListOfTrackedEventTypeIDs.Remove(piEventTypeId);
                    var bResult = UpdatePatientProfile().ListOfTrackedEventTypeIDs.Contains(piEventTypeId);
                    // Only the removal branch raises AllChecked here; in both branches the item
                    // also calls UpdateAllValuesSelectedFromElementInList after setting its state.
                    this.RaisePropertyChanged(() => AllChecked);
                    if (OnPatientEventTypeTrackChanged != null)
                    {
                        OnPatientEventTypeTrackChanged(piEventTypeId, pbNewTrackStatus);
                    }
                    return bResult;
                }
                else
                {
                    return true;
                }

            }
        }

        /// <summary>
        /// Saves the shared profile and returns the profile the service hands back, which callers
        /// then check for the id.
        /// </summary>
        private cPatientProfile UpdatePatientProfile()
        {
            return this.moPatientService.UpdateProfile(this.moPatientProfile);
        }

        #endregion

        #region event handling

        /// <summary>
        /// Raised by both Close and Apply.
        /// </summary>
        public event EventHandler CloseWindowRequestEvent;

        /// <summary>
        /// Carries the dialog model so a listener can show it for new or edited types.
        /// </summary>
        public event EventHandler<cManagePatientEventType> ManagePatientEventTypeRequestEvent;

        /// <summary>
        /// Raised only after an edited type is saved; adding or deleting types does not raise it.
        /// </summary>
        public event EventHandler PatientEventTypesChangedEvent;

        #endregion event handling
    }

    #region Comparer

    public class ModelComparer : IComparer<cPatientEventTypesListItem>
    {
        public int Compare(cPatientEventTypesListItem x, cPatientEventTypesListItem y)
        {
            // Orders ascending by id; equal ids compare as 0.
            return x.EventType.Id.CompareTo(y.EventType.Id);
        }
    }

    #endregion Comparer
}
