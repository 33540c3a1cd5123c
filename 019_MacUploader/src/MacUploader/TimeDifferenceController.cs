using System;
using Foundation;
using AppKit;
using Valrolin.mylife.Core.AppLanguage;

namespace MacUploader
{
	[Register("TimeDifferenceController")]
	public partial class TimeDifferenceController : NSViewController
	{
		public TimeDifferenceController(IntPtr handle) : base(handle)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			// Do any additional setup after loading the view.
			cmdCancel.SetTitleWithMnemonic(MylifeTranslation.Cancel);
			cmdImport.SetTitleWithMnemonic(MylifeTranslation.ImportDataNevertheless);

			lblTextDeviceTime.StringValue = MylifeTranslation.TimeOnDevice;
			lblTextSystemTime.StringValue = MylifeTranslation.TimeOnPC;
			lblWarning.StringValue = MylifeTranslation.ImportTimeDoesNotMatch;

			// A new cQuarovoPumpImport is created here rather than passed in; the times shown are
			// whatever that instance reports.
			var loQuarovoPump = new cQuarovoPumpImport();
			// Only the time of day is shown, so a difference that is a whole number of days shows
			// identical values.
			lblDeviceTime.StringValue = loQuarovoPump.getDeviceTime().ToString("HH:mm:ss");
			lblSystemTime.StringValue = loQuarovoPump.getSystemTime().ToString("HH:mm:ss");
		}

		public void Dismiss()
		{
			InvokeOnMainThread(() =>
			{
				DismissViewController(this);
			});
		}

		/// <summary>
		/// Cancelling disconnects the pump and closes this sheet and, if open, the device chooser,
		/// returning the user to the main view.
		/// </summary>
		partial void cmdCancelAction(NSObject sender)
		{
			var loQuarovoPump = new cQuarovoPumpImport();
			loQuarovoPump.disconnectAndClose(true);

			Dismiss();
			if (DeviceChooserController.Instance!=null)
			{
				DeviceChooserController.Instance.Dismiss();	
			}
		}
		partial void cmdImportAction(NSObject sender)
		{
			// The progress sheet is presented from one task and the patient list is loaded in
			// another, which waits for the first so that
			// ProgressDialogController.Instance is already set when Dismiss below runs.
			var loProgressTask = System.Threading.Tasks.Task.Run(async () =>
			{
				InvokeOnMainThread(() =>
				{
					PresentViewControllerAsSheet((ProgressDialogController)Storyboard.InstantiateControllerWithIdentifier("ProgressDialog"));
					ProgressDialogController.Instance.setDiaText(MylifeTranslation.ReadingDataFromDevice + " ...");

				});
			});

			System.Threading.Tasks.Task.Run(async () =>
			{
				await loProgressTask;
				if (await cUIPatientService.Instance.UpdatePatientList())
				{
					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						PresentViewControllerAsSheet((PatientChooserController)Storyboard.InstantiateControllerWithIdentifier("PatientChooser"));
					});
				}
				else
				{
					// When the patient list cannot be loaded, the pump connection is closed before
					// the dialogs are dismissed so no session stays open.
					var loQuarovoPump = new cQuarovoPumpImport();
					loQuarovoPump.disconnectAndClose(true);

					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						cDialog.ShowDialog(MylifeTranslation.UserNotAuthenticated);
					});
					if (DeviceChooserController.Instance != null)
					{
						DeviceChooserController.Instance.Dismiss();
					}
					Dismiss();
				}
			});

		}

	}
}
