namespace Valrolin.mylife.Client.DeviceImport.Exceptions
{
   using System;

   /// <summary>
   ///    Represents an import driver error.
   /// </summary>
   public class cErrorExecutingDeviceImportDriver : Exception
   {
      /// <summary>
      /// Carries no message or inner exception; only the type signals the failure.
      /// </summary>
      public cErrorExecutingDeviceImportDriver()
      {
      }
   }
}
