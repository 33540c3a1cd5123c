/*
 * Pairs two pump settings uploads, an earlier and a later one, for side-by-side comparison.
 * Assigning either side stores it, then UploadSelectionChanged runs UpdateComparisonDates. That
 * method turns each present upload's UploadDateTime into local time through cDateTimeService,
 * formats the date through iFormatting, and builds a translated UploadDateIs sentence from it.
 * IsCapValueVisible is computed on read from both sides and re-announced after each assignment.
 * The device type flags are fixed.
 */
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cDeviceUploadComparison : ViewModelBase
    {
        #region private members

        private cPumpDataUploadPresenter moPumpSettingsEarlier;
        private cPumpDataUploadPresenter moPumpSettingsLater;
        private string mtDateOfEarlierSettings;
        private string mtDateOfLaterSettings;
        private string mtUploadDateOfEarlierSettings;
        private string mtUploadDateOfLaterSettings;

        private readonly iFormatting moFormattingService;
        private readonly cDateTimeService moDateTimeService;

        #endregion

        #region Properties

        /// <summary>
        /// Never null: it is true when either side has a non-zero basal rate cap or bolus amount
        /// cap.
        /// </summary>
        public bool? IsCapValueVisible => CheckCapValuesAvailable(LaterPumpSettings) || CheckCapValuesAvailable(EarlierPumpSettings);

        /// <summary>
        /// A missing presenter or a missing PumpSettings yields false, while YpsopumpSettings
        /// itself is read without a null check. Example: BasalRateCap 0 and BolusAmountCap 2.5
        /// gives true.
        /// </summary>
        private bool CheckCapValuesAvailable(cPumpDataUploadPresenter poPumpSettings)
        {
            if (poPumpSettings?.PumpSettings != null)
            {
                return (poPumpSettings.PumpSettings.YpsopumpSettings.BasalRateCap != 0m ||
                        poPumpSettings.PumpSettings.YpsopumpSettings.BolusAmountCap != 0m);
            }

            return false;
        }
        #endregion

        #region c'tor

        /// <summary>
        /// All four date strings stay null until a side is assigned.
        /// </summary>
        public cDeviceUploadComparison(iFormatting poFormattingService, cDateTimeService dateTimeService)
        {
            moFormattingService = poFormattingService;
            moDateTimeService = dateTimeService;
        }

        /// <summary>
        ///     Get the upload date of the older pump settings element
        /// </summary>
        public string DateOfEarlierSettings
        {
            get { return mtDateOfEarlierSettings; }
            private set { Set(() => DateOfEarlierSettings, ref mtDateOfEarlierSettings, value); }
        }

        /// <summary>
        ///     Get the upload date of the newer pump settigns element
        /// </summary>
        public string DateOfLaterSettings
        {
            get { return mtDateOfLaterSettings; }
            private set { Set(() => DateOfLaterSettings, ref mtDateOfLaterSettings, value); }
        }

        /// <summary>
        ///     Get/Set the earlier pump settings data transfer
        /// </summary>
        public cPumpDataUploadPresenter EarlierPumpSettings
        {
            get { return moPumpSettingsEarlier; }
            set
            {
                // Set must store the value first because UpdateComparisonDates and
                // IsCapValueVisible read it back through the property.
                Set(() => EarlierPumpSettings, ref moPumpSettingsEarlier, value);
                UploadSelectionChanged();
                RaisePropertyChanged(nameof(IsCapValueVisible));
            }
        }

        /// <summary>
        /// The translated format gets the fixed, untranslated text "g carbs" for its placeholder.
        /// </summary>
        public string ICRatioWithUnit => string.Format(MylifeTranslationDesigner.GetString("ICRatioWithUnit"), "g carbs");

        /// <summary>
        ///     Get/Set the later pump settings upload
        /// </summary>
        public cPumpDataUploadPresenter LaterPumpSettings
        {
            get { return moPumpSettingsLater; }
            set
            {
                Set(() => LaterPumpSettings, ref moPumpSettingsLater, value);
                UploadSelectionChanged();
                RaisePropertyChanged(nameof(LaterPumpSettings));
                RaisePropertyChanged(nameof(IsCapValueVisible));
            }
        }

        /// <summary>
        ///     Get the upload date of the old setting sas a local string
        /// </summary>
        public string UploadDateOfEarlierSettings
        {
            get { return mtUploadDateOfEarlierSettings; }
            private set { Set(() => UploadDateOfEarlierSettings, ref mtUploadDateOfEarlierSettings, value); }
        }

        /// <summary>
        ///     Get the upload date of the new settings as a local string
        /// </summary>
        public string UploadDateOfLaterSettings
        {
            get { return mtUploadDateOfLaterSettings; }
            private set
            {
                Set(() => UploadDateOfLaterSettings, ref mtUploadDateOfLaterSettings, value);
                RaisePropertyChanged(nameof(UploadDateOfLaterSettings));
            }
        }

        #endregion

        private void UpdateComparisonDates()
        {
            RaisePropertyChanged(nameof(UpdateComparisonDates));

            // A side set to null skips its block, so its date strings keep the values from the
            // previous upload instead of being cleared; a non-null side needs a non-null
            // PumpSettings here.
            if (LaterPumpSettings != null)
            {
                var loUploadDate = moDateTimeService.GetAsLocalDateTime(LaterPumpSettings.PumpSettings.UploadDateTime);
                // Only the calendar date of the local time is formatted, so the time of day is
                // dropped.
                DateOfLaterSettings = moFormattingService.GetShortDate(loUploadDate.Date);
                // DateOfLaterSettings is assigned first because the sentence reads it back.
                UploadDateOfLaterSettings = string.Format(MylifeTranslationDesigner.GetString("UploadDateIs"),
                    DateOfLaterSettings);
            }

            if (EarlierPumpSettings != null)
            {
                var loUploadDate = moDateTimeService.GetAsLocalDateTime(EarlierPumpSettings.PumpSettings.UploadDateTime);
                DateOfEarlierSettings = moFormattingService.GetShortDate(loUploadDate.Date);
                UploadDateOfEarlierSettings = string.Format(MylifeTranslationDesigner.GetString("UploadDateIs"),
                    DateOfEarlierSettings);
            }
        }

        private void UploadSelectionChanged()
        {
            UpdateComparisonDates();
        }

        /// <summary>
        /// Fixed values: this comparison always presents the device as a Quarovo pump, never an
        /// OmniPod.
        /// </summary>
        public bool IsOmniPod
        {
            get { return false; }
        }

        /// <summary>
        /// Both flags are constants with no setter and never raise change events.
        /// </summary>
        public bool IsQuarovoPump
        {
            get { return true; }
        }
    }
}
