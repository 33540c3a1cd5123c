namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using System;

   /// <summary>
   /// Provides a mechanism to publish the import state.
   /// </summary>
   public interface iDeviceImportStateNotifier
   {
      /// <summary>
      /// Occurs when the import state has changed.
      /// </summary>
      event EventHandler ImportStateChangedEvent;

      /// <summary>
      /// Gets or sets the status of the device import process
      /// </summary>
      /// <value>
      /// The state of the device import process.
      /// </value>
      eImportState CurrentImportState { get; set; }

      /// <summary>
      ///    Gets the device import data processor.
      /// </summary>
      /// <value>The device import data processor.</value>
      cDeviceImportDataProcessor DeviceImportDataProcessor { get; set; }
   }
}
