namespace Valrolin.mylife.Client.DeviceImport.Models
{
   /// <summary>
   ///    Indicates the kind of device import.
   /// </summary>
   public enum eImportKind
   {
      /// <summary>
      /// Selects the pump readout path or the blood glucose meter path.
      /// </summary>
      QuarovoPump, OtherDevices
   }
}
