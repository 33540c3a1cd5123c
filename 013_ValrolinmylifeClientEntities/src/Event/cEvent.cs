/*
 * Base class for logbook events. It holds the data every event shares as properties whose setters
 * go through SetProperty from cEntityViewModelBase, passing an expression that names the property
 * and a ref to its backing field. It offers a case-insensitive text search over the device
 * information and the user comment, which both CanBeMatchedBy and GetMatchingFields run through
 * MatchesBy. It also declares virtual value and formatting hooks that subclasses override to
 * render their own payload.
 */
using GalaSoft.MvvmLight;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// The base versions of GetValueAsText, GetValueAsDecimal and GetFormattedInformationFromDevice
    /// return empty text, zero or the raw device text, so a subclass without a numeric value can
    /// leave them alone.
    /// </summary>
    public abstract class cEvent : cEntityViewModelBase
    {
        #region Fields ============================================================================
        private Instant moEventDateTime;
        private Instant moLastEditTimeStamp;
        private Guid moEventId;
        private bool mbEventSourceIsManualEntry;
        private int miEventTypeId;
        private string mtInformationFromDevice;
        private Guid mtPatientId;
        private string mtUserComment;
        private string mtMarker;
        private bool mbDeleted;
        private bool mbIsRunning;
        private bool mbNotForIOB;
        private Guid? moDeviceId;
        private uint? miIndexOnDevice;
        #endregion Fields

        #region Properties ========================================================================
        /// <summary>
        /// Instant is a NodaTime point on the global timeline with no time zone attached, so
        /// conversion to local time is left to the display code.
        /// </summary>
        public Instant EventDateTime { get => moEventDateTime; set => SetProperty(() => EventDateTime, ref moEventDateTime, value); }
        public Instant LastEditTimeStamp { get => moLastEditTimeStamp; set => SetProperty(() => LastEditTimeStamp, ref moLastEditTimeStamp, value); }
        public Guid EventId { get => moEventId; set => SetProperty(() => EventId, ref moEventId, value); }
        public bool EventSourceIsManualEntry { get => mbEventSourceIsManualEntry; set => SetProperty(() => EventSourceIsManualEntry, ref mbEventSourceIsManualEntry, value); }
        public int EventTypeId { get => miEventTypeId; set => SetProperty(() => EventTypeId, ref miEventTypeId, value); }
        public string InformationFromDevice { get => mtInformationFromDevice; set => SetProperty(() => InformationFromDevice, ref mtInformationFromDevice, value); }
        public Guid PatientId { get => mtPatientId; set => SetProperty(() => PatientId, ref mtPatientId, value); }
        public string UserComment { get => mtUserComment; set => SetProperty(() => UserComment, ref mtUserComment, value); }
        public string Marker { get => mtMarker; set => SetProperty(() => Marker, ref mtMarker, value); }
        public bool Deleted { get => mbDeleted; set => SetProperty(() => Deleted, ref mbDeleted, value); }
        public bool IsRunning { get => mbIsRunning; set => SetProperty(() => IsRunning, ref mbIsRunning, value); }
        public bool NotForIOB { get => mbNotForIOB; set => SetProperty(() => NotForIOB, ref mbNotForIOB, value); }
        public Guid? DeviceId { get => moDeviceId; set => SetProperty(() => DeviceId, ref moDeviceId, value); }
        public uint? IndexOnDevice { get => miIndexOnDevice; set => SetProperty(() => IndexOnDevice, ref miIndexOnDevice, value); }
        #endregion Properties
        #region Methods ===========================================================================
        /// <summary>
        /// True if either searchable field contains the term; the user comment is only checked when
        /// the device information does not match.
        /// </summary>
        public bool CanBeMatchedBy(string ptSearchTerm)
        {
            return MatchesBy(InformationFromDevice, ptSearchTerm)
                || MatchesBy(UserComment, ptSearchTerm);
        }

        /// <summary>
        /// Keys are translated field labels and values are the full field text, e.g. term "walk"
        /// with a null device information and comment "Evening walk" gives one entry, the "Notes"
        /// label mapped to "Evening walk".
        /// </summary>
        public Dictionary<string, string> GetMatchingFields(string ptSearchTerm)
        {
            var roMatchingFields = new Dictionary<string, string>();

            if (MatchesBy(InformationFromDevice, ptSearchTerm))
            {
                roMatchingFields.Add(MylifeTranslationDesigner.GetString("Information"), InformationFromDevice);
            }

            if (MatchesBy(UserComment, ptSearchTerm))
            {
                roMatchingFields.Add(MylifeTranslationDesigner.GetString("Notes"), UserComment);
            }

            return roMatchingFields;
        }

        public virtual string GetValueAsText(iFormatting poFormatting)
        {
            return string.Empty;
        }

        public virtual decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return 0;
        }

        /// <summary>
        /// A null field never matches. The substring test ignores case under the invariant culture,
        /// so an empty term matches any non-null field because IndexOf returns 0, and a null term
        /// makes IndexOf throw.
        /// </summary>
        private bool MatchesBy(string ptFieldValue, string ptSearchTerm)
        {
            if (ptFieldValue == null)
            {
                return false;
            }

            return ptFieldValue.IndexOf(ptSearchTerm, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public virtual string GetFormattedInformationFromDevice()
        {
            return InformationFromDevice;
        }

        /// <summary>
        /// Ignores the unit and defers to the parameterless overload, so a subclass that overrides
        /// only that overload changes both.
        /// </summary>
        public virtual string GetFormattedInformationFromDevice(eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            return GetFormattedInformationFromDevice();
        }

        /// <summary>
        /// Events that are still running are hidden from the logbook unless a subclass overrides
        /// this.
        /// </summary>
        public virtual bool IsInvisibleForLogBook()
        {
            return mbIsRunning;
        }
        #endregion Methods
    }
}
