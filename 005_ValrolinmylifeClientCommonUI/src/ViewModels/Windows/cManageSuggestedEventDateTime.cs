/*
 * Lets the user review and correct the date and time suggested for an event during device import.
 * The suggested instant is shown as a local date and time in two picker controls; picker events
 * write back into SuggestedDate and SuggestedTime, and each change re-evaluates whether Apply is
 * enabled. Apply converts the edited values back to an instant, writes them and the use-suggested
 * flag into the import entry object passed in, then calls ApplyChangesAction. Cancel only calls
 * WindowCloseAction and leaves the entry untouched.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using NodaTime;

using System;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;

using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.DeviceImport.Models;
using System.Linq;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cManageSuggestedEventDateTime : ViewModelBase
    {
    #region Private fields
        private readonly cDateTimeService moDateTimeService;
        private readonly cDatePickerControl2 moDatePicker;
        private readonly cTimePickerControl moTimePicker;

        private readonly cDeviceImportEntry moEventBeingImported;

        private bool mbUseSuggestedDateTimeValue;
        private LocalDate moSuggestedDate;
        private LocalTime moSuggestedTime;

        private string mtWindowTitle;
    #endregion
    #region Constructor
        public cManageSuggestedEventDateTime( 
            cDeviceImportEntry poEventBeingImported 
            ,cDateTimeService poDateTimeService 
            ,cManufacturerEventTypes poManufacturerEventTypes
            ,cDatePickerControl2 poDatePicker
            ,cTimePickerControl poTimePickerControl)
        {
            moEventBeingImported = poEventBeingImported;

            moDateTimeService = poDateTimeService;

            moDatePicker = poDatePicker;
            moTimePicker = poTimePickerControl;

            // Set commands
            CancelCommand = new RelayCommand(this.OnCancelAction, () => { return true; });

            // The commands must be created before the pickers are initialized, because the
            // SuggestedDate and SuggestedTime setters call
            // ApplyChangesCommand.RaiseCanExecuteChanged.
            ApplyChangesCommand = new RelayCommand(this.OnApplyChangesAction, GetApplyChangesEnabled);

            // Initialized the controls that will choose date and time values
            InitializedDateAndTimeControls();

            // This is used only to display the event type name.
            EventType = poManufacturerEventTypes.GetManufacturerEventTypes()
                .Where(loEventType => loEventType.Id == moEventBeingImported.EventTypeId)
                .First();

            WindowTitle = MylifeTranslationDesigner.GetString("CorrectEventDateAndTime");

            // The flag is copied from the entry last, so Apply starts disabled unless the date or
            // time already differ.
            UseSuggestedDateTimeValue = moEventBeingImported.UseSuggestedDateTimeValue;
        }
    #endregion
    #region Public Properties
        public Action ApplyChangesAction
        {
            set; get;
        }

        public RelayCommand ApplyChangesCommand
        {
            get;
            private set;
        }

        public RelayCommand CancelCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Only whole seconds are kept: a suggested time of 14:05:09.750 is rebuilt as 14:05:09, so
        /// later comparisons and the value saved by Apply work at one-second precision.
        /// </summary>
        private LocalDateTime CurrentSuggestedDateTime
        {
            get 
            { 
                return new LocalDateTime(SuggestedDate.Year, SuggestedDate.Month, SuggestedDate.Day, 
                    SuggestedTime.Hour, SuggestedTime.Minute, SuggestedTime.Second);
            }

        }

        public cDatePickerControl2 DatePicker
        {
            get
            {
                return moDatePicker;
            }
        }

        public cTimePickerControl TimePicker
        {
            get
            {
                return moTimePicker;
            }
        }

         public cEventCorrectionPresenter EventCorrection
         {
            get
            {
                return null;
            }
         }

        public cEventType EventType
        {
            get;
            private set;
        }

        private LocalDate SuggestedDate
        {
            set
            {
                Set(() => SuggestedDate, ref moSuggestedDate, value);
                // Any change to the date re-checks whether Apply should be enabled.
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
            get
            {
                return moSuggestedDate;
            }
        }

        private LocalTime SuggestedTime
        {
            get
            {
                return moSuggestedTime;
            }
            set
            {
                Set(() => SuggestedTime, ref moSuggestedTime, value);
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        public bool UseSuggestedDateTimeValue
        {
            get
            {
                return mbUseSuggestedDateTimeValue;
            }
            set
            {
                Set(() => UseSuggestedDateTimeValue, ref mbUseSuggestedDateTimeValue, value);
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        public Action WindowCloseAction
        {
            set; get;
        }

        public string WindowTitle
        {
            set
            {
                Set(() => WindowTitle, ref mtWindowTitle, value);
            }
            get
            {
                return mtWindowTitle;
            }
        }
    #endregion
    #region Private Methods
        /// <summary>
        /// Apply is enabled when the flag differs from the entry or the edited date and time,
        /// converted back to an instant, differ from the entry's stored instant. Changing the date
        /// and then changing it back disables it again.
        /// </summary>
        private bool GetApplyChangesEnabled()
        {
            // check to see whether the UseSuggestedDateTimeValue has been changed
            bool loUsageValueChanged = 
                UseSuggestedDateTimeValue != moEventBeingImported.UseSuggestedDateTimeValue;

            Instant loCurrentSuggestedInstant =  moDateTimeService.ConvertToInstant(CurrentSuggestedDateTime);
            bool loSuggestedDateTimeNotEqual 
                = loCurrentSuggestedInstant != moEventBeingImported.SuggestedDateTime;

            return (
                loUsageValueChanged || loSuggestedDateTimeNotEqual                
            );
        }

        private void InitializedDateAndTimeControls()
        {
            // We will display the suggested value in local time
            LocalDateTime lxLocalDateTime 
                = moDateTimeService.GetAsLocalDateTime(moEventBeingImported.SuggestedDateTime);

            // Set the suggested values
            SuggestedDate = lxLocalDateTime.Date;
            SuggestedTime = lxLocalDateTime.TimeOfDay;

            // The pickers are seeded before the handlers are attached, so any event they raise
            // while initializing does not reach this view model.
            moDatePicker.InitializePicker(SuggestedDate);
            moTimePicker.InitializePicker(SuggestedTime);

            // Each picker change flows through the properties above, which in turn refresh the
            // Apply command.
            moDatePicker.DateChangedEvent += (loSender, loEventArgs) =>
            {
                SuggestedDate = moDatePicker.SelectedDate;
            };

            moTimePicker.TimeChangedEvent += (loSender, loEventArgs) =>
            {
                SuggestedTime = moTimePicker.Time;
            };

        }

        private void OnApplyChangesAction()
        {
            // This changes the caller's entry object itself; the callback below is how the caller
            // learns that the entry was updated.
            moEventBeingImported.SuggestedDateTime 
                = moDateTimeService.ConvertToInstant(CurrentSuggestedDateTime);

            moEventBeingImported.UseSuggestedDateTimeValue = UseSuggestedDateTimeValue;

            ApplyChangesAction();
        }

        private void OnCancelAction()
        {
            // WindowCloseAction is called without a null check, so the view must set it before
            // Cancel is used.
            WindowCloseAction();
        }
    #endregion
    }
}
