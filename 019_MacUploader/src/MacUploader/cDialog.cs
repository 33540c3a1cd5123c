/**
 * @file    Dialogs.cs
 */
using System;
using AppKit;
using Valrolin.mylife.Core.AppLanguage;

namespace MacUploader
{
    /**
     * Common dialog box class to display a informational alerts.
     */
    public class cDialog
    {
        /**
         * Show dialog box.
         */
        public static void ShowDialog(string ptInformativText)
        {
            // Declare message text
            String lsMessageText = MylifeTranslation.Information;
            
            // Runs modally and blocks until the user closes the alert; it must be called on the
            // main thread.
            NSAlert lcAlert = new NSAlert
            {
                // Add message text and detailed information text
                MessageText = lsMessageText,
                InformativeText = ptInformativText,
                Icon = NSImage.ImageNamed(NSImageName.Caution)
            };

            // Display message
            lcAlert.RunModal();

        }

    }
}
