/*
 * Collects what one device upload carries: identification and version strings, event and alarm
 * lists, basal programs, an upload instant with a time delta, and pump-specific settings. The
 * constructors start the lists empty, the active basal program name empty and the Omnipod settings
 * as a fresh object, so callers can add to them without null checks. Ypsopump settings start null.
 * They are filled later, and only once, by InitializeYpsopumpSettingsByVersion, which picks a
 * settings class by pump version.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities
{
	public class cDeviceUpload : EntityBase.cEntityViewModelBase
	{
		#region Constructors
		public cDeviceUpload(
			Guid     poID
			)
		{
			this.Id                      = poID;
			this.ActiveBasalProgramName  = String.Empty;
			this.Events                  = new List<cEvent>();
			this.Alarms                  = new List<cEvent>();
			this.BasalPrograms           = new List<cBasalProgram>();
			this.OmnipodSettings         = new cOmnipodSettings();
		}

		/// <summary>
		/// Chains to the id-only constructor first, so the lists and settings exist before
		/// DeviceVersion is stored.
		/// </summary>
		public cDeviceUpload(
			Guid     poID,
			string   ptVersion
			) : this(poID)
		{
			this.DeviceVersion     = ptVersion;
		}
		#endregion

		#region Properties
		public string Manufacturer          { get; set; }
		public Guid   Id                    { get; set; }
		public Guid   PatientId             { get; set; }
		/// <summary>
		/// Currently active basal program if available. If <see cref="String.Empty"/>, there is no active basal program.
		/// </summary>
		public string ActiveBasalProgramName { get; set; }
		public string DeviceName            { get; set; }
		public int    DeviceTypeId          { get; set; }
		public string DeviceSerialNumber    { get; set; }
		/// <summary>
		/// This property and the three version properties below it are plain wrappers over private
		/// fields; each setter only stores the value and checks nothing.
		/// </summary>
		public string DeviceVersion
		{
			get
			{
				return mtVersion;
			}
			set
			{
				mtVersion = value;
			}
		}

		public string PumpBaseServiceVersion
		{
			get
			{
				return mtPumpBaseServiceVersion;
			}
			set
			{
				mtPumpBaseServiceVersion = value;
			}
		}

		public string HistoryServiceVersion
		{
			get
			{
				return mtHistoryServiceVersion;
			}
			set
			{
				mtHistoryServiceVersion = value;
			}
		}

		public string SettingsServiceVersion
		{
			get
			{
				return mtSettingsServiceVersion;
			}
			set
			{
				mtSettingsServiceVersion = value;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Precondition: YpsopumpSettings must still be null, or InvalidOperationException is
		/// thrown, so a second successful call is refused. A version not named in the switch
		/// returns without assigning anything and leaves the property null, so a later call with a
		/// known version is still accepted.
		/// </summary>
		public void InitializeYpsopumpSettingsByVersion(eQuarovoPumpVersion peQuarovoPumpVersion)
		{
			if (this.YpsopumpSettings != null)
			{
				throw new InvalidOperationException("ypsopump version already specified");
			}

			switch (peQuarovoPumpVersion)
			{
				// Generations 2.0 and 2.5 share the cQuarovoPumpSettings15 layout.
				case eQuarovoPumpVersion.QuarovoPumpDose:
				case eQuarovoPumpVersion.QuarovoPump15:
					// Both cQuarovoPumpSettings15 and cQuarovoPumpSettings11 are assigned to the
					// cYpsopumpSettings-typed property, so readers see only that base type.
					this.YpsopumpSettings = new cQuarovoPumpSettings15();
					break;
				case eQuarovoPumpVersion.QuarovoPump:
					this.YpsopumpSettings = new cQuarovoPumpSettings11();
					break;
				default:
					return;
			}
		}
		#endregion

		#region Members
		private string mtVersion;
		private string mtPumpBaseServiceVersion;
		private string mtHistoryServiceVersion;
		private string mtSettingsServiceVersion;
		#endregion

		public List<cEvent>           Alarms         { get; set; }
		public List<cEvent>           Events         { get; set; }
		public List<cBasalProgram>    BasalPrograms  { get; set; }
		public Instant                UploadDateTime { get; set; }

		public long TimeDeltaInSeconds { get; set; }

		public cOmnipodSettings OmnipodSettings { get; set; }

		public cYpsopumpSettings YpsopumpSettings { get; set; }
	}

	/// <summary>
	/// Every scalar setting is nullable and stays null until it is set. The constructor creates the
	/// three schedule lists empty, so they start non-null.
	/// </summary>
	public class cOmnipodSettings
	{
		public cOmnipodSettings()
		{
			CorrectionFactorEntries               = new List<cCorrectionFactorEntry>();
			TargetAndCorrectionAboveEntries       = new List<cTargetAndCorrectionAboveEntry>();
			ICRatioEntries                        = new List<cICRatioEntry>();
		}

		public eTemporaryBasalType?              TempBasalType                 { get; set; }
		public decimal?                          MaximumBasalRate              { get; set; }
		public decimal?                          BolusIncStep                  { get; set; }
		public decimal?                          MaximumBolus                  { get; set; }
		public eExtendedBolusType?               ExtendedBolusType             { get; set; }
		public bool?                             BolusCalculator               { get; set; }
		public sBloodGlucose?                    MinBGForCalculation           { get; set; }
		public bool?                             ReverseCorrection             { get; set; }
		public decimal?                          DurationOfInsulinAction       { get; set; }
		/// <summary>
		/// The lists keep entries in the order they were added; nothing here sorts them by Time or
		/// checks for duplicate times.
		/// </summary>
		public List<cCorrectionFactorEntry>      CorrectionFactorEntries       { get; set; }
		public List<cICRatioEntry>               ICRatioEntries                { get; set; }
		public List<cTargetAndCorrectionAboveEntry> TargetAndCorrectionAboveEntries { get; set; }

		public bool?                             BGReminders        { get; set; }
		public byte?                             ExpireAlert        { get; set; }
		public decimal?                          LowReservoir       { get; set; }
		public byte?                             AutoOff            { get; set; }
		public bool?                             BolusReminders     { get; set; }
		public bool?                             ProgramReminders   { get; set; }
		public bool?                             ConfidenceReminders { get; set; }
		public bool?                             BGSound            { get; set; }
		public sBloodGlucose?                    BGGoalLow          { get; set; }
		public sBloodGlucose?                    BGGoalUp           { get; set; }
	}
}
