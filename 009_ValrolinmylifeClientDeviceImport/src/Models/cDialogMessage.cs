namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using System;

   using GalaSoft.MvvmLight;

   /// <summary>
   ///    Represents a user interaction (custom) message box.
   /// </summary>
   public class cDialogMessage
   {
      /// <summary>
      /// Gets or sets an optional owner to show the message box. If no owner is given, or is not found in application the
      /// message box might be tried to be shown by the main window, if defined in application.
      /// </summary>
      /// <value>The message box owner.</value>
      public object MessageBoxOwner { get; set; }

      /// <summary>
      ///    Gets or sets the buttons to display.
      /// </summary>
      public eMessageBoxButton Button { get; set; }

      /// <summary>
      ///    Gets or sets the caption.
      /// </summary>
      public string Caption { get; set; }

      /// <summary>
      ///    Gets or sets the content.
      /// </summary>
      public string Content { get; set; }

      /// <summary>
      ///    Gets or sets the icon.
      /// </summary>
      public eMessageBoxImage Image { get; set; }

      /// <summary>
      ///    The optional callback for asynchronous user interaction messages.
      /// </summary>
      public Action<eMessageBoxResult> ProcessCallback;
   }
}
