/*
 * Drives a dialog that creates a new patient event or edits an existing one. The constructor
 * copies the incoming cEvent into a cEditEventVM working copy, and the bound setters for type,
 * value, note, date and time write straight into that copy. Choosing an event type recomputes the
 * unit label, the range flags and which of three mutually exclusive value inputs is shown. On save
 * the input is validated, an Add or Change activity goes to the audit log, and a newly built typed
 * cEvent is passed to SaveEventEvent subscribers. Validation messages are exposed per property
 * through INotifyDataErrorInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities.Validators;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    /// <summary>
    /// Bound view model for the event dialog. It gets PropertyChanged support from ViewModelBase
    /// and implements INotifyDataErrorInfo itself, keeping errors in mdicValidationErrors and
    /// raising ErrorsChanged.
    /// </summary>
    public class cManagePatientEvent : ViewModelBase, INotifyDataErrorInfo
    {
        #region fields

        /// <summary>
        /// Validation errors keyed by bound property name. Each entry holds exactly one message,
        /// and a save goes ahead only while this dictionary is empty.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
        private readonly cDateTimeService moDateTimeService;
        /// <summary>
        /// Working copy that every edit goes into. The event passed to the constructor is kept
        /// separately in moOriginalEvent and is never written to here.
        /// </summary>
        private readonly cEditEventVM moEvent;
        private readonly cGenericTypeCollection<cEventType> moEventTypeCollection;
        private readonly eBloodGlucoseUnit moPreferredBloodGlucoseUnit;
        private readonly eNutritionUnit moPreferredNutritionUnit;
        private readonly iFormatting moFormatting;
        private readonly string mtWindowTitle;
        /// <summary>
        /// Starts at the current clock time, but both constructor branches replace it through
        /// InitializeDateAndTimeFields. Only its date part feeds EventDateTime.
        /// </summary>
        private DateTime? mdtTimeStamp = DateTime.Now;
        /// <summary>
        /// mbIsNewEvent is set once in the constructor. It decides the audit activity (Add or
        /// Change) and whether a meal bolus is built from zeros or from decoded device information.
        /// </summary>
        private bool
            mbEventHasRangeConstraint, 
            mbHasMaxValueRangeConstraint,
            mbHasMinValueRangeConstraint, 
            mbIsNewEvent,
            mbSelectionValueListVisible;
        /// <summary>
        /// Choices for selection-list types, rebuilt from the selected type's ValueList each time
        /// the type changes.
        /// </summary>
        private cModelSorter<cStringListItemWrapperModel> mcolValuesList;
        private IAuditLogService moAuditlogService;
        private cPatient moPatient;
        private bool mbIsEnabled;
        private cEvent moOriginalEvent;
        private bool mbIsClinicMode;
        private cModelSorter<cEventType> mcolEventTypes;
        private cPositionModel<cEventType> moSelectedEventType;
        /// <summary>
        /// Visibility flags for the decimal, free-text and selection inputs; the setters switch the
        /// other two off when one is switched on.
        /// </summary>
        private bool mtDecimalFieldVisible;
        private string
            mtEventUnit, 
            mtNote;
        private bool mtTextFieldVisible;
        private bool mtValueLabelVisible;
        private cPositionModel<cStringListItemWrapperModel> mtSelectionListSelectedItemValue;
        private string mtTextFieldValue;
        #endregion

        #region ctor

        /// <summary>
        /// Whether the event is new is decided by an empty EventId, not by a separate flag
        /// argument.
        /// </summary>
        public cManagePatientEvent(cGenericTypeCollection<cEventType> poEventTypeCollection,
            cDatePickerControl poDatePicker, cTimePickerControl poTimePicker, cDateTimeService poDateTimeService,
            cEvent poEvent, eBloodGlucoseUnit poPreferredBloodGlucoseUnit, eNutritionUnit pePreferredNutritionUnit,
            iFormatting poFormatting, string ptWindowTitle, IAuditLogService poAuditlogService,
            cPatient poPatient, bool pbIsClinicMode)
        {
            moOriginalEvent = poEvent;
            moFormatting = poFormatting;
            moEventTypeCollection = poEventTypeCollection;
            moDateTimeService = poDateTimeService;
            moPreferredBloodGlucoseUnit = poPreferredBloodGlucoseUnit;
            moFormatting = poFormatting;
            mtWindowTitle = ptWindowTitle;
            TimePicker = poTimePicker;
            moPreferredNutritionUnit = pePreferredNutritionUnit;
            moAuditlogService = poAuditlogService;
            moPatient = poPatient;

            // Neither command is given a can-execute delegate, so both stay executable. Save runs
            // validation before anything else; Cancel only raises CancelEvent.
            SaveCommand = new RelayCommand(ActionOnSaveCommand);
            CancelCommand = new RelayCommand(ActionOnCancelCommand);
            // EventTypes must be filled before the edit branch below, because that branch looks up
            // the stored type in mcolEventTypes.
            var lcolEntries = poEventTypeCollection.TypeDefinitions;
            EventTypes = new cModelSorter<cEventType>(lcolEntries, new cNoSortingComparer());
            IsClinicMode = pbIsClinicMode;

            // Guid.Empty marks an event that has not been stored yet. The new branch creates a
            // fresh id, stamps the current time and leaves the type unset with the type picker
            // enabled. The edit branch copies the stored fields and locks the type.
            if (poEvent.EventId == Guid.Empty)
            {
                EventTypeIsEditable = true;
                mbIsNewEvent = true;

                // A new event counts as a manual entry. EventTypeId 0 is the "no type chosen"
                // marker that SelectionListSelectedItemValue, TextFieldValue and ValideEvent all
                // test for.
                moEvent = new cEditEventVM
                {
                    EventDateTime = moDateTimeService.NowWithMillisTrimmed,
                    EventSourceIsManualEntry = true,
                    EventTypeId = 0,
                    PatientId = poEvent.PatientId

                };
                moEvent.EventId = Guid.NewGuid();
                moSelectedEventType = null;

                // The picker must be seeded before TimeStamp is set, because the TimeStamp setter
                // reads TimePicker.Time to rebuild moEvent.EventDateTime.
                InitializeDateAndTimeFields();
                TimePicker.TimeChangedEvent += OnTimeChangedEvent;
                // Runs only when a type is already selected. Otherwise the inputs stay hidden
                // until the user picks a type; the SelectedEventType setter then makes the same
                // unit and visibility updates.
                if (SelectedEventType != null)
                {
                    UpdateFieldVisibilityProperties(SelectedEventType.Model);
                    UpdateEventUnit(SelectedEventType.Model);
                }
            }
            else
            {
                EventTypeIsEditable = false;
                mbIsNewEvent = false;

                moEvent = new cEditEventVM
                {
                    EventDateTime = poEvent.EventDateTime,
                    EventId = poEvent.EventId,
                    EventSourceIsManualEntry = poEvent.EventSourceIsManualEntry,
                    EventTypeId = poEvent.EventTypeId,
                    PatientId = poEvent.PatientId,
                    InformationFromDevice = poEvent.InformationFromDevice,
                    UserComment = poEvent.UserComment,
                    IsRunning = poEvent.IsRunning,
                    NotForIOB = poEvent.NotForIOB,
                    DeviceId = poEvent.DeviceId,
                    IndexOnDevice = poEvent.IndexOnDevice,
                };
                moEvent.UserComment = poEvent.UserComment;
                Note = poEvent.UserComment;
                // The value is turned into text with moFormatting, so it can be shown in the text
                // field or matched against selection-list item texts below.
                moEvent.Value = poEvent.GetValueAsText(moFormatting);


                // Finds the position model for the stored type id. SelectedEventType.Model is read
                // right after this, so an existing event must carry a type id that is present in
                // the collection.
                moSelectedEventType = mcolEventTypes.Where(x => x.Model != null && x.Model.Id == moEvent.EventTypeId)
                    .FirstOrDefault();
                // Each string of the stored type's ValueList is wrapped in a
                // cStringListItemWrapperModel for binding.
                ValuesList = new cModelSorter<cStringListItemWrapperModel>(SelectedEventType.Model.ValueList
                    .ConvertAll(x => new cStringListItemWrapperModel(x)), new cNoSortingComparer());

                InitializeDateAndTimeFields();
                TimePicker.TimeChangedEvent += OnTimeChangedEvent;

                UpdateFieldVisibilityProperties(SelectedEventType.Model);
                UpdateEventUnit(SelectedEventType.Model);

                moEvent.CleanAll();

                // The stored text value is put back into whichever input the type uses. For a
                // selection list, that is the item whose Text equals the value exactly; if no text
                // matches, nothing is selected. Otherwise it goes into the text field.
                if (moSelectedEventType.Model.ValueType == eEventValueType.SelectionList)
                {
                    SelectionListSelectedItemValue = ValuesList
                        .Where(x => x.Model.Text.Equals(moEvent.Value))
                        .FirstOrDefault();
                }
                else
                {
                    // Writes the backing field directly, so the stored value appears as it is. The
                    // TextFieldValue setter is skipped, which means no rounding and no second
                    // write to moEvent.Value.
                    mtTextFieldValue = moEvent.Value;
                }
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// If true, edit event is shown from clinic mode
        /// </summary>
        public bool IsClinicMode
        {
            get => mbIsClinicMode;
            set
            {
                mbIsClinicMode = value;
                RaisePropertyChanged(nameof(IsClinicMode));
            }
        }


        public iFormatting FormattingProperty
        {
            get { return moFormatting; }
        }


        public RelayCommand CancelCommand { get; private set; }


        public RelayCommand SaveCommand { get; private set; }


        /// <summary>
        /// Backed by mbIsEnabled. It is false when an existing event is edited, so that event's
        /// type cannot be changed.
        /// </summary>
        public bool EventTypeIsEditable
        {
            get => mbIsEnabled;
            set => Set(() => EventTypeIsEditable, ref mbIsEnabled, value);
        }


        /// <summary>
        /// Setting the date also rewrites moEvent.EventDateTime from this date plus the picker's
        /// current time.
        /// </summary>
        public DateTime? TimeStamp
        {
            get => mdtTimeStamp;
            set
            {
                mdtTimeStamp = value;
                UpdateEventDateTime();
                RaisePropertyChanged("TimeStamp");
            }
        }


        public int MaxNoteLength
        {
            get { return cEventValidator.MaxNoteLength; }
        }


        /// <summary>
        /// Switching this on switches the other two inputs off. Switching it off leaves them alone,
        /// which keeps the cross-calls between the three setters to one level.
        /// </summary>
        public bool DecimalFieldVisible
        {
            get => mtDecimalFieldVisible;
            set
            {
                Set(() => DecimalFieldVisible, ref mtDecimalFieldVisible, value);

                if (!value) return;
                TextFieldVisible = false;
                SelectionValueListVisible = false;
            }
        }

        /// <summary>
        /// Built anew by GetCurrentEventAsBusinessEntity on every read. Two reads therefore give
        /// two distinct objects, each reflecting the working copy at that moment. It is null while
        /// no type is selected.
        /// </summary>
        public cEvent Event => GetCurrentEventAsBusinessEntity();


        /// <summary>
        /// Set by UpdateFieldVisibilityProperties. It is true when the selected type has a minimum,
        /// a maximum, or both.
        /// </summary>
        public bool EventHasRangeConstraint
        {
            get => mbEventHasRangeConstraint;
            set => Set(() => EventHasRangeConstraint, ref mbEventHasRangeConstraint, value);
        }


        public cModelSorter<cEventType> EventTypes
        {
            get => mcolEventTypes;
            set
            {
                mcolEventTypes = value;
                Set(() => EventTypes, ref mcolEventTypes, value);
            }
        }


        public bool HasMaxValueRangeConstraint
        {
            get => mbHasMaxValueRangeConstraint;
            set => Set(() => HasMaxValueRangeConstraint, ref mbHasMaxValueRangeConstraint, value);
        }


        public bool HasMinValueRangeConstraint
        {
            get => mbHasMinValueRangeConstraint;
            set => Set(() => HasMinValueRangeConstraint, ref mbHasMinValueRangeConstraint, value);
        }


        public string EventUnit
        {
            get => mtEventUnit;
            set => Set(() => EventUnit, ref mtEventUnit, value);
        }


        /// <summary>
        /// Mirrors each change into moEvent.UserComment, so the note reaches the saved event
        /// without further copying.
        /// </summary>
        public string Note
        {
            get => mtNote;
            set
            {
                mtNote = value;
                moEvent.UserComment = value;
                RaisePropertyChanged("Note");
            }
        }


        /// <summary>
        /// Exposes the working copy itself, not the typed entity that Event builds.
        /// </summary>
        public cEvent ModifiedEvent
        {
            get { return moEvent; }
        }

        /// <summary>
        /// Expects a non-null value that has a Model, because the setter reads its Id. It then
        /// clears all current validation errors and recomputes the unit and the input visibility
        /// for the new type.
        /// </summary>
        public cPositionModel<cEventType> SelectedEventType
        {
            get => moSelectedEventType;
            set
            {
                Set(() => SelectedEventType, ref moSelectedEventType, value);
                moEvent.EventTypeId = moSelectedEventType.Model.Id;
                ResetErrors();
                UpdateEventUnit(moSelectedEventType.Model);
                UpdateFieldVisibilityProperties(moSelectedEventType.Model);
            }
        }

        /// <summary>
        /// The cEvent given to the constructor; this class does not change it.
        /// </summary>
        public cEvent OriginalEvent
        {
            get { return moOriginalEvent; }
        }

        /// <summary>
        /// Picks the unit label shown next to the value. No type gives an empty label. Manufacturer
        /// types get a translated unit by id: the preferred glucose or nutrition unit, exercise
        /// minutes, insulin units, or empty for other ids. User-defined types show their own Unit.
        /// </summary>
        private void UpdateEventUnit(cEventType poEventType)
        {
            if (poEventType == null)
            {
                EventUnit = "";
                return;
            }
            if (!poEventType.IsUserDefined)
            {
                if (cManufacturerEventTypes.IsBgValueEventType(poEventType.Id))
                {
                    EventUnit = moPreferredBloodGlucoseUnit.GetTranslation();
                }
                else if (poEventType.Id == cManufacturerEventTypes.ExerciseId)
                {
                    EventUnit = MylifeTranslationDesigner.GetString("ExerciseDurationMin");
                }
                else if (poEventType.Id == cManufacturerEventTypes.FoodId)
                {
                    EventUnit = moPreferredNutritionUnit.GetTranslation();
                }
                else if (poEventType.Id == cManufacturerEventTypes.MealBolusId ||
                         poEventType.Id == cManufacturerEventTypes.BasalInsulinId)
                {
                    EventUnit = MylifeTranslationDesigner.GetString("UnitsInsulin");
                }
                else
                {
                    EventUnit = "";
                }
            }
            else
            {
                EventUnit = poEventType.Unit;
            }
        }

        /// <summary>
        /// Ignored while no type is chosen, or when the chosen type is not a selection list. A null
        /// selection clears the highlight but leaves moEvent.Value unchanged.
        /// </summary>
        public cPositionModel<cStringListItemWrapperModel> SelectionListSelectedItemValue
        {
            get { return mtSelectionListSelectedItemValue; }
            set
            {
                if (moEvent.EventTypeId == 0) return;
                if (moEventTypeCollection[moEvent.EventTypeId].ValueType != eEventValueType.SelectionList) return;
                Set(() => SelectionListSelectedItemValue, ref mtSelectionListSelectedItemValue, value);
                if (value != null)
                {
                    moEvent.Value = value.Model.Text;
                }
            }
        }


        public bool SelectionValueListVisible
        {
            get => mbSelectionValueListVisible;
            set
            {
                Set(() => SelectionValueListVisible, ref mbSelectionValueListVisible, value);

                if (!value) return;
                TextFieldVisible = false;
                DecimalFieldVisible = false;
            }
        }


        /// <summary>
        /// Input that parses as a decimal is rounded by manufacturer type and reformatted before it
        /// is stored. One place is used for meal bolus, basal, mmol/L glucose and BE food; none for
        /// other glucose units and exercise; two for other nutrition units. For example, 2.46 for a
        /// meal bolus becomes 2.5, and 123.6 in mg/dL becomes 124. Text that does not parse, and
        /// other type ids, are stored as typed.
        /// </summary>
        public string TextFieldValue
        {
            get { return mtTextFieldValue; }
            set
            {
                if (moEvent.EventTypeId == 0) return;
                if (moEventTypeCollection[moEvent.EventTypeId].ValueType == eEventValueType.SelectionList) return;
                if (Decimal.TryParse(value, out decimal result))
                {
                    // Each Event read here builds a full business entity only to get its
                    // EventTypeId, which is copied from moEvent.EventTypeId.
                    if (Event.EventTypeId == cManufacturerEventTypes.MealBolusId)
                    {
                        value = moFormatting.GetFormattedDecimal(RoundTo(result, 1));
                    }
                    else if (Event.EventTypeId == cManufacturerEventTypes.BasalInsulinId)
                    {
                        value = moFormatting.GetFormattedDecimal(RoundTo(result, 1));
                    }
                    else if (Event.EventTypeId == cManufacturerEventTypes.BloodGlucoseMeasurementId)
                    {
                        if (moPreferredBloodGlucoseUnit == eBloodGlucoseUnit.MmolL)
                        {
                            value = moFormatting.GetFormattedDecimal(RoundTo(result, 1));
                        }
                        else
                        {
                            value = moFormatting.GetFormattedDecimal(RoundTo(result, 0));
                        }

                    }
                    else if (Event.EventTypeId == cManufacturerEventTypes.FoodId)
                    {
                        if (moPreferredNutritionUnit == eNutritionUnit.BE)
                        {
                            value = moFormatting.GetFormattedDecimal(RoundTo(result, 1));
                        }
                        else
                        {
                            value = moFormatting.GetFormattedDecimal(RoundTo(result, 2));
                        }
                    }
                    else if (Event.EventTypeId == cManufacturerEventTypes.ExerciseId)
                    {
                        value = moFormatting.GetFormattedDecimal(RoundTo(result, 0));
                    }
                }
                Set(() => TextFieldValue, ref mtTextFieldValue, value);
                moEvent.Value = value;
            }
        }

        /// <summary>
        /// Decimal.Round with a places argument uses banker's rounding, with midpoints going to
        /// even: 2.25 to one place gives 2.2, and 2.35 gives 2.4. The places count must be between
        /// 0 and 28.
        /// </summary>
        private decimal RoundTo(decimal pdDecimal, short lsNK)
        {
            return Decimal.Round(pdDecimal, lsNK);
        }


        /// <summary>
        /// Same exclusivity rule as DecimalFieldVisible: switching this on turns the decimal and
        /// selection inputs off.
        /// </summary>
        public bool TextFieldVisible
        {
            get => mtTextFieldVisible;
            set
            {
                Set(() => TextFieldVisible, ref mtTextFieldVisible, value);

                if (!value) return;
                SelectionValueListVisible = false;
                DecimalFieldVisible = false;
            }
        }


        public bool ValueLabelVisible
        {
            get => mtValueLabelVisible;
            set =>
                Set(() => ValueLabelVisible, ref mtValueLabelVisible, value);
        }


        /// <summary>
        /// Holds the time of day, while TimeStamp holds the date. UpdateEventDateTime merges the
        /// two whenever either one changes.
        /// </summary>
        public cTimePickerControl TimePicker { get; private set; }


        public string WindowTitle
        {
            get { return mtWindowTitle; }
        }

        #endregion

        #region public events

        public event EventHandler CancelEvent;

        /// <summary>
        /// Raised only after validation passes and the audit entry is written, carrying a freshly
        /// built typed event.
        /// </summary>
        public event EventHandler<cEvent> SaveEventEvent;

        #endregion

        #region private methods

        private void ActionOnCancelCommand()
        {
            OnCancelEvent();
        }


        private void ActionOnSaveCommand()
        {
            OnSaveEventEvent();
        }


        /// <summary>
        /// Picks a concrete cEvent subclass, parses moEvent.Value into it, then copies the shared
        /// fields. Manufacturer types are dispatched on id. User-defined Double or Integer types
        /// become cEventDecimal, and everything else becomes cEventText. For basal and bolus, a
        /// zero produced by unparsable input is later rejected by ValideEvent as empty.
        /// </summary>
        private cEvent GetCurrentEventAsBusinessEntity()
        {
            if (SelectedEventType == null)
            {
                return null;
            }

            cEvent eventAsBusinessEntity;

            // TryParse sets result to 0 when parsing fails, so invalid text gives a zero-valued
            // event rather than an exception.
            Decimal result = 0;
            if (SelectedEventType != null && SelectedEventType.Model != null && !SelectedEventType.Model.IsUserDefined)
            {
                if (moEvent.EventTypeId == cManufacturerEventTypes.BloodGlucoseMeasurementId)
                {
                    Decimal.TryParse(moEvent.Value, out result);
                    // The entered number is read in the preferred glucose unit, so 5.5 means
                    // mmol/L when that is the user's unit.
                    eventAsBusinessEntity = cEventBg.FromValueIn(result, moPreferredBloodGlucoseUnit);

                }
                else if (cManufacturerEventTypes.IsDecimalValueEventType(moEvent.EventTypeId))
                {
                    Decimal.TryParse(moEvent.Value, out result);
                    eventAsBusinessEntity = new cEventDecimal { Value = result };

                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.FoodId)
                {
                    Decimal.TryParse(moEvent.Value, out result);
                    eventAsBusinessEntity = cEventCarb.FromValueIn(result, moPreferredNutritionUnit);

                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.MealBolusId)
                {
                    Decimal.TryParse(moEvent.Value, out result);
                    // A new meal bolus starts with all secondary amounts at zero and no IOB
                    // handling. An existing one keeps the bolus type, recommended amount, the ten
                    // R values and the IOB mode decoded from its device information; only the
                    // amount is replaced by the edited value.
                    if (mbIsNewEvent)
                    {
                        eventAsBusinessEntity = cEventBolus.FromValue(result, eBolusType.Meal, false, false, 
                            Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, 
                            Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero,
                            Decimal.Zero, Decimal.Zero, eIOBHandlingMode.None);
                    }
                    else
                    {
                        cEventValuesEncoder.DecodeBolusEventValues(moEvent.InformationFromDevice, 
                            out decimal _, out bool _, out decimal _, out bool _, 
                            out eBolusType beBolusType, out decimal difAmountBolusRecommended, out decimal difR1,
                            out decimal difR2, out decimal difR3, out decimal difR4, out decimal difR5,
                            out decimal difR6, out decimal difR7, out decimal difR8, out decimal difR9,
                            out decimal difR10,out eIOBHandlingMode beIOBHandlingMode);

                        eventAsBusinessEntity = cEventBolus.FromValue(result, beBolusType, 
                            moEvent.IsRunning, moEvent.NotForIOB, 
                            Decimal.Zero, difAmountBolusRecommended, difR1, 
                            difR2, difR3, difR4, 
                            difR5, difR6, difR7, 
                            difR8, difR9, difR10, beIOBHandlingMode);
                    }
                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.BasalInsulinId)
                {
                    // Convert.ToDecimal throws on text that is not a number, and the catch turns
                    // any such failure into a zero value.
                    try
                    {
                        eventAsBusinessEntity = new cEventBasal(Convert.ToDecimal(moEvent.Value));
                    }
                    catch (Exception)
                    {
                        eventAsBusinessEntity = new cEventBasal(Decimal.Zero);
                    }

                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.PrimingFinishedId)
                {
                    // Rebuilt from the JSON in InformationFromDevice; the edited value is not used
                    // for this type.
                    eventAsBusinessEntity = cEventPrimingFinished.FromJson(moEvent.InformationFromDevice);

                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.BlockAlarmOnId)// BlockAlarmOnId = 18
                {
                    eventAsBusinessEntity = new cEventLocalizedInformation();
                } 
                else if (moEvent.EventTypeId == cManufacturerEventTypes.BlockAlarmOffId)// BlockAlarmOffId = 14
                {
                    eventAsBusinessEntity = new cEventLocalizedInformation();
                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.DateChangedId)
                {
                    eventAsBusinessEntity = new cEventDateChanged();

                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.TimeChangedId)
                {
                    eventAsBusinessEntity = new cEventTimeChanged();
                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.TotalDailyInsulinId)
                {
                    // Total daily insulin takes both the device information and the value text.
                    eventAsBusinessEntity = new cEventTotalDailyInsulin(
                        moEvent.InformationFromDevice,
                        moEvent.Value
                    );
                }
                else if (moEvent.EventTypeId == cManufacturerEventTypes.PumpModeChangedId)
                {
                    // Pump-mode changes, like the two block-alarm ids above, become
                    // cEventLocalizedInformation without using the edited value.
                    eventAsBusinessEntity = new cEventLocalizedInformation();
                }
                else
                {
                    // Any other manufacturer id falls back to a text event holding the raw value.
                    eventAsBusinessEntity = new cEventText { Value = moEvent.Value };
                }
            }
            else
            {
                if (SelectedEventType != null && SelectedEventType.Model != null)
                {
                    if (SelectedEventType.Model.ValueType == eEventValueType.Double ||
                        SelectedEventType.Model.ValueType == eEventValueType.Integer)
                    {
                        Decimal.TryParse(moEvent.Value, out result);
                        eventAsBusinessEntity = new cEventDecimal { Value = result };
                    }
                    else
                    {
                        eventAsBusinessEntity = new cEventText { Value = moEvent.Value };
                    }
                }
                else
                {
                    // A type whose Model is null is saved as plain text.
                    eventAsBusinessEntity = new cEventText { Value = moEvent.Value };
                }

            }
            // The shared fields are copied from the working copy whatever subclass was chosen
            // above, so id, time, patient, source and device data match the edit.
            eventAsBusinessEntity.UserComment = moEvent.UserComment;
            eventAsBusinessEntity.EventId = moEvent.EventId;
            eventAsBusinessEntity.EventDateTime = moEvent.EventDateTime;
            eventAsBusinessEntity.EventSourceIsManualEntry = moEvent.EventSourceIsManualEntry;
            eventAsBusinessEntity.EventTypeId = moEvent.EventTypeId;
            
            // For meal boluses the working copy's device string is not copied over, so the bolus
            // keeps whatever cEventBolus.FromValue left in InformationFromDevice.
            if (moEvent.EventTypeId != cManufacturerEventTypes.MealBolusId)
                eventAsBusinessEntity.InformationFromDevice = moEvent.InformationFromDevice;
            
            eventAsBusinessEntity.PatientId = moEvent.PatientId;
            eventAsBusinessEntity.UserComment = moEvent.UserComment;
            eventAsBusinessEntity.IsRunning = moEvent.IsRunning;
            eventAsBusinessEntity.NotForIOB = moEvent.NotForIOB;
            eventAsBusinessEntity.DeviceId = moEvent.DeviceId;
            eventAsBusinessEntity.IndexOnDevice = moEvent.IndexOnDevice;
            return eventAsBusinessEntity;
        }


        /// <summary>
        /// Converts the stored instant to local time and seeds the picker with its time of day. It
        /// then sets TimeStamp, whose setter immediately writes the recombined date and picker time
        /// back into moEvent.EventDateTime.
        /// </summary>
        private void InitializeDateAndTimeFields()
        {
            var loEventLocalDateTime = moDateTimeService.GetAsLocalDateTime(moEvent.EventDateTime);
            TimePicker.InitializePicker(loEventLocalDateTime.TimeOfDay);

            var ldtInitialValueForDatePicker =
                moDateTimeService.LocalDateTimeToDateTime(loEventLocalDateTime);
            TimeStamp = ldtInitialValueForDatePicker;
        }

        /// <summary>
        /// Opens the dialog on a given day at a whole hour. For example, hour 14 sets the picker to
        /// 14:00 and TimeStamp to that day at 14:00, which also updates EventDateTime. liHourTime
        /// must be 0 to 23, or the DateTime constructor throws ArgumentOutOfRangeException.
        /// </summary>
        public void PreselectDateAndTimeFields(LocalDate poLocalDate, int liHourTime)
        {
            var dtInitialValueForDatePicker = new DateTime(
                poLocalDate.Year, poLocalDate.Month, poLocalDate.Day, liHourTime, 0, 0
            );

            TimePicker.InitializePicker(new LocalTime(liHourTime, 0));

            // Date and time calendar values will be updated
            TimeStamp = dtInitialValueForDatePicker;
        }

        private void OnCancelEvent()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var loHandler = CancelEvent;
            if (loHandler != null)
            {
                loHandler(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Nothing is logged or raised unless validation passes. The audit entry is written before
        /// subscribers get the event, and Event builds a new typed entity for them at that moment.
        /// </summary>
        private void OnSaveEventEvent()
        {
            if (!ValideEvent()) return;
            eActivities leAct;
            if (mbIsNewEvent)
            {
                leAct = eActivities.Add;
            }
            else
            {
                leAct = eActivities.Change;
            }
            moAuditlogService.AddActivity(cActivity.GetActivityFromPatient(moPatient, leAct, ""));
            var loHandler = SaveEventEvent;
            if (loHandler != null) loHandler(this, Event);
        }

        /// <summary>
        /// Replaced on every type change. This setter raises ErrorsChanged for the name rather than
        /// PropertyChanged; UpdateFieldVisibilityProperties raises PropertyChanged for it.
        /// </summary>
        public cModelSorter<cStringListItemWrapperModel> ValuesList
        {
            get => mcolValuesList;
            set
            {
                mcolValuesList = value;
                RaiseErrorsChanged(nameof(ValuesList));
            }
        }

        /// <summary>
        /// Iterates over a copy because UpdateValidationErrors removes entries, and removing from a
        /// Dictionary while enumerating it throws InvalidOperationException. The picker's own error
        /// is cleared only when the dictionary had entries.
        /// </summary>
        private void ResetErrors()
        {
            if (mdicValidationErrors.Any())
            {
                foreach (var poKeyValuePair in
                   new Dictionary<string, ICollection<string>>(mdicValidationErrors))
                {
                    UpdateValidationErrors(poKeyValuePair.Key, true);
                }
                TimePicker.SetValidationResult(true, "");
            }
        }

        /// <summary>
        /// Recomputes all errors from scratch. It clears the tracked properties, then checks the
        /// glucose range, the date, today's time of day, the type and the value, and records each
        /// result. It returns true only when no property error remains. The time-of-day result goes
        /// to the picker, not to the dictionary.
        /// </summary>
        private bool ValideEvent()
        {
            string
                ltEventTypeError = "",
                ltTimeStampError = "",
                ltRestTimeStampError = "",
                ltEventError = "";

            bool
                lbEventTypeIsInvalid = false,
                lbEventIsInvalid = false,
                lbTimeStampIsinvalid = false,
                lbResTimestampIsInvalid = false;


            UpdateValidationErrors(nameof(SelectedEventType), true);
            UpdateValidationErrors(nameof(SelectionListSelectedItemValue), true);
            UpdateValidationErrors(nameof(TextFieldValue), true);
            UpdateValidationErrors(nameof(SelectedEventType), true);
            UpdateValidationErrors(nameof(TimeStamp), true);

            DateTime? ldtEventDateTimeWithoutTime = null;

            // Glucose is compared in mg/dL whatever the preferred unit. Values at or below 0, or
            // above 999 mg/dL, fail, and the message shows the limit converted into the preferred
            // unit.
            if (Event is cEventBg leEventBg)
            {
                var gluUpperLimit = sBloodGlucose.FromMgDl(999);
                if (leEventBg.Value.AsMgDl > gluUpperLimit.AsMgDl ||
                    leEventBg.Value.AsMgDl <= Decimal.Zero)
                {
                    string upperLimitString = gluUpperLimit
                        .GetAsTextInUnits(moPreferredBloodGlucoseUnit);

                    ltEventError = string.Format(
                        MylifeTranslationDesigner.GetString("BloodGlucoseInputValidation"),
                        moPreferredBloodGlucoseUnit.GetTranslation(), upperLimitString,
                        moPreferredBloodGlucoseUnit.GetTranslation()
                    );

                    lbEventIsInvalid = true;
                }
            }

            if (TimeStamp == null)
            {
                lbTimeStampIsinvalid = true;
                ltTimeStampError = MylifeTranslation.ValueMustNotBeEmptyValidation;
            }
            else 
            {
                // Only the calendar day is compared here. A day after today gives negative
                // TotalDays and fails, while any past day passes.
                ldtEventDateTimeWithoutTime = new DateTime(TimeStamp.Value.Year, TimeStamp.Value.Month,
                    TimeStamp.Value.Day);
                if ((DateTime.Today - ldtEventDateTimeWithoutTime.Value).TotalDays < 0)
                {
                    lbTimeStampIsinvalid = true;
                    ltTimeStampError = MylifeTranslation.OutOfAcceptedRange;
                }
            }

            var ltTimeFor = TimePicker.Time;
            // Only for today, the picker time is checked against now to the minute; at 10:00, a
            // chosen 10:30 fails. Earlier days skip this check.
            if (ldtEventDateTimeWithoutTime.HasValue && ldtEventDateTimeWithoutTime.Value == DateTime.Today)
            {
                var ldtHours = new DateTime(
                    ldtEventDateTimeWithoutTime.Value.Year,
                    ldtEventDateTimeWithoutTime.Value.Month,
                    ldtEventDateTimeWithoutTime.Value.Day,
                    TimePicker.Time.Hour,
                    TimePicker.Time.Minute, 0
                );

                if (ldtHours > DateTime.Now)
                {
                    lbResTimestampIsInvalid = true;
                    ltRestTimeStampError = MylifeTranslation.OutOfAcceptedRange;
                }
            }

            // Event is null when no type is selected, and EventTypeId 0 is the unset marker. In
            // both cases the error is placed on the type, not on the value.
            if (Event == null || Event.EventTypeId == 0)
            {
                lbEventTypeIsInvalid = true;
                ltEventTypeError = MylifeTranslation.ValueMustNotBeEmptyValidation;
            }
            else if (Event is cEventText && Event.EventTypeId != cManufacturerEventTypes.OtherMeasurementId)
            {
                if (string.IsNullOrWhiteSpace((Event as cEventText).Value))
                {
                    ltEventError = MylifeTranslationDesigner.GetString("ValueMustNotBeEmptyValidation");
                    lbEventIsInvalid = true;
                }
            }
            else if (Event is cEventBasal)
            {
                var leEventBasal = Event as cEventBasal;
                if (leEventBasal.Value == Decimal.Zero)
                {
                    ltEventError = MylifeTranslationDesigner.GetString("ValueMustNotBeEmptyValidation");
                    lbEventIsInvalid = true;
                }
                else if (leEventBasal.Value < Decimal.Zero || leEventBasal.Value > 999)
                {
                    ltEventError = MylifeTranslationDesigner.GetString("OutOfAcceptedRange");
                    lbEventIsInvalid = true;
                }
            }
            else if (Event is cEventBolus)
            {
                var leEventBolus = Event as cEventBolus;
                if (leEventBolus.AmountOfBolus == Decimal.Zero)
                {
                    ltEventError = MylifeTranslationDesigner.GetString("ValueMustNotBeEmptyValidation");
                    lbEventIsInvalid = true;
                }
                else if (leEventBolus.AmountOfBolus < Decimal.Zero || leEventBolus.AmountOfBolus > 999)
                {
                    ltEventError = MylifeTranslationDesigner.GetString("OutOfAcceptedRange");
                    lbEventIsInvalid = true;
                }
                else if (string.IsNullOrWhiteSpace(leEventBolus.InformationFromDevice))
                {
                    ltEventError = MylifeTranslationDesigner.GetString("ValueMustNotBeEmptyValidation");
                    lbEventIsInvalid = true;
                }
            }
            else if (Event is cEventCarb)
            {
                cEventCarb lcEventCarb = Event as cEventCarb;
                // The carb amount must be positive when expressed in BE.
                if (lcEventCarb.Value.AsBE <= 0)
                {
                    ltEventError = string.Format(MylifeTranslationDesigner.GetString("ValueGreaterThan0Validation"));
                    lbEventIsInvalid = true;
                }

            }
            else
            {
                // Remaining events are range-checked only when the type declares a min or a max,
                // and a bound that fails to parse counts as 0. For example, with min "1" and max
                // "10", a value of 12 fails the max check. Both failures share one message.
                if (SelectedEventType != null && SelectedEventType.Model != null)
                {
                    if (SelectedEventType.Model.HasMinValueRangeConstraint || SelectedEventType.Model.HasMaxValueRangeConstraint)
                    {
                        Decimal min = 0;
                        Decimal max = 0;
                        var lk = Event.GetValueAsDecimal(moFormatting);

                        if (SelectedEventType.Model.HasMinValueRangeConstraint)
                        {
                            Decimal.TryParse(SelectedEventType.Model.MinValue, out min);
                            if (lk < min)
                            {
                                lbEventIsInvalid = true;
                                ltEventError = MylifeTranslationDesigner.GetString("ValueMustNotBeWithinRangeValidation");
                            }
                        }
                        if (SelectedEventType.Model.HasMaxValueRangeConstraint)
                        {
                            Decimal.TryParse(SelectedEventType.Model.MaxValue, out max);
                            if (lk > max)
                            {
                                lbEventIsInvalid = true;
                                ltEventError = MylifeTranslationDesigner.GetString("ValueMustNotBeWithinRangeValidation");
                            }
                        }
                        // For numeric types the raw text must also parse. The single & evaluates
                        // both sides, and because this check runs last, its message replaces any
                        // range message.
                        if ((SelectedEventType.Model.ValueType == eEventValueType.Integer ||
                             SelectedEventType.Model.ValueType == eEventValueType.Double) &
                            !Decimal.TryParse(moEvent.Value, out decimal _))
                        {
                            lbEventIsInvalid = true;
                            ltEventError = MylifeTranslationDesigner.GetString("ValueMustBeANumberValidation");
                        }
                    }
                }
                else
                {
                    // A selected entry with no Model marks the type invalid, with an empty
                    // message.
                    lbEventTypeIsInvalid = true;
                }
            }

            TimePicker.SetValidationResult(!lbResTimestampIsInvalid, ltRestTimeStampError);

            // The value error goes to the selection list only for user-defined selection-list
            // types. The second argument is the type-invalid flag, which is false in this branch,
            // so the message is recorded. All other value results go to TextFieldValue.
            if(!lbEventTypeIsInvalid && SelectedEventType.Model.IsUserDefined && 
                SelectedEventType.Model.ValueType == eEventValueType.SelectionList && lbEventIsInvalid)
                UpdateValidationErrors(nameof(SelectionListSelectedItemValue), lbEventTypeIsInvalid, ltEventError);
            else
                UpdateValidationErrors(nameof(TextFieldValue), !lbEventIsInvalid, ltEventError);

            UpdateValidationErrors(nameof(SelectedEventType), !lbEventTypeIsInvalid, ltEventTypeError);
            UpdateValidationErrors(nameof(TimeStamp), !lbTimeStampIsinvalid, ltTimeStampError);

            return mdicValidationErrors.Count == 0;
        }

        /// <summary>
        /// An invalid result replaces any earlier list for that property with a single message, and
        /// a valid one removes the entry. ErrorsChanged fires on every invalid result, but on a
        /// valid one only if an entry existed, so repeated clears raise nothing.
        /// </summary>
        private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
        {
            ICollection<string> lcolErrorList = null;
            if (!pbValid)
            {
                lcolErrorList = new List<string>();
                lcolErrorList.Add(ptErrorMessage);
                mdicValidationErrors[ptPropertyName] = lcolErrorList;
                RaiseErrorsChanged(ptPropertyName);
            }
            else if (mdicValidationErrors.ContainsKey(ptPropertyName))
            {
                mdicValidationErrors.Remove(ptPropertyName);
                RaiseErrorsChanged(ptPropertyName);
            }
        }

        /// <summary>
        /// Keeps EventDateTime in step when only the picker's time changes.
        /// </summary>
        private void OnTimeChangedEvent(object sender, EventArgs eventArgs)
        {
            UpdateEventDateTime();
        }

        /// <summary>
        /// Combines the date part of TimeStamp with the picker's hour, minute and second into a
        /// NodaTime LocalDateTime, then converts it to an instant through moDateTimeService.
        /// TimeStamp's own time of day is ignored, and TimeStamp must hold a value when this runs.
        /// </summary>
        private void UpdateEventDateTime()
        {
            var loDateValue = TimeStamp.Value;
            var loTimeValue = TimePicker.Time;
            var loEventLocalDateTime = new LocalDateTime(loDateValue.Year, loDateValue.Month, loDateValue.Day,
                loTimeValue.Hour, loTimeValue.Minute, loTimeValue.Second);
            moEvent.EventDateTime = moDateTimeService.ConvertToInstant(loEventLocalDateTime);
        }

        /// <summary>
        /// Range flags are updated first and reset to false for a null type, which then returns
        /// early. For a real type, visibility is settled in order. The selection list follows the
        /// value type. The decimal input covers the listed manufacturer ids unless a list is shown.
        /// Free text covers the rest, except OtherMeasurement, which shows no value input and no
        /// label.
        /// </summary>
        private void UpdateFieldVisibilityProperties(cEventType poEventType)
        {
            eEventValueType? leEventValueType = null;

            if (poEventType != null)
            {
                leEventValueType = poEventType.ValueType;
            }

            HasMinValueRangeConstraint = poEventType != null && poEventType.HasMinValueRangeConstraint;
            HasMaxValueRangeConstraint = poEventType != null && poEventType.HasMaxValueRangeConstraint;

            EventHasRangeConstraint = HasMinValueRangeConstraint || HasMaxValueRangeConstraint;

            if(poEventType == null)
                return;
            
            // Goes through the TextFieldValue setter, so moEvent.Value is blanked as well unless
            // one of that setter's early returns applies.
            if(poEventType.Id == cManufacturerEventTypes.OtherMeasurementId)
                TextFieldValue = string.Empty;

            SelectionValueListVisible = leEventValueType == eEventValueType.SelectionList;

            DecimalFieldVisible = !SelectionValueListVisible && (
                                      cManufacturerEventTypes.IsBgValueEventType(poEventType.Id) ||
                                      cManufacturerEventTypes.IsDecimalValueEventType(poEventType.Id) ||
                                      poEventType.Id == cManufacturerEventTypes.FoodId       ||
                                      poEventType.Id == cManufacturerEventTypes.ExerciseId   ||
                                      poEventType.Id == cManufacturerEventTypes.MealBolusId ||
                                      poEventType.Id == cManufacturerEventTypes.BasalInsulinId
                                  );

            TextFieldVisible = !SelectionValueListVisible && !DecimalFieldVisible &&
                               !(poEventType.Id == cManufacturerEventTypes.OtherMeasurementId);

            // Rebuilt from the selected type's ValueList on every call, even for types that show
            // no list.
            ValuesList = new cModelSorter<cStringListItemWrapperModel>(
                moSelectedEventType.Model.ValueList.ConvertAll(x => new cStringListItemWrapperModel(x)), new cNoSortingComparer());

            ValueLabelVisible = !(poEventType.Id == cManufacturerEventTypes.OtherMeasurementId);
            RaisePropertyChanged(nameof(ValuesList));
        }

        #endregion

        #region INotifyDataErrorInfo Members

        /// <summary>
        /// Returns null, not an empty sequence, for an empty name or for a property without errors.
        /// Otherwise it returns the one-message list stored for that property.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return string.IsNullOrEmpty(propertyName) || !mdicValidationErrors.ContainsKey(propertyName)
                ? null
                : mdicValidationErrors[propertyName];
        }


        public bool HasErrors
        {
            get { return mdicValidationErrors.Count > 0; }
        }


        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, the same pattern used for
            // the other events.
            var loHandler = ErrorsChanged;
            if (loHandler != null)
            {
                loHandler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
