namespace Valrolin.mylife.Client.DeviceImport.Models
{
   /// <summary>
   ///    Represents the information needed to host a device driver window.
   /// </summary>
   public class cDorbetiaDriverHostWindowEventArgs
   {
      /// <summary>
      ///    Gets or sets the handle of the panel hosting the driver.
      /// </summary>
      public long DriverHostPanelHandle { get; set; }

      /// <summary>
      ///    Gets or sets a value indicating whether a driver host window is needed.
      /// </summary>
      public bool DriverHostWindowNeeded { get; set; }
   }
}
