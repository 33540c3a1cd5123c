/*
 * Fills an update-notice view from the settings' ApplicationUpdateDTO: the title, the server
 * version next to the bundle's CFBundleShortVersionString, a severity label and the info text.
 * Confirm opens the install URL and Cancel dismisses the view.
 */
using System;
using Foundation;
using AppKit;
using Valrolin.mylife.Core.AppLanguage;

namespace MacUploader
{
	
		[Register ("UpdateController")]
		public class UpdateController : NSViewController
	{
			
		public UpdateController (IntPtr handle) : base (handle)
			{
			}

			public override void ViewDidLoad(){

			base.ViewDidLoad();


				lblUpdateInfo.StringValue = MylifeTranslation.UpdateTitle;

			lblUpdatePlatform.StringValue = MylifeTranslation.MylifeForMac ;

			// If the DTO is null, its version is formatted as an empty value while the local
			// bundle version still appears.
			lblUpdateVersion.StringValue =
				String.Format(MylifeTranslation.UpdateVersionComparison,
					cSettings.Instance.ApplicationUpdateDTO?.Version,
					((NSString)NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"]).ToString()
				);

					// Severity 0 to 3 picks the label text. A null DTO or any other number matches
					// no case, and the label keeps its designer text.
					switch (cSettings.Instance.ApplicationUpdateDTO?.Severity) {
					case 0:
						lblUpdatePriority.StringValue = MylifeTranslation.SeverityColon +  " " + MylifeTranslation.SeverityMinor;
						break;
					case 1:
						lblUpdatePriority.StringValue = MylifeTranslation.SeverityColon + " " +  MylifeTranslation.SeverityImportand;
						break;
					case 2:
						lblUpdatePriority.StringValue = MylifeTranslation.SeverityColon + " " + MylifeTranslation.SeverityCritical;
						break;
					case 3:
						lblUpdatePriority.StringValue = MylifeTranslation.SeverityColon + " " + MylifeTranslation.SeverityUpdate;
						break;
					}

					cboDontRemind.SetTitleWithMnemonic(MylifeTranslation.DontRemember);
					cmdConfirm.SetTitleWithMnemonic(MylifeTranslation.OK);
					cmdCancel.SetTitleWithMnemonic(MylifeTranslation.Cancel);

					// A null DTO leaves the text view empty.
					txtUpdateText.Value = cSettings.Instance.ApplicationUpdateDTO?.InfoText;

			}

				[Action ("cmdCancelAction:")]
				void cmdCancelAction (NSObject sender)
				{
				DismissViewController (this);
				}

				[Action ("cmdConfirmAction:")]
				void cmdConfirmAction (NSObject sender)
				{
					// The view stays open after this; only Cancel dismisses it. A null DTO or URL
					// passes null to Process.Start.
					System.Diagnostics.Process.Start(cSettings.Instance.ApplicationUpdateDTO?.InstallURL?.ToString());
				}

				[Outlet]
				NSButton cboDontRemind { get; set; }

				[Outlet]
				NSButton cmdCancel { get; set; }

				[Outlet]
				NSButton cmdConfirm { get; set; }

				[Outlet]
				NSTextField lblUpdateInfo { get; set; }

				[Outlet]
				NSTextField lblUpdatePlatform { get; set; }

				[Outlet]
				NSTextField lblUpdatePriority { get; set; }

				[Outlet]
				NSTextField lblUpdateVersion { get; set; }

				[Outlet]
				NSTextView txtUpdateText { get; set; }

				/// <summary>
				/// Disposes each outlet that is set and clears the reference, so calling it twice
				/// does nothing the second time.
				/// </summary>
				void ReleaseDesignerOutlets ()
				{
					if (txtUpdateText != null) {
						txtUpdateText.Dispose ();
						txtUpdateText = null;
					}

					if (cboDontRemind != null) {
						cboDontRemind.Dispose ();
						cboDontRemind = null;
					}

					if (cmdCancel != null) {
						cmdCancel.Dispose ();
						cmdCancel = null;
					}

					if (cmdConfirm != null) {
						cmdConfirm.Dispose ();
						cmdConfirm = null;
					}

					if (lblUpdateInfo != null) {
						lblUpdateInfo.Dispose ();
						lblUpdateInfo = null;
					}

					if (lblUpdatePlatform != null) {
						lblUpdatePlatform.Dispose ();
						lblUpdatePlatform = null;
					}

					if (lblUpdatePriority != null) {
						lblUpdatePriority.Dispose ();
						lblUpdatePriority = null;
					}

					if (lblUpdateVersion != null) {
						lblUpdateVersion.Dispose ();
						lblUpdateVersion = null;
					}
				}
				
	}
}
