namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using Valrolin.mylife.Client.Entities;

   /// <summary>
   ///    Represents a collection of device import entry related transfer data.
   /// </summary>
   public struct sDeviceImportDataValue
   {
      /// <summary>
      /// Gets or sets the value.
      /// </summary>
      /// <value>
      /// The value.
      /// </value>
      public object Value { get; set; }
      /// <summary>
      /// Gets or sets the event type id.
      /// </summary>
      /// <value>
      /// The event type id.
      /// </value>
      public int EventTypeId { get; set; }

      /// <summary>
      /// Gets or sets the type of the bg value.
      /// </summary>
      /// <value>
      /// The type of the bg value.
      /// </value>
      public int BgValueType { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is manual.
      /// </summary>
      /// <value>
      /// <c>true</c> if this instance is manual; otherwise, <c>false</c>.
      /// </value>
      public bool IsManual { get; set; }

      /// <summary>
      /// Gets or sets information from device.
      /// </summary>
      /// <value>
      /// The information from device.
      /// </value>
      public string InformationFromDevice { get; set; }

      /// <summary>
      /// Gets markers of a sensor entry.
      /// </summary>
      /// <value>
      /// A combined string of the markers.
      /// </value>
      public string Markers { get; set; }

      /// <summary>
      ///    Indicates if <see cref="InformationFromDevice" /> is encoded and must be translated in a way so that they can be
      ///    presented to the user in an user friendly way.
      /// </summary>
      /// <value><c>true</c> if [information from device encoded]; otherwise, <c>false</c>.</value>
      public bool IsInformationFromDeviceEncoded { get; set; }

      /// <summary>
      /// Encoded information always has a null Value, so ValueAsText returns empty for such entries
      /// and the text must be translated elsewhere.
      /// </summary>
      public static sDeviceImportDataValue FromEncodedInformation(
         int piEventTypeId,
         string ptInformationFromDevice,
         string ptMarkers = null)
      {
         return new sDeviceImportDataValue
         {
            EventTypeId = piEventTypeId,
            InformationFromDevice = ptInformationFromDevice,
            Markers = ptMarkers,
            IsInformationFromDeviceEncoded = true,
            Value = null,
            IsManual = false
         };
      }

      /// <summary>
      /// Information and markers are empty strings rather than null, so consumers can concatenate
      /// them without a check.
      /// </summary>
      public static sDeviceImportDataValue FromValue(int piEventTypeId, object poValue)
      {
         return FromNonEncoded(piEventTypeId, poValue, string.Empty, string.Empty);
      }

      /// <summary>
      /// Value stays null here, so ValueAsText is empty and the device text is shown through
      /// UnEncodedInformationFromDevice.
      /// </summary>
      public static sDeviceImportDataValue FromDeviceInformation(int piEventTypeId, string ptValue)
      {
         return FromNonEncoded(piEventTypeId, null, ptValue, "");
      }

      /// <summary>
      /// IsManual defaults to false; only this factory can set it, as the other three always leave
      /// it false.
      /// </summary>
      public static sDeviceImportDataValue FromNonEncoded(
         int piEventTypeId,
         object poValue,
         string ptInformationFromDevice,
         string ptMarkers,
         bool pbIsManual = false)
      {
         return new sDeviceImportDataValue
         {
            EventTypeId = piEventTypeId,
            InformationFromDevice = ptInformationFromDevice,
            Markers = ptMarkers,
            IsInformationFromDeviceEncoded = false,
            Value = poValue,
            IsManual = pbIsManual
         };
      }
   }
}
