namespace Valrolin.mylife.Client.DeviceImport.Exceptions
{
   using System;

   /// <summary>
   ///    Exception used to indicate an unknown device (excluded subtypes).
   /// </summary>
   public class cUnknownDeviceException : Exception
   {
      /// <summary>
      /// The message is passed to the base Exception unchanged.
      /// </summary>
      public cUnknownDeviceException(string ptMessage)
         : base(ptMessage)
      {
      }
   }
}
