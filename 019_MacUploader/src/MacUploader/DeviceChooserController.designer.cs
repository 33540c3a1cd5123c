using Foundation;

namespace MacUploader
{
    [Register("DeviceChooserController")]
    partial class DeviceChooserController
    {
        [Outlet]
        AppKit.NSPopUpButton cboDeviceChooser { get; set; }

        [Outlet]
        AppKit.NSButton cmdCancel { get; set; }

        [Outlet]
        AppKit.NSButton cmdImport { get; set; }

        [Outlet]
        AppKit.NSView encryptionContainer { get; set; }

        [Action("cboDeviceChooserAction:")]
        partial void cboDeviceChooserAction(Foundation.NSObject sender);

        [Action("cmdCancelAction:")]
        partial void cmdCancelAction(Foundation.NSObject sender);

        [Action("cmdImportAction:")]
        partial void cmdImportAction(Foundation.NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (cboDeviceChooser != null)
            {
                cboDeviceChooser.Dispose();
                cboDeviceChooser = null;
            }

            if (cmdCancel != null)
            {
                cmdCancel.Dispose();
                cmdCancel = null;
            }

            if (cmdImport != null)
            {
                cmdImport.Dispose();
                cmdImport = null;
            }

            if (encryptionContainer != null)
            {
                encryptionContainer.Dispose();
                encryptionContainer = null;
            }
        }
    }
}
