namespace Valrolin.mylife.Client.DeviceImport.Models.Messages
{
   /// <summary>
   /// Announces a pump found during discovery; the serial number is an int here, while the UI
   /// action event carries it as a string.
   /// </summary>
   public class cQuarovoPumpDiscoveryMessage
   {
      public cQuarovoPumpDiscoveryMessage(string ptDeviceMacAddress, int piDeviceSerialNumber)
      {
         DeviceMacAddress = ptDeviceMacAddress;
         DeviceSerialNumber = piDeviceSerialNumber;
      }

      /// <summary>
      /// Gets or sets the device mac address.
      /// </summary>
      public string DeviceMacAddress { get; set; }

      /// <summary>
      /// Gets or sets the device serial no.
      /// </summary>
      public int DeviceSerialNumber { get; set; }
   }
}
