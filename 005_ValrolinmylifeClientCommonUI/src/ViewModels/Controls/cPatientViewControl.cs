/*
 * Builds the read-only text blocks for a patient summary view: personal data, devices, therapy,
 * insulin-to-carb ratios, correction factors and target glucose. The constructor stores the
 * presenters, the formatting service, the three bolus-settings lists and the preferred glucose
 * unit, then calls InitializeFieldValues once. That method composes each block into a cached
 * string field, and getter-only properties expose those fields. Nothing rebuilds them later, so
 * they show the data as it was at construction. Glucose values come in as mg/dL and are converted
 * to the preferred unit when formatted. Each bolus-settings block falls back to a translated
 * message if building it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.CommonUI.Converter;
using Valrolin.mylife.Data.TypeConverters;
using NodaTime;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cPatientViewControl : ViewModelBase
    {
        /// <summary>
        /// pdMinBg is read as mg/dL whatever the preferred unit is. The order of assignments
        /// matters: moFormatting must be set before it formats piInDur, and every field must be set
        /// before InitializeFieldValues reads them at the end.
        /// </summary>
        public cPatientViewControl(iFormatting pFormattingService, cPatientPresenter pPatientPresenter,
            eBloodGlucoseUnit pPreferredBloodGlucoseUnit, cUserPreferences poUserPreferences, cGenericTypeCollection<cDeviceType> pDeviceTypeCollection,
            decimal pdMinBg,
            decimal pdMaxBolusInU,
            int? piInDur,
            bool pbBolusCalcActive, 
            List<cBoluscalcSettingsICRatio> poICRatios,
            List<cBoluscalcSettingsTargetBG> poTargetBGs,
            List<cBoluscalcSettingsCorrectionFactor> poCorrectionFactors)
        {
            moFormatting = pFormattingService;
            moICRatios = poICRatios;
            moCorrectionFactors = poCorrectionFactors;
            moTargetBGs = poTargetBGs;

            moPatientPresenter = pPatientPresenter;
            moDeviceTypeCollection = pDeviceTypeCollection;

            // Reads through pPatientPresenter.Patient, so a presenter without a patient fails
            // here, before anything else is built.
            moPatientId = pPatientPresenter.Patient.Id;

            // Stored in mg/dL and converted only when MinBG is read.
            mdMinimumBGForCalculationInMgPerDL = new sBloodGlucose(pdMinBg, eBGValueType.GlucoseConcentrationInMGDL);
            mdMaxBolusInU = pdMaxBolusInU;
            mbBolusCalcActive = pbBolusCalcActive;
            // The field takes the formatted hours-and-minutes text from the formatting service,
            // not a number of minutes.
            miDurationOfInsulinActivityInMinutes = moFormatting.GetMinutesInHoursAndMinutes(piInDur);
            mePreferredBloodGlucoseUnit = pPreferredBloodGlucoseUnit;

            moPatientProfileDisplay = new cPatientProfilePresenter(moPatientPresenter.Patient.PatientProfile,
                pFormattingService,
                pPreferredBloodGlucoseUnit);

            // Built as "lower - upper" in the preferred unit, so mePreferredBloodGlucoseUnit must
            // already be set.
            AGPTargetRangeFromTo = poUserPreferences.AGPLowerTarget.GetAsTextInUnits(mePreferredBloodGlucoseUnit) + " - " + 
                poUserPreferences.AGPUpperTarget.GetAsTextInUnits(mePreferredBloodGlucoseUnit);

            InitializeFieldValues();
        }

        public string AGPTargetRangeFromTo
        {
            get { return mtAGPTargetRangeFromTo; }
            set
            {
                mtAGPTargetRangeFromTo = value;
                RaisePropertyChanged("AGPTargetRangeFromTo");
            }
        }

        /// <summary>
        /// Converted on every read rather than cached, unlike the summary texts.
        /// </summary>
        public string MinBG
        {
            get { return mdMinimumBGForCalculationInMgPerDL.GetAsTextInUnits(mePreferredBloodGlucoseUnit); }
        }

        public Guid PatientId
        {
            get
            {
                return moPatientId;
            }

            set
            {
                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                Set(() => this.PatientId, ref moPatientId, value);
            }
        }

        public decimal MaxBolusInU
        {
            get
            {
                return mdMaxBolusInU;
            }

            set
            {
                Set(() => this.MaxBolusInU, ref mdMaxBolusInU, value);
            }
        }

        /// <summary>
        /// Holds the text produced in the constructor, so a new value set here is shown as given,
        /// without formatting.
        /// </summary>
        public string InDur
        {
            get
            {
                return miDurationOfInsulinActivityInMinutes;
            }

            set
            {
                Set(() => this.InDur, ref miDurationOfInsulinActivityInMinutes, value);
            }
        }

        /// <summary>
        /// Fixed at construction; it holds the target-glucose block or the fallback message.
        /// </summary>
        public string BgTargValText
        {
            get
            {
                return mtBgTargValText;
            }
        }

        public string CorrectionFactorText
        {
            get
            {
                return mtCorrectionFactorText;
            }
        }


        public bool BolusCalcActive
        {
            get
            {
                return mbBolusCalcActive;
            }
        }

        public string InToCarbRatioText
        {
            get
            {
                return mtInToCarbRatioText;
            }
        }

        /// <summary>
        /// The order of each list sets the order of its lines, and its last entry is shown as
        /// ending at the formatting service's 24-hour text.
        /// </summary>
        private List<cBoluscalcSettingsICRatio> moICRatios { get; set; }
        private List<cBoluscalcSettingsTargetBG> moTargetBGs { get; set; }
        private List<cBoluscalcSettingsCorrectionFactor> moCorrectionFactors { get; set; }
        

        public string DeviceListText
        {
            get
            {
                return mtDeviceText;
            }
        }

        public cPatient Patient
        {
            get
            {
                // Goes through the presenter, so it is the same patient object the summaries were
                // built from.
                return PatientDisplay.Patient;
            }
        }

        public string PatientBlockSummaryText
        {
            get
            {
                return mtPatientBlockSummaryText;
            }
        }

        public cPatientPresenter PatientDisplay
        {
            get
            {
                return moPatientPresenter;
            }
        }

        public cPatientProfile PatientProfile
        {
            get
            {
                return moPatientPresenter.Patient.PatientProfile;
            }
        }

        public cPatientProfilePresenter PatientProfileDisplay
        {
            get
            {
                return moPatientProfileDisplay;
            }
        }

        public string BloodGlucoseUnitAsText
        {
            get{ 
                return mePreferredBloodGlucoseUnit.GetTranslation();
            }
        }

        public string TherapyBlockSummaryText
        {
            get
            {
                return mtTherapyBlockSummaryText;
            }
        }

        /// <summary>
        /// The parameterless LocalTime is midnight, and NodaTime's PlusTicks wraps within the day.
        /// For example, 36,000,000,000 ticks (one hour at 10,000,000 ticks per second) gives 01:00.
        /// </summary>
        public LocalTime ToLocalTimeType(Int64 pValue)
        {
            LocalTime loReturnValue = new LocalTime();

            return loReturnValue.PlusTicks(pValue);
        }

        #region methods

        private void InitializeFieldValues()
        {
            // One StringBuilder is reused for every block and cleared after each one.
            var loSb = new StringBuilder();

            // Each detail takes its own line, and a null value still leaves an empty line.
            loSb.AppendLine(PatientDisplay.PatientNameWithBirthDate);
            loSb.AppendLine(PatientDisplay.PatientBodyParameters);
            loSb.AppendLine(PatientDisplay.Address);
            loSb.AppendLine(PatientDisplay.Patient.EmailAddress);
            loSb.AppendLine(PatientDisplay.Patient.PhoneNumber1);
            loSb.AppendLine(PatientDisplay.Patient.PhoneNumber2);

            // TrimEnd removes only trailing newline characters, so empty lines from missing fields
            // at the end disappear while empty lines in the middle stay.
            mtPatientBlockSummaryText = loSb.ToString().TrimEnd(Environment.NewLine.ToCharArray());

            loSb.Clear();

            // The counter moves only for devices that are listed, so skipped devices leave no gaps
            // in the numbering. For example, devices [pump, skipped type, meter] become Device 1
            // and Device 2.
            var liIndex = 1;
            foreach (cDevice loDevice in Patient.Devices)
            {
                // Devices of this one type are left out of the list.
                if (loDevice.DeviceTypeId != (int)eDeviceType.OmniPod)
                {
                    // Manufacturer and name are looked up in the device-type collection by the
                    // device's type id. Each listed device adds two lines: the heading, then the
                    // serial number.
                    loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("DeviceX"), liIndex) + " " + this.moDeviceTypeCollection[loDevice.DeviceTypeId].Manufacturer
                       + " " + this.moDeviceTypeCollection[loDevice.DeviceTypeId].Name);
                    ///Adding the serialnumber to the summary  view
                    loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("SerialNumberX"), loDevice.SerialNumber));
                    liIndex++;
                }
            }

            mtDeviceText = loSb.ToString().TrimEnd(Environment.NewLine.ToCharArray());

            loSb.Clear();

            // The therapy block always starts with diabetes type and therapy type and always ends
            // with the physician line.
            loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("DiabetesIsOfType"), Patient.PatientTherapy.DiabetesType.GetTranslation()));

            loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("TherapyIs"), Patient.PatientTherapy.DiabetesTherapyType.GetTranslation()));

            // The two flags are checked separately, so if both are true all three insulin lines
            // appear.
            if (Patient.PatientTherapy.TherapyNeedsOneInsulinType)
            {
                loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("InsulinIs"), Patient.PatientTherapy.Insulin));
            }
            if (Patient.PatientTherapy.TherapyNeedsTwoInsulinTypes)
            {
                loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("LongActingInsulinIs"), Patient.PatientTherapy.LongActingInsulin));
                loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("ShortActingInsulinIs"), Patient.PatientTherapy.ShortActingInsulin));
            }

            loSb.AppendLine(string.Format(MylifeTranslationDesigner.GetString("PhysicianNameIs"), Patient.PatientTherapy.NameOfPhysician));

            mtTherapyBlockSummaryText = loSb.ToString().TrimEnd(Environment.NewLine.ToCharArray());
            loSb.Clear();

            // Last() throws on an empty or null list. So a patient with no ratios gets the
            // fallback message instead of an empty block, and so does any failure while
            // formatting.
            try
            {
                // Stored so the last period can be given a 24-hour end time in the loop.
                var lastElement = this.moICRatios.Last();

                foreach (var poICRatio in this.moICRatios)
                {  
                    LocalTime  loStartTime = this.ToLocalTimeType(poICRatio.ICRatioStartTimeAsTicks);
                    LocalTime  loEndTime = this.ToLocalTimeType(poICRatio.ICRatioEndTimeAsTicks);

                    string ltStartTime = moFormatting.GetFormattedTime(loStartTime);
                    string ltEndTime = moFormatting.GetFormattedTime(loEndTime);

                    // A LocalTime end can only show a time up to 23:59. An entry equal to the last
                    // one therefore shows Get24H instead, so the day's final period reads as
                    // running to the end of the day.
                    if (poICRatio.Equals(lastElement))
                    {
                        ltEndTime = moFormatting.Get24H();
                    }

                    // Each line reads "start - end value g" followed by the translated
                    // carbs-per-insulin text.
                    loSb.AppendLine(ltStartTime + " " + "-" + " " + ltEndTime + " " +
                        poICRatio.ICRatioValueInGCarbs.ToString() + " g " + MylifeTranslationDesigner.GetString("CarbsPerInsulin"));
                }

                mtInToCarbRatioText = loSb.ToString().TrimEnd(Environment.NewLine.ToCharArray());

                loSb.Clear();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                mtInToCarbRatioText = string.Format(MylifeTranslationDesigner.GetString("NoDeviceImportsForPatient"));
            }
            ///Correction Factors
            try
            {
                // Same pattern as the ratio block: an empty or null list, or any exception, gives
                // the fallback message.
                var lastElement = this.moCorrectionFactors.Last();

                foreach (var poCorrectionFactor in this.moCorrectionFactors)
                {
                    LocalTime loStartTime = this.ToLocalTimeType(poCorrectionFactor.CorrectionFactorStartTimeAsTicks);
                    LocalTime loEndTime = this.ToLocalTimeType(poCorrectionFactor.CorrectionFactorEndTimeAsTicks);

                    string ltStartTime = moFormatting.GetFormattedTime(loStartTime);
                    string ltEndTime = moFormatting.GetFormattedTime(loEndTime);

                    if (poCorrectionFactor.Equals(lastElement))
                    {
                        ltEndTime = moFormatting.Get24H();
                    }

                    // The factor is stored as mg/dL per unit of insulin and converted like a
                    // glucose value, then labelled with the unit text and " / U".
                    var loBg = new sBloodGlucose(poCorrectionFactor.CorrectionFactorValueInMgPerDlPerU, eBGValueType.GlucoseConcentrationInMGDL);
                    decimal lnBg;
                    // Every unit other than MmolL is shown as mg/dL.
                    if (mePreferredBloodGlucoseUnit == eBloodGlucoseUnit.MmolL)
                    {
                        lnBg = loBg.AsMmolL;
                    }
                    else
                    {
                        lnBg = loBg.AsMgDl;
                    }

                    loSb.AppendLine(ltStartTime + " " + "-" + " " + ltEndTime + " " +
                        lnBg.ToString() + " " + BloodGlucoseUnitAsText + " / U");
                }

                mtCorrectionFactorText = loSb.ToString().TrimEnd(Environment.NewLine.ToCharArray());

                loSb.Clear();
            }
            catch (Exception e)
            {
                mtCorrectionFactorText = string.Format(MylifeTranslationDesigner.GetString("NoDeviceImportsForPatient"));
                Console.WriteLine(e);
            }
            ///Target BGs
            try
            {
                // Same pattern again: an empty or null list, or any exception, gives the fallback
                // message.
                var lastElement = this.moTargetBGs.Last();

                foreach (var poTargetBG in this.moTargetBGs)
                {
                    LocalTime  loStartTime = this.ToLocalTimeType(poTargetBG.TargetBGStartTimeAsTicks);
                    LocalTime  loEndTime = this.ToLocalTimeType(poTargetBG.TargetBGEndTimeAsTicks);

                    string ltStartTime = moFormatting.GetFormattedTime(loStartTime);
                    string ltEndTime = moFormatting.GetFormattedTime(loEndTime);

                    if (poTargetBG.Equals(lastElement))
                    {
                        ltEndTime = moFormatting.Get24H();
                    }

                    // The target is stored in mg/dL and shown in the preferred unit, without the
                    // "/ U" suffix.
                    var loBg = new sBloodGlucose(poTargetBG.TargetBGValueInMgPerDl, eBGValueType.GlucoseConcentrationInMGDL);
                    decimal  lnBg;

                    if (mePreferredBloodGlucoseUnit == eBloodGlucoseUnit.MmolL)
                    {
                        lnBg = loBg.AsMmolL;
                    }
                    else
                    {
                        lnBg = loBg.AsMgDl;
                    }

                    loSb.AppendLine(ltStartTime + " " + "-" + " " + ltEndTime + " " +
                        lnBg.ToString() + " " + BloodGlucoseUnitAsText);
                }

                mtBgTargValText = loSb.ToString().TrimEnd(Environment.NewLine.ToCharArray());

                loSb.Clear();
            }
            catch (Exception e)
            {
                mtBgTargValText = string.Format(MylifeTranslationDesigner.GetString("NoDeviceImportsForPatient"));
                Console.WriteLine(e);
            }
        }
        #endregion

        #region members

        /// <summary>
        /// The cached summary texts below are written only by InitializeFieldValues.
        /// </summary>
        private string mtDeviceText;
        private string mtPatientBlockSummaryText;
        private string mtTherapyBlockSummaryText;
        private readonly cGenericTypeCollection<cDeviceType> moDeviceTypeCollection;
        private readonly cPatientPresenter moPatientPresenter;
        private readonly cPatientProfilePresenter moPatientProfileDisplay;

        private eBloodGlucoseUnit mePreferredBloodGlucoseUnit;
        Guid moPatientId;
        private string mtBgTargValText;
        sBloodGlucose mdMinimumBGForCalculationInMgPerDL;
        decimal mdMaxBolusInU;
        /// <summary>
        /// Despite the prefix, this holds the formatted duration text that InDur exposes.
        /// </summary>
        string miDurationOfInsulinActivityInMinutes;
        private string mtCorrectionFactorText;
        private string mtInToCarbRatioText;
        private bool mbBolusCalcActive;
        private readonly iFormatting moFormatting;
        private cDateTypeConverter moTimeConverter = new cDateTypeConverter();

        private readonly cBloodGlucoseConverter moBGConverter = new cBloodGlucoseConverter();
        private string mtAGPTargetRangeFromTo;
        #endregion
    }
}
