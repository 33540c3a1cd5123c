/*
 * Presents one patient record as display text: names, birth date, therapy, body measurements and
 * up to five devices. Device manufacturers and type names are looked up in the device type
 * collection by DeviceTypeId, and a failed lookup becomes a placeholder or an empty string instead
 * of an exception. The two device list strings are built once by FillDeviceList in the constructor
 * and then only read; every other property is computed again on each get. An optional name
 * override replaces both name-with-birth-date texts, and equality and hashing go by patient Id.
 */
using System;
using System.Text;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Report.Calculator;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
  public class cPatientPresenter : System.ComponentModel.INotifyPropertyChanged
  {
    private readonly iFormatting moFormatting;
    private readonly cGenericTypeCollection<cDeviceType> moDeviceTypeDefinitions;
    private readonly cPatient moPatient;
    /// <summary>
    /// Set by OverridePatientNameWithBirthdate; while it is non-empty it replaces both combined
    /// name properties.
    /// </summary>
    private string mtNameOverride;
    /// <summary>
    /// Built once in the constructor, so a device added to the patient later appears only in a new
    /// presenter.
    /// </summary>
    private string mtPatientDeviceList;
    private string mtDeviceListLimitedToThree;
    private ePatientInvitationState meInvitationState;

    public cPatientPresenter(cPatient poPatient, iFormatting poFormatting, cGenericTypeCollection<cDeviceType> poDeviceTypeDefinitions)
    {
      moPatient = poPatient;
      moFormatting = poFormatting;
      moDeviceTypeDefinitions = poDeviceTypeDefinitions;
      FillDeviceList();
    }

    private string GetManufacturer(cDevice poDevice)
    {
      try
      {
        // The indexer throws for an unknown id; the exception becomes a readable placeholder that
        // includes the id.
        string oResult = moDeviceTypeDefinitions[poDevice.DeviceTypeId].Manufacturer;
        return oResult;
      }
      catch (Exception)
      {
        return "no manufacturer for id " + poDevice.DeviceTypeId.ToString();
      }
    }

    public string Address
    {
      get
      {
        // Concatenating with "" turns a null street into an empty string.
        return moPatient.Street + "";
      }
    }

    public string DateOfBirth
    {
      get { return moFormatting.GetShortDate(Patient?.DateOfBirth); }
    }

    public string Device1
    {
      get
      {
        // Device1 to Device5 read the patient's raw device list by position, generic devices
        // included. FillDeviceList leaves generic devices out, so this numbering can differ from
        // the lines of PatientDeviceList.
        if (Patient.Devices.Count > 0)
        {
          return GetManufacturer(Patient.Devices[0]) + " " + GetDeviceTypeWithSerialNo(Patient.Devices[0]);
        }

        return string.Empty;
      }
    }

    public string Device2
    {
      get
      {
        if (Patient.Devices.Count > 1)
        {
          return GetManufacturer(Patient.Devices[1]) + " " + GetDeviceTypeWithSerialNo(Patient.Devices[1]);
        }

        return string.Empty;
      }
    }

    public string Device3
    {
      get
      {
        if (Patient.Devices.Count > 2)
        {
          return GetManufacturer(Patient.Devices[2]) + " " + GetDeviceTypeWithSerialNo(Patient.Devices[2]);
        }

        return string.Empty;
      }
    }

    public string Device4
    {
      get
      {
        if (Patient.Devices.Count > 3)
        {
          return GetManufacturer(Patient.Devices[3]) + " " + GetDeviceTypeWithSerialNo(Patient.Devices[3]);
        }

        return string.Empty;
      }
    }

    public string Device5
    {
      get
      {
        if (Patient.Devices.Count > 4)
        {
          return GetManufacturer(Patient.Devices[4]) + " " + GetDeviceTypeWithSerialNo(Patient.Devices[4]);
        }

        return string.Empty;
      }
    }

    public string DiabetesTherapyType
    {
      get
      {
        return Patient.PatientTherapy.DiabetesTherapyType.GetTranslation();
      }
    }

    public string DiabetesType
    {
      get
      {
        return Patient.PatientTherapy.DiabetesType.GetTranslation();
      }
    }

    public string Gender
    {
      get
      {
        return Patient.Gender.GetTranslation();
      }
    }

    public string Height { get { return moFormatting.GetPatientHeightWithUnitAbbrev(moPatient.Height); } }

    public cPatient Patient
    {
      get { return moPatient; }
    }

    public Guid PatientId
    {
      get
      {
        return Patient.Id;
      }
    }

    public string BMI
    {
      get
      {
        decimal dBodyMassIndex = cBodyMassIndexCalculator.GetBodyMassIndex(moPatient.Weight, moPatient.Height);
        // A result of 0 is shown as an empty string rather than as a number.
        if (dBodyMassIndex == 0)
        {
          return "";
        }

        return moFormatting.GetFormattedDecimal(dBodyMassIndex);
      }
    }

    public string PatientBodyParameters
    {
      get
      {
        String tBodyParameters = String.Empty;
        // Builds "weight // height // BMI" from the parts that are non-zero. Weight alone or
        // height alone appears without a separator, and the BMI part is added only when both are
        // set.
        if (moPatient.Weight.AsKilograms != 0)
        {
          tBodyParameters = moFormatting.GetPatientWeightWithUnitAbbrev(moPatient.Weight);
        }

        if (moPatient.Height.AsCentimeters != 0)
        {
          tBodyParameters = tBodyParameters +
                            ((tBodyParameters == String.Empty) ? "" : " // ") +
                            moFormatting.GetPatientHeightWithUnitAbbrev(moPatient.Height);
        }

        if (moPatient.Weight.AsKilograms != 0)
        {
          if (moPatient.Height.AsCentimeters != 0)
          {
            decimal dBodyMassIndex = cBodyMassIndexCalculator.GetBodyMassIndex(moPatient.Weight, moPatient.Height);
            tBodyParameters += " // " + moFormatting.GetBodyMassIndexWithAbbrev(dBodyMassIndex);
          }
        }

        return tBodyParameters;
      }
    }

    public string PatientDeviceList
    {
      get
      {
        return mtPatientDeviceList;
      }
    }

    public string PatientFullName { get { return moFormatting.GetPatientFullName(moPatient?.FirstName, moPatient?.MiddleName, moPatient?.LastName); } }

    public string DeviceListLimitedToThree
    {
      get
      {
        return mtDeviceListLimitedToThree;
      }
    }

    public string PatientIdIs
    {
      get
      {
        // The patient Id fills the {0} placeholder of the translated pattern.
        return string.Format(MylifeTranslationDesigner.GetString("PatientIdIs"), moPatient.Id);
      }
    }


    public string PatientLastNameFirstNameBirthDate
    {
      get
      {
        // A null or empty override falls back to the last-name-first formatting.
        if (!string.IsNullOrEmpty(mtNameOverride))
        {
          return mtNameOverride;
        }

        return moFormatting.GetPatientLastNameFirstNameBirthDate(Patient.FirstName, Patient.LastName, Patient.DateOfBirth);
      }
    }


    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public ePatientInvitationState InvitationState
    {
      get
      {
        return meInvitationState;
      }
      set
      {
        meInvitationState = value;
        // The only property of this class that raises a change notification; it does so on every
        // set.
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(InvitationState)));
      }
    }

    public string PatientNameWithBirthDate
    {
      get
      {
        if (!string.IsNullOrEmpty(mtNameOverride))
        {
          return mtNameOverride;
        }

        return moFormatting.GetPatientFirstNameLastNameBirthDate(Patient.FirstName, Patient.LastName, Patient.DateOfBirth);
      }
    }


    public string Physician { get { return Patient.PatientTherapy.NameOfPhysician; } }
    public string Weight { get { return moFormatting.GetPatientWeightWithUnitAbbrev(moPatient.Weight); } }

    public override int GetHashCode()
    {
      return Patient.Id.GetHashCode();
    }

    public void OverridePatientNameWithBirthdate(string pOverrideValue)
    {
      // Raises no change notification, so a bound view shows the new name only when it reads the
      // property again.
      mtNameOverride = pOverrideValue;
    }

    public override bool Equals(object obj)
    {
      cPatientPresenter poPatient = obj as cPatientPresenter;

      // Presenters are equal when their patients share an Id; null or a different type is never
      // equal.
      if ((poPatient == null) || (poPatient.Patient.Id != Patient.Id))
      {
        return false;
      }

      return true;
    }

    private void FillDeviceList()
    {
      // With no patient or no devices, the full list is empty and DeviceListLimitedToThree keeps
      // its default null.
      if (moPatient?.Devices == null || moPatient.Devices.Count == 0)
      {
        // no devices, no string.
        mtPatientDeviceList = string.Empty;
        return;
      }

      int nDeviceCount = 0;
      var oDeviceListBuilder = new StringBuilder();
      foreach (cDevice oDevice in moPatient.Devices)
      {
        // Generic devices are skipped and do not count toward the three.
        if (oDevice.DeviceTypeId != ((int)eDeviceType.Generic))
        {
          oDeviceListBuilder.AppendLine(GetManufacturer(oDevice) + " " + GetDeviceTypeWithSerialNo(oDevice));
          // The limited string is refreshed after each of the first three counted devices. With
          // devices A, B, C and D it ends holding A to C, while the full list holds all four.
          if (nDeviceCount < 3)
            mtDeviceListLimitedToThree = oDeviceListBuilder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
          nDeviceCount++;
        }
      }

      // TrimEnd removes the line break AppendLine left after the last device; if every device is
      // generic the result is an empty string.
      mtPatientDeviceList = oDeviceListBuilder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
    }


    private string GetDeviceTypeWithSerialNo(cDevice poDevice)
    {
      try
      {
        var oResult = moDeviceTypeDefinitions[poDevice.DeviceTypeId].Name + " / " + poDevice.SerialNumber;
        return oResult;
      }
      catch (Exception ex)
      {
        // A failed lookup is logged as a warning and returns an empty type and serial part, so the
        // device line shows only the manufacturer text and a space.
        aLogger.LogExceptionAsWarning(this, ex);
        return "";
      }
    }

    public bool IsCGMModeActive()
    {
      // A missing patient counts as CGM mode off.
      return Patient?.IsCGMModeActive() ?? false;
    }
  }
}
