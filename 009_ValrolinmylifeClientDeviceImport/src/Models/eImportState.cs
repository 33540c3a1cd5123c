namespace Valrolin.mylife.Client.DeviceImport.Models
{
   /// <summary>
   /// Indicates in which state the import process is.
   /// </summary>
   public enum eImportState
   {
      /// <summary>
      ///    Indicates that the import process was initialized and now is waiting for the user
      ///    select the patient to import data to.
      /// </summary>
      None,

      /// <summary>
      ///    Indicates, that the import process is running.
      /// </summary>
      Importing,

      /// <summary>
      /// Indicates, that the import process is preparing for reading and checking data
      /// </summary>
      InitializeReadingData,

      /// <summary>
      /// Indicates, that the import process currently is reading out data
      /// </summary>
      ReadingData,

      /// <summary>
      /// Indicates, that the import process was reading data
      /// </summary>
      DataHasBeenRead,

      /// <summary>
      /// Indicates, that the import process was finished successfully
      /// </summary>
      ImportEnded,

      /// <summary>
      /// Indicates, that the import process currently is saving data
      /// </summary>
      ImportVerificationDone
   }
}
