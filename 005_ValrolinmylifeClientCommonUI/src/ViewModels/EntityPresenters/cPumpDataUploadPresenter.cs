/*
 * Builds the display state for one pump settings upload: the upload-time caption, presenters for
 * the basal programs, the active program and the preferred units. Both constructors end in Init;
 * the one taking iDeviceService first copies the manufacturer from the matching device type into
 * the upload. For a Pump-type upload with exactly two programs, Init writes program B's hourly
 * rates into UnitsPerHourB on program A's entry models, pairing entries by position, before any
 * list presenters are made. Two lists result: one presenter per program, plus a single PC-version
 * presenter for the first program. Equality compares upload Ids.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.DeviceImport.QuarovoPump;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
    public class cPumpDataUploadPresenter : ViewModelBase
    {
        private readonly cDeviceUpload moPumpSettings;
        private readonly iFormatting moFormatting;
        private readonly cDateTimeService moDateTimeService;
        private string mtDateAndTimeCaption;
        private cBasalProgramPresenter moActiveBasalProgram;
        private eBloodGlucoseUnit mePreferredBloodGlucoseUnit;
        private eNutritionUnit mePreferredNutritionUnit;
        private iDeviceService moDeviceService;
        private cGenericTypeCollection<cDeviceType> moDeviceTypes;
        private cModelSorter<cICRatioEntry> mcolICRatio;
        private cModelSorter<cTargetAndCorrectionAboveEntry> mcolTargetCorrectionAboveEntry;
        private cModelSorter<cCorrectionFactorEntry> mcolCorrectionFactor;

        public cPumpDataUploadPresenter(cDeviceUpload poPumpSettings, iFormatting poFormatting, cDateTimeService poDateTimeService, eBloodGlucoseUnit pePreferredBloodGlucoseUnit, eNutritionUnit pePreferredNutritionUnit, iDeviceService poDeviceService)
        {
            moPumpSettings = poPumpSettings;
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
            this.moDeviceService = poDeviceService;
            // Device types are fetched once per construction and used only for the manufacturer
            // lookup below.
            this.moDeviceTypes = this.moDeviceService.GetDeviceTypes();            
            foreach (var device in this.moDeviceTypes.TypeDefinitions)
            {
                // The first matching type wins; if none matches, the upload's Manufacturer stays
                // as it was.
                if (device.DeviceTypeId == this.moPumpSettings.DeviceTypeId)
                {
                    this.moPumpSettings.Manufacturer = device.Manufacturer;
                    break;
                }
            }
            Init(moPumpSettings, moFormatting, pePreferredBloodGlucoseUnit, pePreferredNutritionUnit);        
        }

        private void Init(cDeviceUpload poPumpSettings, iFormatting poFormatting, eBloodGlucoseUnit pePreferredBloodGlucoseUnit, eNutritionUnit pePreferredNutritionUnit)
        {
            // The caption is the upload time in local time, with four spaces between date and
            // time.
            var ldtUploadDateTime = this.moDateTimeService.GetAsLocalDateTime(this.PumpSettings.UploadDateTime);
            this.mtDateAndTimeCaption = poFormatting.GetShortDateAndTime(ldtUploadDateTime, "    ");

            //this is needed for ypsopump only! We got the info about the basal program B from omnipod
            if (this.moPumpSettings.DeviceTypeId == (int)eDeviceType.Pump && this.moPumpSettings.BasalPrograms.Count == 2)
            {
                // These two presenters exist only to reach the entries through their sorters and
                // are not kept.
                var basalProgramASettings = new cBasalProgramPresenter(this.moPumpSettings.BasalPrograms[0]);
                var basalProgramBSettings = new cBasalProgramPresenter(this.moPumpSettings.BasalPrograms[1]);

                var tcolBasalProgramEntryA = basalProgramASettings.BasalProgramEntries;
                var tcolBasalProgramEntryB = basalProgramBSettings.BasalProgramEntries;
                
                // Only the first group of each sorted list is paired, entry for entry by index.
                var tSortedListA = tcolBasalProgramEntryA.moSortedListList;
                var tSortedListB = tcolBasalProgramEntryB.moSortedListList;
                //get the B values and put them on the programA entries
                try
                {
                    // The loop is bounded by A's count alone. If A has 5 entries and B has 3,
                    // indices 0 to 2 are copied, index 3 throws, the exception is logged, and
                    // entries 3 and 4 keep their previous B rates.
                    for (var i = 0; i < tSortedListA.Values[0].Count; i++)
                    {

                        tSortedListA.Values[0][i].Model.UnitsPerHourB = tSortedListB.Values[0][i].Model.UnitsPerHour;
                    }
                }
                catch (Exception e)
                {
                    // Logged and not rethrown, so construction goes on with whatever B rates were
                    // copied before the failure.
                    aLogger.LogException(this.GetType(), e, "Error init basal table B");
                }

            }

            //create program presenters
            this.BasalPrograms = new List<cBasalProgramPresenter>();
            // Both lists are rebuilt from scratch on every Init call.
            this.BasalProgramsPCVersion = new List<cBasalProgramPresenter>();
       
            //pump case, omnipod or ypsopump have both two basal programs
            if (this.moPumpSettings.BasalPrograms.Count > 0)
            {
                var tBasalProgramPresenter = new cBasalProgramPresenter(moPumpSettings.BasalPrograms[0]);
                // The B name is whichever fixed name the program is not: a first program named
                // BASAL_PROGRAM_A gets BASAL_PROGRAM_B, and any other name gets BASAL_PROGRAM_A.
                // The setter writes that name into the program itself.
                tBasalProgramPresenter.BasalProgramNameB = tBasalProgramPresenter.BasalProgramName.Equals(cQuarovoPumpImportEntry.BASAL_PROGRAM_A) ? cQuarovoPumpImportEntry.BASAL_PROGRAM_B : cQuarovoPumpImportEntry.BASAL_PROGRAM_A;
                this.BasalProgramsPCVersion.Add(tBasalProgramPresenter);
            }

            foreach (var oProgram in this.moPumpSettings.BasalPrograms)
            {
                var loPresenter = new cBasalProgramPresenter(oProgram);
                // Exact, case-sensitive match. If several programs match, the last one wins; if
                // none match, ActiveBasalProgram stays null. The chosen item is a different
                // instance from the PC-version presenter.
                if (loPresenter.BasalProgram.BasalProgramName == this.moPumpSettings.ActiveBasalProgramName)
                {
                    this.ActiveBasalProgram = loPresenter;
                }

                this.BasalPrograms.Add(loPresenter);
            }

            if (this.BasalPrograms.Count > 0)
            {
                // With one program, the same presenter is marked both first and last.
                this.BasalPrograms[0].IsFirstInBasalProgramsList = true;
                this.BasalPrograms[this.BasalPrograms.Count-1].IsLastInBasalProgramsList = true;
            }
            // Joined with one space, for example "Pump 123".
            this.NameAndSerialNumber = poPumpSettings.DeviceName + " " + poPumpSettings.DeviceSerialNumber;
            // Assigned straight to the fields, so no change notification is raised for the units.
            this.mePreferredBloodGlucoseUnit = pePreferredBloodGlucoseUnit;
            this.mePreferredNutritionUnit = pePreferredNutritionUnit;
        }

        /// <summary>
        /// Without a device service, the device fields stay null and the upload's Manufacturer is
        /// not filled in.
        /// </summary>
        public cPumpDataUploadPresenter(cDeviceUpload poPumpSettings, iFormatting poFormatting, cDateTimeService poDateTimeService, eBloodGlucoseUnit pePreferredBloodGlucoseUnit, eNutritionUnit pePreferredNutritionUnit)
        {
            moPumpSettings = poPumpSettings;
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
            Init(moPumpSettings, moFormatting, pePreferredBloodGlucoseUnit, pePreferredNutritionUnit);
        }

        public string NameAndSerialNumber { get; set; }

        public eBloodGlucoseUnit PreferredBloodGlucoseUnit
        {
            get
            {
                return this.mePreferredBloodGlucoseUnit;
            }
        }

        public eNutritionUnit PreferredNutritionUnit
        {
            get
            {
                return this.mePreferredNutritionUnit;
            }
        }

        public iFormatting FormattingService
        {
            get
            {
                return this.moFormatting;
            }
        }

        public cBasalProgramPresenter ActiveBasalProgram
        {
            get
            {
                return this.moActiveBasalProgram;
            }
            set
            {
                Set(()=>this.ActiveBasalProgram, ref this.moActiveBasalProgram, value);
            }
        }

        public string DateAndTimeCaption
        {
            get
            {
                return this.mtDateAndTimeCaption;
            }
            set
            {
                Set(() => this.DateAndTimeCaption, ref this.mtDateAndTimeCaption, value);   
            }
        }
      
        public cDeviceUpload PumpSettings
        {
            get
            {
                return this.moPumpSettings;
            }
        }

        public string DeviceNameWithActiveProgram
        {
            get
            {
                // Puts the active program name on its own line below the name and serial.
                return this.NameAndSerialNumber + Environment.NewLine + this.PumpSettings.ActiveBasalProgramName;
            }
        }

        public bool IsOmniPod
        {
            get
            {
                return this.PumpSettings.DeviceTypeId == (int)eDeviceType.OmniPod;
            }
        }

        public bool IsQuarovoPump
        {
            get
            {
                // The same Pump id also gates the copying of B rates in Init.
                return this.PumpSettings.DeviceTypeId == (int)eDeviceType.Pump;
            }
        }

        public List<cBasalProgramPresenter> BasalPrograms { get; set; }
        public List<cBasalProgramPresenter> BasalProgramsPCVersion { get; set; }

        public cModelSorter<cTargetAndCorrectionAboveEntry> TargetAndCorrectionAboveEntry
        {
            get { return this.mcolTargetCorrectionAboveEntry; }
        }

        public cModelSorter<cCorrectionFactorEntry> CorrectionFactorEntry
        {
            get{return this.mcolCorrectionFactor;}
        }

        public cModelSorter<cICRatioEntry> ICRatioEntry
        {
            get { return this.mcolICRatio; }
        }

        public override bool Equals(object poUploadPresenterToCompare)
        {
            // Null or any other type compares as not equal; two presenters are equal when their
            // uploads share an Id, even if they are separate objects.
            cPumpDataUploadPresenter toPumpDataUploadPresenterToCompare = poUploadPresenterToCompare as cPumpDataUploadPresenter;
            if (toPumpDataUploadPresenterToCompare == null)
            {
                return false;
            }

            return this.PumpSettings.Id == toPumpDataUploadPresenterToCompare.PumpSettings.Id;
        }
    }
}
