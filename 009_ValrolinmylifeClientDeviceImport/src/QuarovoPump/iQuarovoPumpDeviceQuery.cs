namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
   /// <summary>
   ///    APIs for a QuarovoPump device import process.
   /// </summary>
   public interface iQuarovoPumpDeviceQuery
   {
      /// <summary>
      ///    Starts the device import query.
      /// </summary>
      /// <returns><c>true</c> if import query started successfully, otherwise <c>false</c>.</returns>
      bool StartDeviceQuery();

      /// <summary>
      ///    Stops the device query.
      /// </summary>
      void StopDeviceQuery();
   }
}
