namespace Valrolin.mylife.Client.DeviceImport
{
   /// <summary>
   /// Indicates in what step the device readout process is.
   /// </summary>
   public enum eDeviceReadoutStep
   {
      NotConnected,
      /// <summary>
      /// The connecting
      /// </summary>
      Connecting,
      /// <summary>
      /// The disconnecting
      /// </summary>
      Disconnecting,
      /// <summary>
      /// The reading versions
      /// </summary>
      ReadingVersions,
      /// <summary>
      /// The getting pairing key
      /// </summary>
      GettingPairingKey,
      /// <summary>
      /// The authorizing
      /// </summary>
      Authorizing,
      /// <summary>
      /// The getting serial no
      /// </summary>
      GettingSerialNo,
      /// <summary>
      /// Reading basal program
      /// </summary>
      ReadBasalProgram,
      /// <summary>
      /// Reading the events.
      /// </summary>
      ReadEvents,
      /// <summary>
      /// Reading device alerts
      /// </summary>
      ReadAlerts,
      /// <summary>
      /// Reading system entries
      /// </summary>
      ReadSystemEntries,
      /// <summary>
      /// Reading the data
      /// </summary>
      ReadingData,
   }
}
