using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    /// <summary>
    /// Session-level CGM upload tied to a cSync by SyncID. Each cCGMReading points back to it
    /// through TransmitterCgmDataID and CGMData.
    /// </summary>
    public class cCGMData : cSyncObject
    {
        public Guid PatientID { get; set; }

        public DateTime LastEditTimeStampUTC { get; set; } // Last Edit Timestamp in Local Time Zone

        public int LastEditTimeStampOffsetInMinutes { get; set; } // TimeZone Offset in Minutes

        public string TransmitterID { get; set; } // C-number

        public DateTime TransmitterSessionSystemTime { get; set; } // date of session start <-- used for latest CGM Reading on device

        /// <summary>
        /// Transmitter timers are uint, so they hold only 0 to 4294967295.
        /// </summary>
        public uint TransmitterSessionTransmitterTimer { get; set; } // BackfillAnchor
        
        public DateTime LastCalibrationSystemTime { get; set; }  // CalibrationAnchor - LastCalibrationSystemTime

        public uint LastCalibrationTransmitterTime { get; set; } // CalibrationAnchor - LastCalibrationTransmitterTime

        public int LastCalibrationMeterValue { get; set; } // CalibrationAnchor - LastCalibrationMeterValue

        public double CalibrationBoundsBgWeight { get; set; } // CalibrationAnchor - CalibrationBounds - BgWeight

        public int CalibrationBoundsLinearityBoundLow { get; set; } // CalibrationAnchor - CalibrationBounds - LinearityBoundLow

        public int CalibrationBoundsLinearityBoundHigh { get; set; } // CalibrationAnchor - CalibrationBounds - LinearityBoundHigh

        public int CalibrationBoundsWedgeBoundError0 { get; set; } // CalibrationAnchor - CalibrationBounds - WedgeBoundError0

        public int CalibrationBoundsWedgeBoundError1 { get; set; } // CalibrationAnchor - CalibrationBounds - WedgeBoundError1

        public int AutoCalibrationState { get; set; } // declare only

        // Questionable fields
        public int SessionDurationDays { get; set; }

        public int SensorWarmupDuration { get; set; }

        /// <summary>
        /// Navigation matching SyncID. CGMReadings below is the reverse side of
        /// cCGMReading.CGMData.
        /// </summary>
        public cSync Sync { get; set; }

        public List<cCGMReading> CGMReadings { get; set; }
    }
}
