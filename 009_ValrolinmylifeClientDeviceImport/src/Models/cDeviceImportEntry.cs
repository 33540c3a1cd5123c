namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using System.Linq.Expressions;

   using GalaSoft.MvvmLight;

   using NodaTime;

   using Valrolin.mylife.Client.Entities;
   using Valrolin.mylife.Client.Services;
   using Valrolin.mylife.Core.Common;
   using Valrolin.mylife.Core.Common.Tools;

   /// <summary>
   ///    Represents a device import entry. (Datarow)
   /// </summary>
   public abstract class cDeviceImportEntry : ViewModelBase
   {
      /// <summary>
      ///    Contains the formatting information.
      /// </summary>
      protected readonly iFormatting moFormatting;

      private readonly cDateTimeService moDateTimeService;

      private readonly cGenericTypeCollection<cEventType> moEventTypes;

      private bool mbUseSuggestedDateTimeValue;

      private Instant mdtSuggestedDateTime;

      private string mtDateAndTimeOfEvent;

      private string mtSuggestedDateTimeAsText;

      private Instant mdtEventDateTime;

      private GetDeviceImportDataValue moGetDeviceImportDataValue;

      /// <summary>
      /// The first access to any of these delegate-backed properties fixes the data value for the
      /// life of the entry.
      /// </summary>
      public string Markers => moGetDeviceImportDataValue().Markers;

      /// <summary>
      ///    Initialisiert eine neue Instanz der <see cref="cDeviceImportEntry" /> Klasse.
      /// </summary>
      /// <param name="poDateTimeService">The service to use for datetime conversions in the actual context.</param>
      /// <param name="poFormatting">The information to format the data properly.</param>
      /// <param name="poEvenTypes">The container for event type information.</param>
      public cDeviceImportEntry(
         cDateTimeService poDateTimeService,
         iFormatting poFormatting,
         cGenericTypeCollection<cEventType> poEvenTypes)
      {
         moDateTimeService = poDateTimeService;
         moFormatting = poFormatting;
         moEventTypes = poEvenTypes;

         // The first call runs GetEntryDataValue once, then swaps the delegate for one returning
         // the cached struct, so later reads never call the abstract method again. Calling it
         // here, inside the constructor, would invoke the override before the derived constructor
         // has run.
         moGetDeviceImportDataValue = () =>
         {
            // This is deferred until the first property read, so derived fields set in the
            // subclass constructor are already in place.
            var loDeviceImportDataValue = GetEntryDataValue();
            moGetDeviceImportDataValue = () => loDeviceImportDataValue;
            return moGetDeviceImportDataValue();
         };
      }

      /// <summary>
      ///    Gets the datetime as a string with default formatting for short date and time in one string
      ///    representation.
      /// </summary>
      /// <value>The date and time of event.</value>
      public string DateAndTimeOfEvent
      {
         get => mtDateAndTimeOfEvent;
         set => Set(() => DateAndTimeOfEvent, ref mtDateAndTimeOfEvent, value);
      }

      /// <summary>
      ///     Gets the event date time.
      ///     This property must sound awful, because one might think, that it will only "get" an event date
      ///     time. But the set implementation will set not only the event date time, it also updates
      ///     dependend information!
      /// </summary>
      /// <value>The event date time.</value>
      public Instant EventDateTime
      {
         get => mdtEventDateTime;
         set
         {
            // The field is written directly and raises no change notification of its own; only
            // DateAndTimeOfEvent notifies, through its Set call.
            mdtEventDateTime = value;
            var ltDateTimeLocal = moDateTimeService.GetAsLocalDateTime(mdtEventDateTime);
            // The text is rebuilt from the local date time, so it always follows EventDateTime and
            // is overwritten on every assignment.
            DateAndTimeOfEvent = moFormatting.GetShortDateAndTime(ltDateTimeLocal, " ");
         }
      }

      public bool IsInformationFromDeviceEncoded => moGetDeviceImportDataValue().IsInformationFromDeviceEncoded;

      /// <summary>
      ///    Gets information from connected device, if its unencoded since if its encoded it must be translated in a
      ///    user friendly way.
      /// </summary>
      /// <value>The unencoded information from device.</value>
      public string UnEncodedInformationFromDevice =>
         IsInformationFromDeviceEncoded
            ? string.Empty
            : InformationFromDevice;

      /// <summary>
      ///    Gets information from connected device.
      /// </summary>
      public string InformationFromDevice => moGetDeviceImportDataValue().InformationFromDevice;

      /// <summary>
      ///    Gets the date (day) of imported device entry as local date variant.
      /// </summary>
      /// <value>The date of imported device entry as local date variant.</value>
      public LocalDate EventDateTimeAsLocalTime => moDateTimeService.GetAsLocalDateTime(EventDateTime).Date;

      /// <summary>
      ///    Gets the time (day daytime) of imported device entry as local date variant.
      /// </summary>
      /// <value>The time of imported device entry as local time variant.</value>
      public LocalTime EventDateAsLocalTime => moDateTimeService.GetAsLocalDateTime(EventDateTime).TimeOfDay;

      /// <summary>
      /// These plain auto properties raise no change notification, so the UI only sees new values
      /// when it reads them again.
      /// </summary>
      public LocalDate DateAfterChange { get; set; }

      public LocalTime TimeAfterChange { get; set; }

      public int EventTypeId => moGetDeviceImportDataValue().EventTypeId;

      /// <summary>
      ///    Gets the full file path and (temporary) icon file name to present the event type image in UI.
      /// </summary>
      /// <value>The image file path and name.</value>
      public string IconFilePath => moEventTypes[EventTypeId].IconTempFilePath;

      /// <summary>
      ///    SuggestedDateAsLocalDate must be mapped from Import.SuggestedDateTime to support wpf binding it directly cause
      ///    wpf does not support binding to object properties directly
      /// </summary>
      public LocalDate SuggestedDateAsLocalDate { get; set; }

      /// <summary>
      ///    SuggestedDateAsLocalDate must be mapped from Import.SuggestedDateTime to support wpf binding it directly cause
      ///    wpf does not support binding to object properties directly
      /// </summary>
      public LocalTime SuggestedTimeAsLocalTime { get; set; }

      /// <summary>
      ///    Gets the event description label.
      ///    Example: Sensor missing.
      /// </summary>
      /// <value>The event description as or saved in data context.</value>
      public string EventDescriptionLabel => moEventTypes[EventTypeId].DescriptionLabel;



      /// <summary>
      ///    Gets or sets the suggested date time from device.
      ///    The suggested date time is the date time, that the device calculates.
      /// </summary>
      /// <value>The suggested date time.</value>
      public Instant SuggestedDateTime
      {
         get => mdtSuggestedDateTime;
         set
         {
            // Set raises a notification only if the instant differs, but the derived date, time
            // and text below are recomputed on every assignment.
            Set(() => SuggestedDateTime, ref mdtSuggestedDateTime, value);
            LocalDateTime loDateTime = moDateTimeService.GetAsLocalDateTime(mdtSuggestedDateTime);
            // The date and time parts receive no notification; only SuggestedDateTimeAsText
            // notifies, through its private setter.
            SuggestedDateAsLocalDate = loDateTime.Date;
            SuggestedTimeAsLocalTime = loDateTime.TimeOfDay;
            SuggestedDateTimeAsText = moFormatting.GetShortDateAndTime(loDateTime, " ");
         }
      }

      /// <summary>
      ///    Gets or sets the suggested date time as text.
      /// </summary>
      /// <value>The suggested date time as text.</value>
      public string SuggestedDateTimeAsText
      {
         get => mtSuggestedDateTimeAsText;
         private set => Set(() => SuggestedDateTimeAsText, ref mtSuggestedDateTimeAsText, value);
      }

      /// <summary>
      ///    Gets or sets a value indicating whether to use suggested date time for import.
      /// </summary>
      /// <value><c>true</c> if to use suggested date time; otherwise, <c>false</c>.</value>
      public bool UseSuggestedDateTimeValue
      {
         get => mbUseSuggestedDateTimeValue;
         set => Set(() => UseSuggestedDateTimeValue, ref mbUseSuggestedDateTimeValue, value);
      }

      /// <summary>
      ///    Gets the event value as text representation.
      ///    This representation is a string, regardless the contained value. So even a numeric (decimal) value is represented as
      ///    text.
      ///    Also since it's a string, no formatting occur.
      /// </summary>
      /// <value>The event value as text representation.</value>
      public string ValueAsText
      {
         get
         {
            sDeviceImportDataValue loDeviceImportDataValue = moGetDeviceImportDataValue();

            // A null Value, as produced for encoded device information, yields an empty string
            // rather than an exception.
            if (loDeviceImportDataValue.Value == null)
            {
               return string.Empty;
            }

            // The event type decides how Value is cast, so a blood glucose type must carry an
            // sBloodGlucose and a decimal type must carry a decimal, or the cast throws.
            if (cManufacturerEventTypes.IsBgValueEventType(EventTypeId))
            {
               var lBgValue = (sBloodGlucose)loDeviceImportDataValue.Value;
               decimal lInPreferredUnits =
                  moFormatting.GetBloodGlucoseInPreferredUnits(lBgValue);
               return moFormatting.GetFormattedDecimal(lInPreferredUnits);
            }

            if (cManufacturerEventTypes.IsDecimalValueEventType(EventTypeId))
            {
               return moFormatting.GetFormattedDecimal((decimal)loDeviceImportDataValue.Value);
            }

            // Only if neither numeric type matches is a string Value passed through unformatted;
            // any other type gives an empty string.
            if (loDeviceImportDataValue.Value is string)
            {
               return (string)loDeviceImportDataValue.Value;
            }

            return string.Empty;
         }
      }

      public object Value => moGetDeviceImportDataValue().Value;

      /// <summary>
      /// Called at most once per instance, lazily, through the cached delegate.
      /// </summary>
      public abstract sDeviceImportDataValue GetEntryDataValue();

      public abstract uint IndexOnDevice { get; }

      public abstract bool NotForIOB { get; set; }

      public abstract bool IsRunning { get; }

      private delegate sDeviceImportDataValue GetDeviceImportDataValue();
   }
}
