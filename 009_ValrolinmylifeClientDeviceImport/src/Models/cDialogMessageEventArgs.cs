namespace Valrolin.mylife.Client.DeviceImport.Models
{
   /// <summary>
   /// Carries the request to the UI and returns the pressed button in Result.
   /// </summary>
   public class cDialogMessageEventArgs
   {
      /// <summary>
      /// Gets or sets the buttons to display.
      /// </summary>
      public eMessageBoxButton Button { get; set; }

      /// <summary>
      /// Gets or sets the caption.
      /// </summary>
      public string Caption { get; set; }

      /// <summary>
      /// Gets or sets the content.
      /// </summary>
      public string Content { get; set; }

      /// <summary>
      /// Gets or sets the icon.
      /// </summary>
      public eMessageBoxImage Image { get; set; }

      /// <summary>
      /// Gets or sets the callback result.
      /// </summary>
      /// <value>The result.</value>
      public eMessageBoxResult Result { get; set; }
   }
}
