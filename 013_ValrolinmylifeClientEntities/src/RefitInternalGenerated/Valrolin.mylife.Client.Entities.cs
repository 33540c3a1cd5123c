/*
 * Client-side entity types: a patient snapshot built for activity records, a basal program that
 * sorts its rate entries by time and sums them over a 24-hour day, display settings, devices and
 * event types whose setters go through the base class's SetProperty, a helper that maps a pump
 * software version string to a pump generation, and an id-keyed lookup of type definitions. The
 * basal program's sorted set is the one ordering the code depends on, since CalculateDailyBasal
 * expects its entries in ascending time. cDeviceType and cEventType expose GetId so that
 * cGenericTypeCollection can key them. The attribute and the Autofac module hold no logic of their
 * own.
 */
namespace RefitInternalGenerated
{
    /// <summary>
    /// Attribute that can be placed on almost any kind of member; it has no logic and only carries
    /// the two public flag fields, which nothing in this code reads.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        public PreserveAttribute() 
        {}

        public bool AllMembers;

        public bool Conditional;
    }
}
namespace Valrolin.mylife.Client.Entities
{
    /// <summary>
    /// Flat snapshot of a patient's identifying and therapy data plus one activity kind, filled by
    /// the GetActivityFromPatient factories; the *AsText and *AsString properties are never set
    /// here and stay null unless a caller fills them.
    /// </summary>
    public class cActivity
    {
        /// <summary>
        /// Set from DateTime.UtcNow.Ticks, so it counts 100-nanosecond intervals since 0001-01-01
        /// in UTC, not local time.
        /// </summary>
        public long ActivityDate { get; set; }
        public string PatientID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public global::NodaTime.LocalDate? DateOfBirth { get; set; }
        public global::Valrolin.mylife.Core.Common.eDiabetesType DiabetesType { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string NameOfPhysician { get; set; }
        public global::Valrolin.mylife.Core.Common.eDiabetesTherapyType DiabetesTherapyType { get; set; }
        public string DeviceAndSerialNumber { get; set; }
        public global::Valrolin.mylife.Core.Common.eActivities Activity { get; set; }
        public string ActivityAsText { get; set; }
        public global::Valrolin.mylife.Core.Common.eGender Gender { get; set; }
        public string DiabetesTypeAsString { get; set; }
        public string TherapyTypeAsString { get; set; }
        public string GenderAsString { get; set; }
        /// <summary>
        /// Copies the patient's values at call time; poPatient is dereferenced with no check, so a
        /// null patient throws NullReferenceException. ptDevices defaults to an empty string.
        /// </summary>
        public static cActivity GetActivityFromPatient(cPatient poPatient, global::Valrolin.mylife.Core.Common.eActivities peActivity, string ptDevices="")
        {
            cActivity activity = new cActivity();
            activity.Activity = peActivity;
            activity.ActivityDate = global::System.DateTime.UtcNow.Ticks;
            activity.DateOfBirth = poPatient.DateOfBirth;
            activity.EmailAddress = poPatient.EmailAddress;
            activity.FirstName = poPatient.FirstName;
            activity.LastName = poPatient.LastName;
            // The patient id is stored as its string form, and only the first phone number is
            // taken.
            activity.PatientID = poPatient.Id.ToString();
            activity.PhoneNumber = poPatient.PhoneNumber1;
            activity.DeviceAndSerialNumber = ptDevices;
            activity.Gender = poPatient.Gender;
            // Without a therapy the physician name stays null and both enum fields keep their
            // default values.
            if (poPatient.PatientTherapy != null)
            {
                activity.NameOfPhysician = poPatient.PatientTherapy.NameOfPhysician;
                activity.DiabetesTherapyType = poPatient.PatientTherapy.DiabetesTherapyType;
                activity.DiabetesType = poPatient.PatientTherapy.DiabetesType;
            }
            return activity;
        }
        /// <summary>
        /// Same copy as the overload above, but a null patient yields null instead of throwing;
        /// poProfile is only tested for null, and none of its members are read.
        /// </summary>
        public static cActivity GetActivityFromPatient(cPatient poPatient, cPatientProfile poProfile, global::Valrolin.mylife.Core.Common.eActivities peActivity, string ptDevices="")
        {
            cActivity activity = new cActivity();
            activity.Activity = peActivity;
            // On this path the activity object created above is dropped and never returned.
            if (poPatient == null)
            {
                return null;
            }
            activity.ActivityDate = global::System.DateTime.UtcNow.Ticks;
            activity.DateOfBirth = poPatient.DateOfBirth;
            activity.EmailAddress = poPatient.EmailAddress;
            activity.FirstName = poPatient.FirstName;
            activity.LastName = poPatient.LastName;
            activity.PatientID = poPatient.Id.ToString();
            activity.PhoneNumber = poPatient.PhoneNumber1;
            activity.DeviceAndSerialNumber = ptDevices;
            activity.Gender = poPatient.Gender;
            if (poPatient.PatientTherapy != null)
            {
                activity.NameOfPhysician = poPatient.PatientTherapy.NameOfPhysician;
                activity.DiabetesTherapyType = poPatient.PatientTherapy.DiabetesTherapyType;
                activity.DiabetesType = poPatient.PatientTherapy.DiabetesType;
            }
            else if (poProfile != null)
            {
                // The profile holds none of these values, so without a therapy they keep their
                // defaults.
                activity.NameOfPhysician = poPatient.PatientTherapy?.NameOfPhysician;
                activity.DiabetesTherapyType = poPatient.PatientTherapy?.DiabetesTherapyType ?? default;
                activity.DiabetesType = poPatient.PatientTherapy?.DiabetesType ?? default;
            }
            return activity;
        }
    }
    /// <summary>
    /// Basal program whose entries are kept sorted by time of day; each entry's rate applies from
    /// its time until the next entry's time, and the last rate runs past midnight up to the first
    /// entry.
    /// </summary>
    public class cBasalProgram
    {
        /// <summary>
        /// The comparer makes Time the identity, so SortedSet ignores a second entry with an equal
        /// Time and the first entry added for that time wins.
        /// </summary>
        private global::System.Collections.Generic.SortedSet<cBasalProgramEntry> moBasalProgramEntries;
        public cBasalProgram()
        {
            moBasalProgramEntries = new global::System.Collections.Generic.SortedSet<cBasalProgramEntry>(new cBasalProgramEntryComparison());
        }
        public string BasalProgramName { get; set; }
        public string BasalProgramNameB { get; set; }
        /// <summary>
        /// Exposes the set itself as a sequence in ascending Time order, so it reflects entries
        /// added later.
        /// </summary>
        public global::System.Collections.Generic.IEnumerable<cBasalProgramEntry> BasalProgramEntries { get { return moBasalProgramEntries; } }
        /// <summary>
        /// Sums rate times duration over 24 hours; getProfilB selects UnitsPerHourB. An empty
        /// program returns 0, and a negative rate on any entry but the last returns -1 as a marker.
        /// Example: entries at 00:00 with 1.0 and 06:00 with 2.0 give 6h*1.0 + 18h*2.0 = 42.
        /// </summary>
        public decimal CalculateDailyBasal(bool getProfilB = false)
        {
            decimal dailyBasal = 0m;
            if (!global::System.Linq.Enumerable.Any(BasalProgramEntries))
            {
                return dailyBasal;
            }
            // NodaTime's TicksPerHour (36,000,000,000) is held as a decimal so the division below
            // keeps fractional hours; for example, a 30-minute gap gives 0.5.
            decimal ticksPerHour = global::NodaTime.NodaConstants.TicksPerHour;
            cBasalProgramEntry[] entries = global::System.Linq.Enumerable.ToArray(BasalProgramEntries);
            long ticks;
            // Walks consecutive pairs, and because the set is sorted each difference is positive.
            // With a single entry the loop does not run.
            for (int i = 0; i <= entries.Length - 2; i++)
            {
                ticks = entries[i + 1].Time.TickOfDay - entries[i].Time.TickOfDay;
                decimal rate = getProfilB ? entries[i].UnitsPerHourB : entries[i].UnitsPerHour;
                if (rate < 0m)
                {
                    return -1m;
                }
                dailyBasal += ticks / ticksPerHour * rate;
            }
            cBasalProgramEntry lastEntry = entries[entries.Length - 1];
            // The last rate covers the span from midnight to the first entry plus the span from
            // the last entry to midnight. Example: first at 01:00 and last at 22:00 give 1h + 2h =
            // 3h at the last rate; a single entry gets the full 24h.
            ticks = entries[0].Time.TickOfDay - global::NodaTime.LocalTime.FromTicksSinceMidnight(0L).TickOfDay;
            ticks += global::NodaTime.Duration.FromDays(1L).BclCompatibleTicks - lastEntry.Time.TickOfDay;
            decimal lastRate = getProfilB ? lastEntry.UnitsPerHourB : lastEntry.UnitsPerHour;
            dailyBasal += ticks / ticksPerHour * lastRate;
            return dailyBasal;
        }
        /// <summary>
        /// Adding through these methods keeps the sort order; entries with an already present Time
        /// are dropped without notice, because Add's return value is ignored.
        /// </summary>
        public void AddBasalProgramEntry(cBasalProgramEntry poEntry) { moBasalProgramEntries.Add(poEntry); }
        public void AddBasalProgramEntries(global::System.Collections.Generic.IEnumerable<cBasalProgramEntry> poEntries)
        {
            foreach (cBasalProgramEntry entry in poEntries)
            {
                moBasalProgramEntries.Add(entry);
            }
        }
        /// <summary>
        /// Orders entries by LocalTime alone, so rates play no part; a null entry throws here.
        /// </summary>
        private class cBasalProgramEntryComparison : global::System.Collections.Generic.IComparer<cBasalProgramEntry>
        {
            public int Compare(cBasalProgramEntry x, cBasalProgramEntry y)
            {
                return x.Time.CompareTo(y.Time);
            }
        }
    }
    public class cBasalProgramEntry
    {
        public cBasalProgramEntry() { }
        /// <summary>
        /// LocalTime throws ArgumentOutOfRangeException for hours outside 0-23 or minutes outside
        /// 0-59; this overload leaves UnitsPerHourB at 0.
        /// </summary>
        public cBasalProgramEntry(int piHour, int piMinute, decimal pdValue)
        {
            Time = new global::NodaTime.LocalTime(piHour, piMinute);
            UnitsPerHour = pdValue;
        }
        public cBasalProgramEntry(int piHour, int piMinute, decimal pdValueA, decimal pdValueB)
        {
            Time = new global::NodaTime.LocalTime(piHour, piMinute);
            UnitsPerHour = pdValueA;
            UnitsPerHourB = pdValueB;
        }
        public global::NodaTime.LocalTime Time { get; set; }
        public decimal UnitsPerHour { get; set; }
        public decimal UnitsPerHourB { get; set; }
    }
    public class cBasalSettings
    {
        public cBasalSettings() { }
        public decimal MaximumBasalRate { get; set; }
        public int ActiveBasalProgram { get; set; }
        /// <summary>
        /// "#.##" rounds to at most two decimals and drops trailing zeros in the current culture,
        /// so 1.50 gives "1.5" and 2.346 gives "2.35"; a zero rate prints no digits, leaving only
        /// the space and the translated unit text.
        /// </summary>
        public string MaximumBasalRateDisplay { get { return MaximumBasalRate.ToString("#.##") + " " + global::Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetString("UnitsPerHour"); } }
        public string TemporaryBasalRateDisplay { get { return "%"; } }
        public string ActiveBasalProgramDisplay { get { return ActiveBasalProgram.ToString(); } }
    }
    public class cBolusCalculatorEntry
    {
        public string TimeRange { get; set; }
        public string Value { get; set; }
        public cBolusCalculatorEntry(string ptTimeRange, string ptValue)
        {
            TimeRange = ptTimeRange;
            Value = ptValue;
        }
    }
    /// <summary>
    /// Autofac module whose Load registers nothing, so adding it to a container builder leaves the
    /// registrations unchanged.
    /// </summary>
    public class cClientEntitiesModule : global::Autofac.Module
    {
        public cClientEntitiesModule() { }
        protected override void Load(global::Autofac.ContainerBuilder pBuilder) { }
    }
    /// <summary>
    /// Device record whose setters each pass SetProperty a property expression, the backing field
    /// and the new value.
    /// </summary>
    public class cDevice : global::Valrolin.mylife.Client.Entities.EntityBase.cEntityViewModelBase
    {
        private global::System.Guid moDeviceId;
        private int miDeviceTypeId;
        private string mtSerialNumber;
        private global::System.Guid moMappedPatientId;
        private string mtVersion;
        private string mtPumpBaseServiceVersion;
        private string mtSettingsServiceVersion;
        private string mtHistoryServiceVersion;
        private global::System.Nullable<global::System.Guid> moLastDeviceImportId;
        private bool mbActive;
        public cDevice() { }
        public global::System.Guid DeviceId { get { return moDeviceId; } set { SetProperty<global::System.Guid>(() => DeviceId, ref moDeviceId, value, true); } }
        public int DeviceTypeId { get { return miDeviceTypeId; } set { SetProperty<int>(() => DeviceTypeId, ref miDeviceTypeId, value, true); } }
        public string SerialNumber { get { return mtSerialNumber; } set { SetProperty<string>(() => SerialNumber, ref mtSerialNumber, value, true); } }
        public global::System.Guid MappedPatientId { get { return moMappedPatientId; } set { SetProperty<global::System.Guid>(() => MappedPatientId, ref moMappedPatientId, value, true); } }
        public bool Active { get { return mbActive; } set { SetProperty<bool>(() => Active, ref mbActive, value, true); } }
        public string Version { get { return mtVersion; } set { SetProperty<string>(() => Version, ref mtVersion, value, true); } }
        public string PumpBaseServiceVersion { get { return mtPumpBaseServiceVersion; } set { SetProperty<string>(() => PumpBaseServiceVersion, ref mtPumpBaseServiceVersion, value, true); } }
        public string SettingsServiceVersion { get { return mtSettingsServiceVersion; } set { SetProperty<string>(() => SettingsServiceVersion, ref mtSettingsServiceVersion, value, true); } }
        public string HistoryServiceVersion { get { return mtHistoryServiceVersion; } set { SetProperty<string>(() => HistoryServiceVersion, ref mtHistoryServiceVersion, value, true); } }
        public global::System.Nullable<global::System.Guid> LastDeviceImportId { get { return moLastDeviceImportId; } set { SetProperty<global::System.Nullable<global::System.Guid>>(() => LastDeviceImportId, ref moLastDeviceImportId, value, true); } }
        /// <summary>
        /// Writes backing fields directly, bypassing SetProperty, and copies only DeviceId,
        /// DeviceTypeId, SerialNumber, Active and Version; the mapped patient, the service versions
        /// and the last import id keep their current values. A null source throws.
        /// </summary>
        public void CopyPropertiesFrom(cDevice poDevice)
        {
            moDeviceId = poDevice.DeviceId;
            miDeviceTypeId = poDevice.DeviceTypeId;
            mtSerialNumber = poDevice.SerialNumber;
            mbActive = poDevice.Active;
            mtVersion = poDevice.Version;
        }
    }
    public static class cDeviceImportHelper
    {
        /// <summary>
        /// Maps a version string to a pump generation by regular expression; null always gives
        /// Unknown, because the empty-string shortcut sits inside the null check.
        /// </summary>
        public static global::Valrolin.mylife.Core.Common.eQuarovoPumpVersion ConvertMasterSoftwareVersion(string ptVersion, bool pbReturn11IfEmpty)
        {
            if (ptVersion != null)
            {
                // Matches one ASCII letter, then "01.00" or "01.01", a dot and two digits, e.g.
                // "A01.01.23". With pbReturn11IfEmpty an empty string also maps here; otherwise an
                // empty string falls through to Unknown.
                if (global::System.Text.RegularExpressions.Regex.IsMatch(ptVersion, "^[a-zA-Z]01\\.0[01]\\.[0-9][0-9]$") || (pbReturn11IfEmpty && string.IsNullOrEmpty(ptVersion)))
                {
                    return global::Valrolin.mylife.Core.Common.eQuarovoPumpVersion.QuarovoPump;
                }
                // Matches v, V, x or X, then 0, 6 or 9, then 2-4, then ".dd.dd", e.g. "v62.10.05".
                // No string can match two of the patterns, so their order does not change the
                // result.
                if (global::System.Text.RegularExpressions.Regex.IsMatch(ptVersion, "^[vVxX][069][2-4]\\.\\d\\d\\.\\d\\d$"))
                {
                    return global::Valrolin.mylife.Core.Common.eQuarovoPumpVersion.QuarovoPump15;
                }
                // Same shape with 5 as the third character, e.g. "x95.00.01".
                if (global::System.Text.RegularExpressions.Regex.IsMatch(ptVersion, "^[vVxX][069][5]\\.\\d\\d\\.\\d\\d$"))
                {
                    return global::Valrolin.mylife.Core.Common.eQuarovoPumpVersion.QuarovoPumpDose;
                }
            }
            return global::Valrolin.mylife.Core.Common.eQuarovoPumpVersion.Unknown;
        }
    }
    public class cDeviceType : global::Valrolin.mylife.Client.Entities.IGenericTypeDefinition
    {
        public cDeviceType() { }
        public int DeviceTypeId { get; set; }
        public string SIDiaryDeviceTypeMappingId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        /// <summary>
        /// GetId returns DeviceTypeId, the key that cGenericTypeCollection stores this type under.
        /// </summary>
        public int GetId() { return DeviceTypeId; }
    }
    /// <summary>
    /// Lookup of type definitions by the id each returns from GetId, built once from a list.
    /// </summary>
    public class cGenericTypeCollection<T>
    where T : global::Valrolin.mylife.Client.Entities.IGenericTypeDefinition
    {
        private readonly global::System.Collections.Generic.Dictionary<int, T> mhDeviceTypes;
        public cGenericTypeCollection(global::System.Collections.Generic.List<T> poTypeDefinitionList)
        {
            mhDeviceTypes = new global::System.Collections.Generic.Dictionary<int, T>();
            // A null list throws here, outside the try, while failures for single items below are
            // only logged.
            foreach (T typeDefinition in poTypeDefinitionList)
            {
                try
                {
                    // A duplicate id makes Dictionary.Add throw ArgumentException, which is
                    // logged, and the first definition with that id is kept; a null element fails
                    // on GetId and is logged in the same way.
                    mhDeviceTypes.Add(typeDefinition.GetId(), typeDefinition);
                }
                catch (global::System.Exception ex)
                {
                    global::Valrolin.mylife.Core.Logging.aLogger.LogException(this, ex);
                }
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for an id that is not in the collection.
        /// </summary>
        public T this[int piTypeDefinitionId] { get { return mhDeviceTypes[piTypeDefinitionId]; } }
        /// <summary>
        /// Builds a new list on each call, so changing it does not affect the lookup; its order is
        /// the dictionary's enumeration order.
        /// </summary>
        public global::System.Collections.Generic.List<T> TypeDefinitions { get { return global::System.Linq.Enumerable.ToList(mhDeviceTypes.Values); } }
    }
    /// <summary>
    /// Event type definition whose setters go through SetProperty; GetId returns the backing field
    /// of Id so that cGenericTypeCollection can key it.
    /// </summary>
    public class cEventType : global::Valrolin.mylife.Client.Entities.EntityBase.cEntityViewModelBase, global::Valrolin.mylife.Client.Entities.IGenericTypeDefinition
    {
        // Ids of the event types of the earlier type list that the reports still ask for; none is
        // stored: each stands for the stored ids of its kind (cManufacturerEventTypes.GetStoredEventTypes).
        public const int BloodGlucose = 101;
        public const int InsulinBolus = 102;
        public const int InsulinManualBolus = 103;
        public const int NutritionCarbohydrates = 104;
        public const int Exercise_old = 105;
        public const int BolusAndBasalRate = 106;
        public const int BolusAndBasalRatePump = 107;
        private bool mbIsUserDefined;
        private global::Valrolin.mylife.Core.Common.eEventValueType meValueType;
        private int miId;
        private global::System.Collections.Generic.List<string> moValueList;
        private string mtDescription;
        private string mtDescriptionLabel;
        private string mtIconTempFilePath;
        private string mtMaxValue;
        private string mtMinValue;
        private string mtUnit;
        public cEventType() { }
        /// <summary>
        /// Each value is assigned through its property setter, so every assignment goes through
        /// SetProperty.
        /// </summary>
        public cEventType(int id, bool isUserDefined, global::Valrolin.mylife.Core.Common.eEventValueType valueType, string unit, string description, string descriptionLabel, global::System.Collections.Generic.List<string> valueList, string iconTempFilePath)
        {
            Id = id;
            IsUserDefined = isUserDefined;
            ValueType = valueType;
            Unit = unit;
            Description = description;
            DescriptionLabel = descriptionLabel;
            // The list is copied, so later changes to the caller's list are not seen; a null
            // valueList throws ArgumentNullException.
            ValueList = new global::System.Collections.Generic.List<string>(valueList);
            IconTempFilePath = iconTempFilePath;
        }
        public string Description { get { return mtDescription; } set { SetProperty<string>(() => Description, ref mtDescription, value, true); } }
        public string DescriptionLabel { get { return mtDescriptionLabel; } set { SetProperty<string>(() => DescriptionLabel, ref mtDescriptionLabel, value, true); } }
        /// <summary>
        /// True only when the value type allows range constraints and MaxValue passes
        /// IsValidConstraintValue for that type; the Min property below does the same check with
        /// MinValue.
        /// </summary>
        public bool HasMaxValueRangeConstraint { get { return global::Valrolin.mylife.Core.Common.cEventValueTypeExtensions.IsRangeConstraintCapable(meValueType) && RangeConstraintIsSet(MaxValue); } }
        public bool HasMinValueRangeConstraint { get { return global::Valrolin.mylife.Core.Common.cEventValueTypeExtensions.IsRangeConstraintCapable(meValueType) && RangeConstraintIsSet(MinValue); } }
        public string IconTempFilePath { get { return mtIconTempFilePath; } set { SetProperty<string>(() => IconTempFilePath, ref mtIconTempFilePath, value, true); } }
        public int Id { get { return miId; } set { SetProperty<int>(() => Id, ref miId, value, true); } }
        public bool IsUserDefined { get { return mbIsUserDefined; } set { SetProperty<bool>(() => IsUserDefined, ref mbIsUserDefined, value, true); } }
        public string MaxValue { get { return mtMaxValue; } set { SetProperty<string>(() => MaxValue, ref mtMaxValue, value, true); } }
        public string MinValue { get { return mtMinValue; } set { SetProperty<string>(() => MinValue, ref mtMinValue, value, true); } }
        public string Unit { get { return mtUnit; } set { SetProperty<string>(() => Unit, ref mtUnit, value, true); } }
        public global::System.Collections.Generic.List<string> ValueList { get { return moValueList; } set { SetProperty<global::System.Collections.Generic.List<string>>(() => ValueList, ref moValueList, value, true); } }
        public global::Valrolin.mylife.Core.Common.eEventValueType ValueType { get { return meValueType; } set { SetProperty<global::Valrolin.mylife.Core.Common.eEventValueType>(() => ValueType, ref meValueType, value, true); } }
        public string ValueTypeAsText { get { return global::Valrolin.mylife.Core.Common.cEventValueTypeExtensions.GetTranslation(ValueType); } }
        public int GetId() { return miId; }
        private bool RangeConstraintIsSet(string valueToTest)
        {
            return global::Valrolin.mylife.Core.Common.cEventValueTypeExtensions.IsValidConstraintValue(meValueType, valueToTest);
        }
    }
}
