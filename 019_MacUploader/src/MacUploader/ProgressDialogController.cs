/*
 * Shows a progress sheet with one text label that other code updates through the static Instance,
 * which each appearance sets to the newest controller.
 */
using System;
using Foundation;
using AppKit;

namespace MacUploader
{
    [Register("ProgressDialogController")]
    public class ProgressDialogController : NSViewController
	{
		NSViewController _presentor;

        public ProgressDialogController(IntPtr handle) : base (handle)
		{
		}

        public static ProgressDialogController Instance { get; private set; }

        /// <summary>
        /// Writes straight to the label, so call it on the main thread or through
        /// InvokeOnMainThread.
        /// </summary>
        public void setDiaText(String ptText){
            lblProgressText.StringValue = ptText;
        }

        /// <summary>
        /// The View Controller that has initially displayed
        /// this View Controller as a Sheet.
        /// </summary>
        public NSViewController Presentor
        {
            get { return _presentor; }
            set { _presentor = value; }
        }

		public override void ViewWillAppear ()
		{
            // Published before the base call so callers can reach this sheet while it is still
            // appearing.
            ProgressDialogController.Instance = this;

            base.ViewWillAppear ();

            // Clears text left over from an earlier run, because the same controller can be shown
            // more than once.
            lblProgressText.StringValue = "";

		}

        /// <summary>
        /// Needs Presentor to be set first, otherwise this throws a NullReferenceException.
        /// </summary>
        private void CloseDialog()
        {
            Presentor.DismissViewController (this);
        }

        public void Dismiss(){
            // The dismissal is queued on the main thread, so Dismiss can be called from the
            // background thread that runs an import.
            this.InvokeOnMainThread(delegate {
                this.DismissViewController(this);
            });
        }

        [Outlet]
        NSTextField lblProgressText { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (lblProgressText != null)
            {
                lblProgressText.Dispose();
                lblProgressText = null;
            }
        }

    }
}
