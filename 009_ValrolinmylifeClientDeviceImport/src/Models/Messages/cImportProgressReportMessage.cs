namespace Valrolin.mylife.Client.DeviceImport.Models.Messages
{
   using GalaSoft.MvvmLight.Messaging;

   using Valrolin.mylife.Client.Entities;

   /// <summary>
   ///    Represents a message with information about a device import progress process.
   /// </summary>
   public class cImportProgressReportMessage
   {
      /// <summary>
      ///    A label to be presented to the user. This label should be represented
      ///    near to the process value representation.
      /// </summary>
      /// <value>The label.</value>
      public string LabelToDisplay { get; set; }

      /// <summary>
      ///    Gets or sets the process percentage value.
      /// </summary>
      /// <value>The progress percentage n.</value>
      public double Value { get; set; }

      /// <summary>
      /// Gets or sets the connected device.
      /// </summary>
      /// <value>
      /// The connected device.
      /// </value>
      public string ConnectedDevice { get; set; }
   }
}
