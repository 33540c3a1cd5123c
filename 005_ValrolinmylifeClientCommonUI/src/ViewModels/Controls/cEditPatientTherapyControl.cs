/*
 * Backs the screen for editing a patient's diabetes therapy and device list, working on clones so
 * nothing is stored until save. The constructor snapshots the patient (full clone, therapy clone,
 * device backup list) and maps the stored diabetes and therapy types to positions in two display
 * lists. Property setters write user choices straight into the therapy clone, and removing a
 * device only changes the in-memory list. On save, the diagnosis date is validated, an audit entry
 * is written, and therapy and device differences against the backup are pushed to the patient and
 * device services before navigation is requested. Validation errors are kept per property and
 * surfaced through INotifyDataErrorInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Command;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Support;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.CommonUI.SortingComparer;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
  public class cEditPatientTherapyControl : cViewModelBase, INotifyDataErrorInfo
  {
    #region Member
    /// <summary>
    /// Every device the patient had at construction, including OmniPod devices hidden from the
    /// list; deletions on save are computed against this snapshot.
    /// </summary>
    private readonly List<cDevice> moDeviceBackupList;
    private readonly List<cDevicePresenter> moAddedDevices;
    private readonly List<cDevicePresenter> moUpdatedDevices;
    private readonly cGenericTypeCollection<cDeviceType> moDeviceTypes;
    private readonly Guid moPatientId;
    private ObservableCollection<cDevicePresenter> moPatientsDeviceList;
    private readonly cPatientTherapy moPatientTherapy;
    private bool mbDeviceListChanged;
    private bool mbOnlyOneInsulinEntryFieldVisible;
    private cDevice moDeviceBackupCopy;
    private cDevicePresenter moSelectedDevice;
    private cPositionModel<string> mtDiabetesTherapyType;
    private cPositionModel<string> mtSelectedDiabetesType;
    private IAuditLogService moAuditlogService;
    /// <summary>
    /// Maps a property name to its current error messages; a key exists only while that property is
    /// invalid.
    /// </summary>
    private readonly Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
    /// <summary>
    /// Full patient clone used on save as the base for the updated patient, so the incoming patient
    /// object is not modified.
    /// </summary>
    private cPatient moProfileBackup;
    private bool mbIsInDeviceEditMode;
    private iMessageService moMessageService;
    private Action moCancelAction;
    private Action<ePatientSettingsViews, cPatient> moRequestNavigaton;
    private iUIPatientService moUIPatientService;
    private iDeviceService moDeviceService;
    private iFormatting moFormatting;
    private iUIDeviceImportService moUIDeviceImportService;
    private DateTime? mdtDiagnosisDate;
    #endregion

    #region constructors
    public cEditPatientTherapyControl()
    {
    }

    public cEditPatientTherapyControl(
      cLanguageService poLanguageService,
      cPatient poPatient,
      cDateTimeService poDateTimeService,
      cGenericTypeCollection<cDeviceType> poDeviceTypes,
      IAuditLogService poAuditlogService,
      iMessageService poMessageService,
      iUIPatientService poUIPatientService,
      iDeviceService poDeviceService,
      iFormatting poFormatting,
      iUIDeviceImportService poUIDeviceImportService,
      Action poCancelAction,
      Action<ePatientSettingsViews, cPatient> poRequestNavigateAction)
      : base(poLanguageService)
    {
      this.moUIDeviceImportService = poUIDeviceImportService;
      this.moFormatting = poFormatting;
      this.moUIPatientService = poUIPatientService;
      this.moPatientId = poPatient.Id;
      this.moPatientTherapy = poPatient.PatientTherapy.Clone() as cPatientTherapy;
      this.moDeviceBackupList = new List<cDevice>(poPatient.Devices);
      this.moAddedDevices = new List<cDevicePresenter>();
      this.moUpdatedDevices = new List<cDevicePresenter>();
      this.moAuditlogService = poAuditlogService;
      this.moProfileBackup = poPatient.Clone() as cPatient;
      this.mbIsInDeviceEditMode = false;
      // When the therapy clone is null, construction stops here and commands, device list and
      // selector lists stay unset.
      if (this.moPatientTherapy == null)
        return;
      this.moCancelAction = poCancelAction;
      this.moRequestNavigaton = poRequestNavigateAction;
      if (!this.moPatientTherapy.DiagnosisDate.HasValue)
        this.DiagnosisDate = new DateTime?();
      else
        this.DiagnosisDate = new DateTime?(poDateTimeService.LocalDateToDateTime(this.moPatientTherapy.DiagnosisDate.Value));

      this.moMessageService = poMessageService;
      this.moCancelAction = poCancelAction;
      this.moDeviceService = poDeviceService;
      this.SaveCommand = new RelayCommand(new Action(this.SaveChangesAction), () => true);
      this.CancelCommand = new RelayCommand(new Action(this.CancelChangesAction), () => true);
      this.AddDeviceCommand = new RelayCommand(new Action(this.AddDeviceAction), () => true);
      this.DeleteDeviceCommand = new RelayCommand<cDevicePresenter>(new Action<cDevicePresenter>(this.RemoveDeviceAction));
      this.moDeviceTypes = poDeviceTypes;
      // Only non-OmniPod devices are shown and can be removed; OmniPod devices stay in the backup
      // but are excluded from the deletion check too.
      this.moPatientsDeviceList = new ObservableCollection<cDevicePresenter>(Array.ConvertAll<cDevice, cDevicePresenter>(poPatient.Devices.Where<cDevice>(loDevice => loDevice.DeviceTypeId != (int)eDeviceType.OmniPod).ToArray<cDevice>(), item => new cDevicePresenter(item, this.moDeviceTypes)));
      this.TypesOfDiabetesValues = new cModelSorter<string>(new List<string>()
      {
        MylifeTranslationDesigner.GetString("Choose"),
        eDiabetesType.Type2Diabetes.GetTranslation(),
        eDiabetesType.Diabetes1.GetTranslation(),
        eDiabetesType.GestationalDiabetes.GetTranslation(),
        eDiabetesType.Other.GetTranslation()
      }, new cNoSortingComparer());
      // Indexes follow the order of the list built above: NoInput maps to "Choose" at 0, and any
      // type not named here falls to position 4 ("Other"); these indexes assume the sorter keeps
      // insertion order.
      if (this.moPatientTherapy.DiabetesType == eDiabetesType.NoInput)
        this.mtSelectedDiabetesType = this.TypesOfDiabetesValues.ElementAt<cPositionModel<string>>(0);
      else if (this.moPatientTherapy.DiabetesType == eDiabetesType.Type2Diabetes)
        this.mtSelectedDiabetesType = this.TypesOfDiabetesValues.ElementAt<cPositionModel<string>>(1);
      else if (this.moPatientTherapy.DiabetesType == eDiabetesType.Diabetes1)
        this.mtSelectedDiabetesType = this.TypesOfDiabetesValues.ElementAt<cPositionModel<string>>(2);
      else if (this.moPatientTherapy.DiabetesType == eDiabetesType.GestationalDiabetes)
        this.mtSelectedDiabetesType = this.TypesOfDiabetesValues.ElementAt<cPositionModel<string>>(3);
      else
        this.mtSelectedDiabetesType = this.TypesOfDiabetesValues.ElementAt<cPositionModel<string>>(4);
      this.TypesOfTherapyValues = new cModelSorter<string>(new List<string>()
      {
        MylifeTranslationDesigner.GetString("Choose"),
        eDiabetesTherapyType.CSII.GetTranslation(),
        eDiabetesTherapyType.MDI.GetTranslation(),
        eDiabetesTherapyType.Other.GetTranslation()
      }, new cNoSortingComparer());
      // Same position mapping for the therapy type list, whose entries run "Choose", CSII, MDI,
      // Other.
      if (this.moPatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.NoInput)
        this.mtDiabetesTherapyType = this.TypesOfTherapyValues.ElementAt<cPositionModel<string>>(0);
      else if (this.moPatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.CSII)
        this.mtDiabetesTherapyType = this.TypesOfTherapyValues.ElementAt<cPositionModel<string>>(1);
      else if (this.moPatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.MDI)
        this.mtDiabetesTherapyType = this.TypesOfTherapyValues.ElementAt<cPositionModel<string>>(2);
      else if (this.moPatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.Other)
        this.mtDiabetesTherapyType = this.TypesOfTherapyValues.ElementAt<cPositionModel<string>>(3);
      else
        this.mtDiabetesTherapyType = this.TypesOfTherapyValues.ElementAt<cPositionModel<string>>(4);
      this.mbOnlyOneInsulinEntryFieldVisible = this.moPatientTherapy.TherapyNeedsOneInsulinType;
      // Runs last, after the DiagnosisDate setter has already written into the therapy clone; the
      // save path later checks IsDirty on this same object before sending the therapy.
      this.moPatientTherapy.CleanAll();
    }

    #endregion
    #region properties

    public iFormatting FormattingProperty
    {
      get
      {
        return this.moFormatting;
      }
    }
    
    #endregion
    #region public methods

    /// <summary>
    /// Replaces the collection instance rather than editing it, so DeviceList change notification
    /// is needed for bound views; the backup list is not refreshed, so deletions still compare
    /// against the constructor snapshot.
    /// </summary>
    public void UpdatePatientData(cPatientPresenter poPatientPresenter)
    {
      this.moPatientsDeviceList = new ObservableCollection<cDevicePresenter>(Array.ConvertAll<cDevice, cDevicePresenter>(poPatientPresenter.Patient.Devices.Where<cDevice>(loDevice => loDevice.DeviceTypeId != (int)eDeviceType.OmniPod).ToArray<cDevice>(), item => new cDevicePresenter(item, this.moDeviceTypes)));
      this.RaisePropertyChanged("DeviceList");
    }

    public RelayCommand AddDeviceCommand { get; set; }

    public RelayCommand CancelCommand { get; set; }

    public RelayCommand SaveCommand { get; set; }

    public RelayCommand<cDevicePresenter> DeleteDeviceCommand { get; set; }

    public DateTime? DiagnosisDate
    {
      get
      {
        return this.mdtDiagnosisDate;
      }
      set
      {
        // Only year, month and day are copied into the therapy as a LocalDate; any time of day is
        // dropped, and null clears the therapy date.
        this.mdtDiagnosisDate = value;
        if (!value.HasValue)
          this.moPatientTherapy.DiagnosisDate = new LocalDate?();
        else
          this.moPatientTherapy.DiagnosisDate = new LocalDate?(new LocalDate(value.Value.Year, value.Value.Month, value.Value.Day));

        this.RaisePropertyChanged("DiagnosisDate");
      }
    }

    public ObservableCollection<cDevicePresenter> DeviceList
    {
      get
      {
        return this.moPatientsDeviceList;
      }
    }

    public bool OnlyOneInsulinEntryFieldVisible
    {
      get
      {
        return this.mbOnlyOneInsulinEntryFieldVisible;
      }
      set
      {
        // Computed before Set so the insulin fields are cleared only on a real change; setting
        // true when already true leaves them as they are.
        bool flag = this.mbOnlyOneInsulinEntryFieldVisible != value;
        this.Set<bool>(() => this.OnlyOneInsulinEntryFieldVisible, ref this.mbOnlyOneInsulinEntryFieldVisible, value);
        if (!flag)
          return;
        this.moPatientTherapy.Insulin = string.Empty;
        this.moPatientTherapy.LongActingInsulin = string.Empty;
        this.moPatientTherapy.ShortActingInsulin = string.Empty;
      }
    }

    public cPatientTherapy PatientTherapy
    {
      get
      {
        return this.moPatientTherapy;
      }
    }

    public cPositionModel<string> SelectedDiabetesTherapyType
    {
      get
      {
        return this.mtDiabetesTherapyType;
      }
      set
      {
        this.Set<cPositionModel<string>>(() => this.SelectedDiabetesTherapyType, ref this.mtDiabetesTherapyType, value);
        eDiabetesTherapyType diabetesTherapyType = eDiabetesTherapyType.NoInput;
        string str = value.Model;
        // The selected display string is matched by ordinal comparison against translated keys;
        // "Choose" or any unmatched text leaves the type as NoInput.
        if (string.CompareOrdinal(str, MylifeTranslationDesigner.GetString("CSII")) == 0)
          diabetesTherapyType = eDiabetesTherapyType.CSII;
        else if (string.CompareOrdinal(str, MylifeTranslationDesigner.GetString("MDI")) == 0)
          diabetesTherapyType = eDiabetesTherapyType.MDI;
        else if (string.CompareOrdinal(str, MylifeTranslationDesigner.GetString("Other")) == 0)
          diabetesTherapyType = eDiabetesTherapyType.Other;
        this.moPatientTherapy.DiabetesTherapyType = diabetesTherapyType;
        // Recomputed from the new therapy type; if visibility flips, the setter clears all three
        // insulin fields.
        this.OnlyOneInsulinEntryFieldVisible = this.moPatientTherapy.TherapyNeedsOneInsulinType;
      }
    }

    public cPositionModel<string> SelectedDiabetesType
    {
      get
      {
        return this.mtSelectedDiabetesType;
      }
      set
      {
        this.Set<cPositionModel<string>>(() => this.SelectedDiabetesType, ref this.mtSelectedDiabetesType, value);
        // The display string is converted back to an enum value, so it must match the text
        // ConvertBack expects.
        this.moPatientTherapy.DiabetesType = cDiabetesTypeExtensions.ConvertBack(this.mtSelectedDiabetesType.Model);
      }
    }

    public cModelSorter<string> TypesOfDiabetesValues { get; private set; }

    public cModelSorter<string> TypesOfTherapyValues { get; private set; }
    #endregion

    #region private Methods

    private async void AddDeviceAction()
    {
     // Opens the import dialog and awaits it; the result is not added to DeviceList here.
     await this.moMessageService.DeviceImportDialog(this.moUIDeviceImportService);
    }

    private void CancelChangesAction()
    {
      Action moCancelAction = this.moCancelAction;
      if (moCancelAction == null)
        return;
      moCancelAction();
    }

    /// <summary>
    /// Removal is local to DeviceList and happens only after the user confirms; the stored device
    /// is removed on save via GetDeviceListChanges.
    /// </summary>
    private void RemoveDeviceAction(cDevicePresenter poDevice)
    {
      if (!this.moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("ConfirmDelete"), MylifeTranslationDesigner.GetString("DeleteDevice"), TypeOfMessage.Question, true))
        return;
      this.DeviceList.Remove(poDevice);
    }

    private cPatientDeviceListChanges GetDeviceListChanges()
    {
      List<cDevice> loCurrentDeviceList = this.DeviceList.Select<cDevicePresenter, cDevice>(item => item.Device).ToList<cDevice>();
      // Deleted devices are the listable backup devices (DeviceTypeId not 2) whose DeviceId appears
      // in no current entry.
      // Example: backup ids {A, B, C} and current {A, C} gives {B}.
      List<cDevice> loDeletedDevices = this.moDeviceBackupList.Where<cDevice>(device => device.DeviceTypeId != (int)eDeviceType.OmniPod && loCurrentDeviceList.All<cDevice>(device2 => device.DeviceId != device2.DeviceId)).ToList<cDevice>();
      List<cDevice> updatedDevices = this.moUpdatedDevices.Select<cDevicePresenter, cDevice>(item => item.Device).ToList<cDevice>();
      // The added-devices list is always passed empty, so AddDevice is not reached through this
      // path.
      return new cPatientDeviceListChanges(this.moPatientId, new List<cDevice>(), updatedDevices, loDeletedDevices);
    }

    private void SaveChangesAction()
    {
      // Audit text names only the first two listed devices as name plus serial number; example:
      // devices "X" serial "1" and "Y" serial "2" give "X1 // Y2", and a third device is ignored.
      string lsValues = "";
      if (this.DeviceList != null && this.DeviceList.Count > 0)
      {
        lsValues = this.DeviceList.ElementAt<cDevicePresenter>(0).DeviceName + this.DeviceList.ElementAt<cDevicePresenter>(0).Device.SerialNumber;
        if (this.DeviceList.Count >= 2)
        {
          lsValues += " // ";
          lsValues = lsValues + this.DeviceList.ElementAt<cDevicePresenter>(1).DeviceName + this.DeviceList.ElementAt<cDevicePresenter>(1).Device.SerialNumber;
        }
      }
      // Any earlier diagnosis-date error is cleared first so a corrected date removes the message.
      this.UpdateValidationErrors("DiagnosisDate", true, "");
      // A diagnosis date later than today's local date blocks the whole save, including devices
      // and audit.
      if (this.DiagnosisDate.HasValue && this.DiagnosisDate.Value.Date > DateTime.Now.Date)
        this.UpdateValidationErrors("DiagnosisDate", false, MylifeTranslationDesigner.GetString("DateTimeValidationFailed"));
      else
      {
        cPatient clone = this.moProfileBackup.Clone() as cPatient;
        clone.PatientTherapy = this.moPatientTherapy;
        // Identity is copied from the backup so the clone written back refers to the same patient
        // records.
        clone.Id = this.moProfileBackup.Id;
        clone.PatientProfile.PatientId = this.moProfileBackup.PatientProfile.PatientId;
        // The audit entry is written before therapy and devices are persisted.
        this.moAuditlogService.AddActivity(cActivity.GetActivityFromPatient(clone, eActivities.Device, lsValues));
        this.PatientTherapyAndDevices(clone, new cPatientTherapyAndDeviceEditEventArgs(this.PatientTherapy, this.GetDeviceListChanges()));
        Action<ePatientSettingsViews, cPatient> requestNavigaton = this.moRequestNavigaton;
        if (requestNavigaton == null)
          return;
        // Navigates back to the overall view with the clone, whose Devices may have been reloaded
        // by the call above.
        requestNavigaton(ePatientSettingsViews.Overall, clone);
      }
    }

    private void PatientTherapyAndDevices(cPatient poUpdatedPatient, cPatientTherapyAndDeviceEditEventArgs poDeviceUpdates)
    {
      // The therapy is sent only if its IsDirty flag reports changes since construction.
      if (poDeviceUpdates.PatientTherapy.IsDirty)
        this.moUIPatientService.UpdatePatientTherapy(poDeviceUpdates.PatientTherapy);
      if (poDeviceUpdates.DeviceListChanges.IsAnythingChanged)
      {
        // Order is deletions, then updates, then additions, all under the patient id carried in
        // the change set.
        foreach (cDevice device in poDeviceUpdates.DeviceListChanges.DeletedDevices)
          this.moDeviceService.RemoveDevice(poDeviceUpdates.DeviceListChanges.PatientId, device.DeviceId);
        foreach (cDevice updatedDevice in poDeviceUpdates.DeviceListChanges.UpdatedDevices)
          this.moDeviceService.UpdateDevice(updatedDevice);
        foreach (cDevice addedDevice in poDeviceUpdates.DeviceListChanges.AddedDevices)
          this.moDeviceService.AddDevice(addedDevice, poDeviceUpdates.DeviceListChanges.PatientId);
        // The device list is reloaded from the service so the patient passed on matches what was
        // stored.
        poUpdatedPatient.Devices = new List<cDevice>(this.moDeviceService.GetPatientDevices(poDeviceUpdates.DeviceListChanges.PatientId));
      }
      if (poUpdatedPatient == null)
        return;
      this.moUIPatientService.UpdatePatient(poUpdatedPatient);
    }
    #endregion

    #region INotifyDataErrorInfo

    public bool HasErrors
    {
      get
      {
        // True while any property has at least one error entry; only DiagnosisDate is validated in
        // this class.
        return this.mdicValidationErrors.Count > 0;
      }
    }

    public IEnumerable GetErrors(string ptProperty)
    {
      // Returns null, not an empty sequence, for an empty name or a property without errors.
      return string.IsNullOrEmpty(ptProperty) || !this.mdicValidationErrors.ContainsKey(ptProperty) ? null : this.mdicValidationErrors[ptProperty];
    }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    private void RaiseErrorsChanged(string ptPropertyName)
    {
      EventHandler<DataErrorsChangedEventArgs> errorsChanged = this.ErrorsChanged;
      if (errorsChanged == null)
        return;
      errorsChanged(this, new DataErrorsChangedEventArgs(ptPropertyName));
    }

    /// <summary>
    /// An invalid result replaces all messages for the property with the single given one; a valid
    /// result removes the entry and raises ErrorsChanged only if an entry existed.
    /// </summary>
    private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
    {
      ICollection<string> strings = null;
      if (!pbValid)
      {
        strings = new List<string>();
        strings.Add(ptErrorMessage);
        this.mdicValidationErrors[ptPropertyName] = strings;
        this.RaiseErrorsChanged(ptPropertyName);
      }
      else
      {
        if (!this.mdicValidationErrors.ContainsKey(ptPropertyName))
          return;
        this.mdicValidationErrors.Remove(ptPropertyName);
        this.RaiseErrorsChanged(ptPropertyName);
      }
    }
    #endregion
  }
}
