using System.Collections.Generic;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Folders of the program's local data, the pump history entry types and the event markers.
    /// </summary>
    public static class cCommonContants
    {
        #region folders

        public const string APPLICATION_NAME = cManufacturerConstants.APPLICATION_NAME;

        public static string LOCAL_APPLICATION_DATA_PATH => cLanguageService.LOCAL_APPLICATION_DATA_PATH;

        public static string LANGUAGES_FOLDER => cLanguageService.LANGUAGES_FOLDER;

        public const string MANUAL_FOLDER = cLanguageService.MANUALS_FOLDER;

        /// <summary>Languages of the meter driver programs.</summary>
        public const string DRIVER_LANGUAGE_FOLDER = "Driver";

        #endregion folders

        #region pump history

        /// <summary>
        /// Type of an entry of the pump's event, alarm and system history. The numbers are the
        /// pump's type codes; PumpOcclusion to LowBattery must stay next to each other (alarms).
        /// </summary>
        public enum eQuarovoPumpEventType
        {
            BolusDelivery, BolusDeliveryPostponed, PartialBolus, BasalReduced, BasalStop, SelectBasalProfile,
            ChangeBasalProfileA, ChangeBasalProfileB, ResetPump, CannulaFilled, ReservoirFilled, DateChange, TimeChange,
            PumpStop, SetBolusType, InsertSetFilled, SetBasalRateFactor, SetMaxBolusDose, SetResetPairPump,
            CartridgeChange, SetNotificationBolusDelivery, SetCmSensorLowLevel, SetCmSensorHighLevel,
            SetCmSensorSensitivity, SetCmSensorCalibrationFactor, SetCmSensorHighAlert, SetCmSensorLowAlert,
            TempBasalStart, TempBasalFinished, TempBasalAdjusted, BolusDeliveryStop, TempBasalCanceled,
            TempBasalCanceledByPump, Alarm, PumpStop_2,
            PumpOcclusion, OutOfInsulin, LowBattery,
            BasalAbsolute2, BasalUnknownRecord10, PumpOn, BolusOtpMealBolus, BolusCombinedOtpMealBolus,
            BolusCombinedOtpLightMealBolus, BolusCombinedOtpSnackBolus, InfusionchangeOFF, AlarmResetMessageWarningAlarm,
            CarbohydrateEXchanges, NORMAL_BOLUS, QUICK_BOLUS, MANUAL_BOLUS, FORCED_BOLUS, STANDARD_EXTENDED_BOLUS,
            NORMAL_EXTENDED_BOLUS, DELAYED_EXTENDED_BOLUS, SELF_ADAPATION_INSULIN, COMBI_MANUAL, COMBI_STANDARD,
            COMBI_DELAYED, SETTING_CHANGED, BATTERY_EMPTY_ALARM, AUTO_OFF_ALARM, LOW_CARTRIDGE_ALARM, NO_CARTRIDGE_ALARM,
            INSULIN_LIMIT_ALARM, TDD_AMOUNT, MODIFIED_BASAL_RATE_CAP, MODIFIED_BOLUS_AMOUNT_CAP
        }

        #endregion pump history

        #region markers

        /// <summary>
        /// The markers an event can carry, by code, with the translation key of their text.
        /// </summary>
        public static Dictionary<string, string> GetMarkersCollection()
        {
            return new Dictionary<string, string>
            {
                { "P1", "PreMeal" }, { "P2", "PostMeal" }, { "T8", "PreBedTime" }, { "MM", "MissedMeal" },
                { "EX", "Sport" }, { "SI", "Sickness" }, { "FX", "Special" }, { "BV", "MissedBolus" },
                { "++", "Ketones" }, { "S", "Stress" }, { "M", "Menstruation" }, { "AL", "Alcohol" },
                { "CB", "ControlMeasure" }, { "CS", "ControlMeasure" }
            };
        }

        /// <summary>
        /// Marker codes devices still send under an old code, with their current code.
        /// </summary>
        public static Dictionary<string, string> GetMarkersOldNewMaping()
        {
            return new Dictionary<string, string> { { "FBG", "MM" } };
        }

        #endregion markers
    }
}
