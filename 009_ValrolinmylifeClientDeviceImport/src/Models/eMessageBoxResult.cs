namespace Valrolin.mylife.Client.DeviceImport.Models
{
   /// <summary>
   /// Specifies which message box button is clicked by the user.
   /// </summary>
   public enum eMessageBoxResult
   {
      /// <summary>
      /// Nothing is returned from the message box, the message box is continuing to run.
      /// </summary>
      None,

      /// <summary>
      /// The OK button was selected.
      /// </summary>
      OK,

      /// <summary>
      /// The Cancel button was selected. If the message box contains a Cancel button it can be
      /// used to cancel the operation.
      /// </summary>
      Cancel,
      /// <summary>
      /// The Yes button was selected.
      /// </summary>
      Yes = 6,

      /// <summary>
      /// The No button was selected.
      /// </summary>
      No,
   }
}
