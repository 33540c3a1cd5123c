using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{

    /// <seealso cref="GalaSoft.MvvmLight.ViewModelBase" />
    public class cManagePatientEventType : ViewModelBase, INotifyDataErrorInfo
    {

        #region public event handling

        /// <summary>
        /// Closings the event of the request.
        /// </summary>
        public event EventHandler CloseRequestEvent;
        /// <summary>
        /// Occurs when [add image request event].
        /// </summary>
        public event EventHandler AddImageRequestEvent;

        /// <summary>
        /// Raised only by OnSaveAction when all checks pass; the owner then stores the event type.
        /// </summary>
        public event EventHandler PatientEventTypeModifiedEvent;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion public event handling

        #region private attribute

        private readonly iApplicationService moApplicationService;
        private cPositionModel<cEventValueTypeWrapper> moSelectedType;
        private bool mbValueTypeIsSelection;
        private bool mbEvenTypeHasAssignedIcon;
        private bool mbRangeFieldsVisible;
        private string mtTextToBeIcon;
        private string mtWindowTitle;
        private List<cEventValueTypeWrapper> mcolEvenTypesAsEnums;
        private cModelSorter<cEventValueTypeWrapper> moValueTypeList;
        /// <summary>
        /// Maps a property name to its error messages; an entry exists only while that property is
        /// invalid.
        /// </summary>
        private Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
        private readonly cEventType moEventToManage;
        #endregion

        #region constructor

        public cManagePatientEventType(iApplicationService poApplicationService, string ptWindowTitle, cEventType poEventToManage)
        {
            moApplicationService = poApplicationService;
            mtWindowTitle = ptWindowTitle;

            // These four are the only value types offered. A type whose ValueType is not in this
            // list gets index -1, and ElementAt then throws.
            mcolEvenTypesAsEnums = new List<cEventValueTypeWrapper>()
            {
                new cEventValueTypeWrapper(eEventValueType.Boolean),
                new cEventValueTypeWrapper(eEventValueType.Double),
                new cEventValueTypeWrapper(eEventValueType.SelectionList),
                new cEventValueTypeWrapper(eEventValueType.Integer),
            };
            // A comparer that does not sort, so the types stay in the order listed above.
            moValueTypeList = new cModelSorter<cEventValueTypeWrapper>(mcolEvenTypesAsEnums, new cNoSortingComparer());

            int lcSelectedValueTypeIndex = mcolEvenTypesAsEnums.FindIndex(i => i.EventValueType == poEventToManage.ValueType);
            moEventToManage = poEventToManage;
            // Any change on the event type updates which fields are visible, for example after
            // SelectedType changes the ValueType.
            moEventToManage.PropertyChanged += OnEventTypeChangedEvent;
            moSelectedType = moValueTypeList.ElementAt(lcSelectedValueTypeIndex);

            SaveCommand = new RelayCommand(OnSaveAction);
            CancelCommand = new RelayCommand(OnCancelAction);
            AddImageCommand = new RelayCommand(OnAddImageAction);
            RemoveImageCommand = new RelayCommand(OnRemoveImageAction);

            // The icon flag is taken from the type's existing temp path, so a cloned type that
            // already has an icon shows it.
            mbEvenTypeHasAssignedIcon = !string.IsNullOrEmpty(moEventToManage.IconTempFilePath);
            RefreshControlVisibilityStatus();
        }
        #endregion constructor

        #region public Attribute

        /// <summary>
        /// Gets a value indicating whether [value type is selection].
        /// </summary>
        /// <value>
        /// <c>true</c> if [value type is selection]; otherwise, <c>false</c>.
        /// </value>
        public bool ValueTypeIsSelection
        {
            get { return mbValueTypeIsSelection; }
            set { Set(() => ValueTypeIsSelection, ref mbValueTypeIsSelection, value); }
        }

        /// <summary>
        /// Gets the add image command.
        /// </summary>
        /// <value>
        /// The add image command.
        /// </value>
        public RelayCommand AddImageCommand { get; private set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the text of the event type.
        /// </summary>
        /// <value>
        /// The text of the event type.
        /// </value>
        public string EventTypeLabel
        {
            get { return moEventToManage.DescriptionLabel; }
            set
            {
                moEventToManage.DescriptionLabel = value;
                // The error state is raised again under this name; no property change is raised
                // for the label.
                RaiseErrorsChanged("EventTypeLabel");
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum value.
        /// </value>
        public string MinValue
        {
            get { return moEventToManage.MinValue; }
            set
            {
                moEventToManage.MinValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }
        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum value.
        /// </value>
        public string MaxValue
        {
            get { return moEventToManage.MaxValue; }
            set
            {
                moEventToManage.MaxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        /// <summary>
        /// Gets the remove image command.
        /// </summary>
        public RelayCommand RemoveImageCommand { get; private set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// Gets or sets the selected type.
        /// </summary>
        /// <value>
        /// The selected type.
        /// </value>
        public cPositionModel<cEventValueTypeWrapper> SelectedType
        {
            get { return moSelectedType; }
            set
            {
                // value is used without a null check; writing ValueType raises the event type's
                // PropertyChanged, which updates which fields are visible.
                moEventToManage.ValueType = value.Model.EventValueType;
                moSelectedType = value;
                RaisePropertyChanged(() => SelectedType);
            }
        }

        /// <summary>
        /// Gets the value types.
        /// </summary>
        /// <value>
        /// The value types.
        /// </value>
        public cModelSorter<cEventValueTypeWrapper> ValueTypes
        {
            get { return moValueTypeList; }
        }

        /// <summary>
        /// Eventtype to be managed in Edit-Dialog
        /// </summary>
        public cEventType EventType
        {
            get { return moEventToManage; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [even type has assigned icon].
        /// </summary>
        /// <value>
        /// <c>true</c> if [even type has assigned icon]; otherwise, <c>false</c>.
        /// </value>
        public bool EvenTypeHasAssignedIcon
        {
            get { return mbEvenTypeHasAssignedIcon; }
            set { Set(() => EvenTypeHasAssignedIcon, ref mbEvenTypeHasAssignedIcon, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [range fields visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [range fields visible]; otherwise, <c>false</c>.
        /// </value>
        public bool RangeFieldsVisible
        {
            get { return mbRangeFieldsVisible; }
            set { Set(() => RangeFieldsVisible, ref mbRangeFieldsVisible, value); }
        }

        /// <summary>
        /// Gets or sets the text to be icon.
        /// </summary>
        /// <value>
        /// The text to be icon.
        /// </value>
        public string TextToBeIcon
        {
            get { return mtTextToBeIcon; }
            set
            {
                // A new image is written only when the text actually changed and is not blank, so
                // clearing the text keeps the icon that was there before.
                if (Set(() => TextToBeIcon, ref mtTextToBeIcon, value) &&
                    !string.IsNullOrWhiteSpace(TextToBeIcon))
                {
                    // This temp file is deleted automatically, unlike the one in
                    // AssignIconToEventType.
                    var ltIconTempFilePath = moApplicationService.GetTempFileNameWithAutoDeletion(true);
                    // I have to be able to control this temp-file in order to avoid potential memory issues
                    cImageProcessor.SaveTextAsImage(TextToBeIcon, ltIconTempFilePath);
                    moEventToManage.IconTempFilePath = ltIconTempFilePath;
                }
            }
        }

        /// <summary>
        /// Gets or sets the title of the window.
        /// </summary>
        /// <value>
        /// The title of the window.
        /// </value>
        public string WindowTitle
        {
            get { return mtWindowTitle; }
            set { Set(() => WindowTitle, ref mtWindowTitle, value); }
        }

        #endregion

        #region public methods

        public void AssignIconToEventType(string ptIconFilePath)
        {
            var ltIconTempFilePath = moApplicationService.GetTempFileName(true);
            // The chosen picture is processed into a temp file first, so the user's own file is
            // never referenced or changed.
            cImageProcessor.ProcessImageFile(ptIconFilePath, ltIconTempFilePath, 24);
            moEventToManage.IconTempFilePath = ltIconTempFilePath;
            EvenTypeHasAssignedIcon = true;
        }

        #endregion public methods

        #region EventHandlers

        private void OnAddImageAction()
        {
            // The text is cleared so a text icon does not override the picture about to be chosen;
            // because the text is blank, no image is written.
            TextToBeIcon = string.Empty;
            // There is no null check here, so the view has to subscribe before the add-image
            // command can be used.
            this.AddImageRequestEvent(this, EventArgs.Empty);
        }

        private void OnCancelAction()
        {
            CloseRequestEvent?.Invoke(this, EventArgs.Empty);
        }

        private void OnEventTypeChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            RefreshControlVisibilityStatus();
        }

        private void OnRemoveImageAction()
        {
            // Setting an empty path removes the icon; temp files made earlier are not deleted
            // here.
            moEventToManage.IconTempFilePath = string.Empty;
            EvenTypeHasAssignedIcon = false;
        }

        /// <summary>
        /// Called when [save action].
        /// </summary>
        private void OnSaveAction()
        {

           decimal lcDummy;
            var lbValidationStatesAddOns = false;


            // All four error entries are cleared first, so errors fixed since the last save
            // disappear before the checks run again.
            UpdateValidationErrors("EventTypeLabel", true);
            UpdateValidationErrors("MinValue", true);
            UpdateValidationErrors("MaxValue", true);
            UpdateValidationErrors("ValueTypes", true);


            if (string.IsNullOrWhiteSpace(moEventToManage.DescriptionLabel))
            {
                UpdateValidationErrors("EventTypeLabel", false, MylifeTranslationDesigner.GetString("NameMustNotBeEmpty"));
                lbValidationStatesAddOns = true;
            }

            // Empty Min or Max is allowed. Only text that is not blank has to parse as a decimal,
            // which uses the current culture. Min is not checked to be below Max.
            if (!string.IsNullOrWhiteSpace(moEventToManage.MinValue) &&
                !decimal.TryParse(moEventToManage.MinValue, out lcDummy))
            {
                UpdateValidationErrors("MinValue", false, MylifeTranslationDesigner.GetString("MinValueNotValidNumber"));
                lbValidationStatesAddOns = true;
            }
            if (!string.IsNullOrWhiteSpace(moEventToManage.MaxValue) &&
                !decimal.TryParse(moEventToManage.MaxValue, out lcDummy))
            {
                UpdateValidationErrors("MaxValue", false, MylifeTranslationDesigner.GetString("MaxValueNotValidNumber"));
                lbValidationStatesAddOns = true;
            }

            // A Selection type needs at least one list entry; a null list counts as empty.
            if (moEventToManage.ValueType == eEventValueType.SelectionList)
            {
                if (moEventToManage.ValueList == null || moEventToManage.ValueList.Count == 0)
                {
                    UpdateValidationErrors("ValueTypes", false, MylifeTranslationDesigner.GetString("ListMustContainEntries"));
                    lbValidationStatesAddOns = true;
                }
            }

            // Every check runs before returning, so all errors are shown together rather than only
            // the first one.
            if (lbValidationStatesAddOns)
            {
                return;
            }

            PatientEventTypeModifiedEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion EventHandlers

        #region private methods

        private void RefreshControlVisibilityStatus()
        {
            // Also runs in the constructor after SaveCommand is assigned, so moving it earlier
            // would dereference null.
            SaveCommand.RaiseCanExecuteChanged();
            ValueTypeIsSelection = moEventToManage.ValueType == eEventValueType.SelectionList;
            // The range fields are shown only for the numeric types, Integer and Double.
            RangeFieldsVisible = moEventToManage.ValueType == eEventValueType.Integer ||
                                 moEventToManage.ValueType == eEventValueType.Double;
        }

        #endregion private methods

        #region NotifyDataError Behaviour

        /// <summary>
        /// Updates the validation errors.
        /// </summary>
        /// <param name="ptPropertyName">Name of the t property.</param>
        /// <param name="pbValid">if set to <c>true</c> [pb valid].</param>
        /// <param name="ptErrorMessage">The pt error message.</param>
        private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
        {
            // Each property holds at most one message; a new failure replaces the list that was
            // there before.
            ICollection<string> lcolValidationResults = null;

            if (!pbValid)
            {
                lcolValidationResults = new List<string> { ptErrorMessage };
            }

            if (!pbValid)
            {
                mdicValidationErrors[ptPropertyName] = lcolValidationResults;
                RaiseErrorsChanged(ptPropertyName);
            }
            else
            {
                // ErrorsChanged is raised only when an error was actually removed, so clearing a
                // valid property stays silent.
                if (mdicValidationErrors.ContainsKey(ptPropertyName))
                {
                    mdicValidationErrors.Remove(ptPropertyName);
                    RaiseErrorsChanged(ptPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <param name="ptProperty">The pt property.</param>
        /// <returns></returns>
        public IEnumerable GetErrors(string ptProperty)
        {
            // Returns null for an empty name and for a valid property; entity-level errors are
            // never reported.
            if (string.IsNullOrEmpty(ptProperty) || !mdicValidationErrors.ContainsKey(ptProperty))
            {
                return null;
            }

            return mdicValidationErrors[ptProperty];
        }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public bool HasErrors
        {
            get { return mdicValidationErrors.Count > 0; }
        }


        /// <summary>
        /// Raises the errors changed.
        /// </summary>
        /// <param name="ptPropertyName">Name of the t property.</param>
        private void RaiseErrorsChanged(string ptPropertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(ptPropertyName));
        }
        #endregion
    }
}
