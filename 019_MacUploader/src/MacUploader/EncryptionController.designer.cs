using Foundation;

namespace MacUploader
{
    [Register("EncryptionController")]
    partial class EncryptionController
    {
        [Outlet]
        AppKit.NSButton cmdCancel { get; set; }

        [Outlet]
        AppKit.NSButton cmdSubmit { get; set; }

        [Outlet]
        AppKit.NSTextField lblKey { get; set; }

        [Outlet]
        AppKit.NSTextField lblNotificationText { get; set; }

        [Outlet]
        AppKit.NSTextField txtKeyInput { get; set; }

        [Action("cmdCancelAction:")]
        partial void cmdCancelAction(Foundation.NSObject sender);

        [Action("cmdSubmitAction:")]
        partial void cmdSubmitAction(Foundation.NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (cmdCancel != null)
            {
                cmdCancel.Dispose();
                cmdCancel = null;
            }

            if (cmdSubmit != null)
            {
                cmdSubmit.Dispose();
                cmdSubmit = null;
            }

            if (lblKey != null)
            {
                lblKey.Dispose();
                lblKey = null;
            }

            if (lblNotificationText != null)
            {
                lblNotificationText.Dispose();
                lblNotificationText = null;
            }

            if (txtKeyInput != null)
            {
                txtKeyInput.Dispose();
                txtKeyInput = null;
            }
        }
    }
}
