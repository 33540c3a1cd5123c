/*
 * Main window controller. On load it fills the login fields from saved settings, translates every
 * label, fills the language popup and then checks the server for an update. The two import buttons
 * each show the progress sheet from one task on the main thread. A second task waits for that
 * first task, so ProgressDialogController.Instance is set before it is dismissed. The pump path
 * then searches for devices and opens the device chooser. The Unio path opens an importer, loads
 * the patient list and opens the patient chooser. Changing the language reapplies every translated
 * string through ChangeLanguage.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using System.Collections.Generic;
using System.Linq;
using MacUploader.Unio.Exceptions;
using MacUploader.QuarovoPump.Exceptions;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;

namespace MacUploader
{
	[Register("ViewController")]
	public partial class ViewController : NSViewController
	{
		#region Startup
		public ViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The window title depends only on the brand toggle. Exactly one of the two BG meter boxes
		/// is unhidden here; the other is left as the storyboard set it.
		/// </summary>
		public override void ViewWillAppear()
		{
			base.ViewWillAppear();

			if (cToggleSwitchService.Instance.IsNonMylifeBrand)
			{
				View.Window.Title = "Valrolin Upload";
			}
			else
			{
				View.Window.Title = "mylife Upload";
			}

			if (!cToggleSwitchService.Instance.DisableBGMeter)
			{
				boxWithBGMeter.Hidden = false;
			}
			else
			{
				boxWithoutBGMeter.Hidden = false;
			}

		}

		/// <summary>
		/// The order matters. InitViewFromSettings must fill txtLogin before the empty-login check
		/// and before ProceedOnlineSyncs, which both read it. Because this is async void, an
		/// exception escaping the await would not reach any caller.
		/// </summary>
		public async override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// initializing the litterals and setting right values for Canada variant
			InitializeRefNumberForCanada();
			InitViewFromSettings();
			ChangeLanguage();

			// An empty saved login shows the register link and button. Only cmdSaveAction hides
			// them again.
			if (txtLogin.StringValue.Equals(""))
			{
				lblRegisterLink.Hidden = false;
				cmdRegister.Hidden = false;
			}
			InitComboBoxes();
			await ProceedOnlineSyncs();
		}

        // for Canada: the client numer also needs to be displayed (instead of region ch, en, ...) and has to be initialized
        private void InitializeRefNumberForCanada()
		{
			// Only the Canada region shows the reference number and its label; for every other
			// region both are hidden.
			if (cToggleSwitchService.Instance.Region == eRegions.Canada)
			{
				lblRefNumber.Hidden = false;
				lblRefNumberLabel.Hidden = false;
				lblRefNumber.StringValue = cHelperFunctions.RefNumber;
			}
			else
			{
				lblRefNumber.Hidden = true;
				lblRefNumberLabel.Hidden = true;
			}
		}



		/// <summary>
		/// The server URL is initialized from the login even when the login is blank. The update
		/// check runs only for a non-blank login, and any non-blank answer presents the Update
		/// sheet. Every exception is swallowed and only written to the console.
		/// </summary>
		private async Task ProceedOnlineSyncs()
		{
			try
			{
				await cSyncServices.Instance.InitializeServerURL(txtLogin.StringValue, true);
				if (!string.IsNullOrWhiteSpace(txtLogin.StringValue))
					if (!string.IsNullOrWhiteSpace(await cSyncServices.Instance.CheckForUpdateAsync()))
						PresentViewControllerAsSheet((UpdateController)Storyboard.InstantiateControllerWithIdentifier("Update"));

			}
			catch (Exception ex)
			{
				Console.WriteLine("There is no connection");
			}
		}

		private void InitComboBoxes()
		{
			setcboLanguage();

			// This index is only valid if the popup items were added in the same order as
			// SupportedLanguages. cboLanguageAction relies on the same mapping when it turns the
			// selected index back into a language.
			cboLanguage.SelectItem(cLanguageService.Instance.GetIndexOf(cSettings.Instance.CurrentCulture));

		}

		private void InitViewFromSettings()
		{
			// Do any additional setup after loading the view.
			txtLogin.StringValue = cSettings.Instance.GetSettings(cSettings.eSettingsKey.Login);
			txtPwdSecure.StringValue = cSettings.Instance.GetSettings(cSettings.eSettingsKey.Password);
		}
		#endregion

		/// <summary>
		/// This NSUserDefaults key is read in the Unio error path. A missing value is treated as
		/// "0".
		/// </summary>
		public const string DRIVER_NEW_INSTALATION = "UnioInstalNewDriver";

		#region Override

		public override NSObject RepresentedObject
		{
			get { return base.RepresentedObject; }
			set { base.RepresentedObject = value; }
		}
		#endregion

		#region Custom methods

		/// <summary>
		/// Imports the quarovo pump.
		/// </summary>
		private void ImportQuarovoPump()
		{
			// These two button states act as the busy indicator while the search runs. Each branch
			// below restores them.
			cmdQuarovoPumpImport.Transparent = false;
			btnImportQuarovoPumpOnly.Enabled = false;
			var loProgressTask = System.Threading.Tasks.Task.Run(() =>
			{
				InvokeOnMainThread(() =>
				{
					PresentViewControllerAsSheet((ProgressDialogController)Storyboard.InstantiateControllerWithIdentifier("ProgressDialog"));
					ProgressDialogController.Instance.setDiaText(MylifeTranslation.Search + " QuarovoPump ...");

				});
			});

			System.Threading.Tasks.Task.Run(() =>
			{
				// InvokeOnMainThread is synchronous, so once loProgressTask completes the sheet
				// has been presented and ProgressDialogController.Instance can be used.
				loProgressTask.Wait();
				try
				{
					var loQuarovoPump = new cQuarovoPumpImport();
					loQuarovoPump.setYpsopumpMode(true);
					Console.WriteLine("setYpsopumpMode(true)");
					List<int> liIds = new List<int>();
					liIds = loQuarovoPump.getAllDevices();
					// A null or empty device list shows the no-devices dialog. Any found device
					// opens the DeviceChooser sheet instead.
					if (liIds != null && liIds.Count > 0)
					{
						InvokeOnMainThread(() =>
						{
							ProgressDialogController.Instance.Dismiss();
							cmdQuarovoPumpImport.Transparent = true;
							PresentViewControllerAsSheet((DeviceChooserController)Storyboard.InstantiateControllerWithIdentifier("DeviceChooser"));
							btnImportQuarovoPumpOnly.Enabled = true;
						});
					}
					else
					{
						InvokeOnMainThread(() =>
						{
							ProgressDialogController.Instance.Dismiss();
							cDialog.ShowDialog(MylifeTranslation.NoDevicesFoundMac);
							cmdQuarovoPumpImport.Transparent = true;
							btnImportQuarovoPumpOnly.Enabled = true;
						});
					}
				}
				catch (cPumpException ex)
				{
					// For cPumpException the message is also shown to the user through the
					// Error_ReadingOutPump format string. Other exceptions are only logged and
					// written to the console, with no dialog.
					Util.WriteToFile("ViewController cmdQuarovoPumpImportAction " + ex.StackTrace + "Message = " + ex.Message);
					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						Console.WriteLine(ex.Message);
						cDialog.ShowDialog(string.Format(MylifeTranslation.Error_ReadingOutPump, ex.Message));
						cmdQuarovoPumpImport.Transparent = true;
						btnImportQuarovoPumpOnly.Enabled = true;
					});
				}
				catch (Exception ex)
				{
					Util.WriteToFile("ViewController cmdQuarovoPumpImportAction " + ex.StackTrace + "Message = " + ex.Message);
					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						Console.WriteLine(ex.Message);
						cmdQuarovoPumpImport.Transparent = true;
						btnImportQuarovoPumpOnly.Enabled = true;
				});
				}
				finally
				{
					// This runs on the main thread after the handlers above have run their own
					// restore on the main thread.
					InvokeOnMainThread(() =>
					{
						btnImportQuarovoPumpOnly.Enabled = true;
						cmdQuarovoPumpImport.Transparent = true;
					});
				}
			});
		}

		/// <summary>
		/// This is called on load and after every language selection. It overwrites every label
		/// from MylifeTranslation for the current culture.
		/// </summary>
		public void ChangeLanguage()
		{
			lblYposPumpLabelPumpOnlyVie.StringValue = MylifeTranslation.ImportQuarovoPumpData;

			lblLanguage.StringValue = MylifeTranslation.Language;
			lblCountry.StringValue = MylifeTranslation.Country;
			lblAccount.StringValue = MylifeTranslation.OnlineAccount;
			lblUser.StringValue = MylifeTranslation.EmailAddress;
			lblPwd.StringValue = MylifeTranslation.Password;
			chkKlinikModus.SetTitleWithMnemonic(MylifeTranslation.EnablePatientAdmin);
			cmdSave.SetTitleWithMnemonic(MylifeTranslation.Save);
			cmdTabViewSettings.Label = MylifeTranslation.Settings;
			cmdTabViewImport.Label = MylifeTranslation.Import;
			lblPumpImport.StringValue = MylifeTranslation.ImportQuarovoPumpData;
			lblUnioImport.StringValue = MylifeTranslation.ImportBloodGlucoseData;
			lblRegisterLink.StringValue = MylifeTranslation.Register;

			// to make the Registerlink underlined:
			NSMutableAttributedString attrStrRegisterLink = new NSMutableAttributedString(lblRegisterLink.StringValue);
			// The attributed string is built from the freshly translated StringValue, so the
			// underline and right alignment cover the whole current text. Assigning
			// AttributedStringValue then replaces the plain value.
			NSNumber underlineNum = NSNumber.FromInt32((int)NSUnderlineStyle.Single);
			NSRange stringLength = new NSRange(0, attrStrRegisterLink.Length);
			attrStrRegisterLink.AddAttribute(AppKit.NSStringAttributeKey.UnderlineStyle, underlineNum, stringLength);
			
			//alignment
			var paragraphStyle = NSParagraphStyle.DefaultParagraphStyle.MutableCopy() as NSMutableParagraphStyle;
			paragraphStyle.Alignment = NSTextAlignment.Right;
			attrStrRegisterLink.AddAttribute(AppKit.NSStringAttributeKey.ParagraphStyle, paragraphStyle, stringLength);

			lblRegisterLink.AttributedStringValue = attrStrRegisterLink;

			// new for Canada
			lblRefNumberLabel.StringValue = MylifeTranslation.RefLink;

		}

		private void setcboLanguage()
		{
			// Items are appended in SupportedLanguages order. This keeps popup indexes aligned
			// with the list that cboLanguageAction indexes into.
			foreach (cLocale language in cLanguageService.Instance.SupportedLanguages)
				cboLanguage.AddItem(language.DisplayName);
		}

		#endregion

		#region Actions

		partial void cmdRegisterAction(NSObject sender)
		{
			// RegisterURL is used as a format string, and the first two characters of the culture
			// are passed as its argument, so "de-CH" gives "de". A culture string shorter than two
			// characters makes Substring throw.
			System.Diagnostics.Process.Start(string.Format(cSyncServices.Instance.RegisterURL, cSettings.Instance.CurrentCulture.Substring(0, 2)));
		}

		partial void cboLanguageAction(NSObject sender)
		{
			// The selected index is mapped back to SupportedLanguages to get the culture name. The
			// culture is changed and all labels are retranslated, but it is persisted only when
			// Save is pressed.
			var liSelectedIndex = Convert.ToInt32(cboLanguage.IndexOfSelectedItem.ToString());
			cSettings.Instance.ChangeCulture(cLanguageService.Instance.SupportedLanguages.ElementAt(liSelectedIndex).Name);
			ChangeLanguage();
		}

		partial void cmdManualButtonAction (NSObject sender)
		{
			// The lookup order is: localized manual in the IFU folder, then the bundle root, then
			// the fallback manual in IFU, then the fallback in the root. If all four fail, only a
			// log entry is written.
			var loManualPath = NSBundle.MainBundle.PathForResource(cHelperFunctions.ManualName, "pdf", "IFU");
			// try to find manual also in other folder.
			if (string.IsNullOrWhiteSpace(loManualPath)){
				loManualPath = NSBundle.MainBundle.PathForResource(cHelperFunctions.ManualName, "pdf");
			}

			// if still no luck, try to find en manual.
			if (string.IsNullOrWhiteSpace(loManualPath)){
				loManualPath = NSBundle.MainBundle.PathForResource(cHelperFunctions.FallbackManualName, "pdf", "IFU");
				if (string.IsNullOrWhiteSpace(loManualPath)){
					loManualPath = NSBundle.MainBundle.PathForResource(cHelperFunctions.FallbackManualName, "pdf");
				}
			}

			if (!string.IsNullOrWhiteSpace(loManualPath))
			{
				NSWorkspace.SharedWorkspace.OpenFile(loManualPath, "Finder");
			}else{
				Util.WriteToFile("Failed to load manual: " + cHelperFunctions.ManualName);
			}
		}

		partial void cmdSaveAction(NSObject sender)
		{
			// The register link visibility follows the login field. Login, password and the
			// current culture are then saved as entered, with no validation.
			if (txtLogin.StringValue.Equals(""))
			{
				lblRegisterLink.Hidden = false;
				cmdRegister.Hidden = false;
			}
			else
			{
				lblRegisterLink.Hidden = true;
				cmdRegister.Hidden = true;
			}
			cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Login, txtLogin.StringValue);
			cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Password, txtPwdSecure.StringValue);
			cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Language, cSettings.Instance.CurrentCulture);
		}

		async partial void cmdSwitchStageAction(NSObject sender)
		{
			// The current login text is passed along when switching the server between live and
			// test.
			await cSyncServices.Instance.SwitchServerBetweenLiveAndTest(txtLogin.StringValue);
		}

		partial void btnImportPump(NSObject sender)
		{
			ImportQuarovoPump();
		}




		partial void cmdUnioImportAction(NSObject sender)
		{
			// The Unio button is made non-transparent as a busy marker; each catch below restores
			// it.
			cmdUnioImport.Transparent = false;
			var loProgressTask = System.Threading.Tasks.Task.Run(() =>
			{
				InvokeOnMainThread(() =>
				{
					PresentViewControllerAsSheet((ProgressDialogController)Storyboard.InstantiateControllerWithIdentifier("ProgressDialog"));
					ProgressDialogController.Instance.setDiaText(MylifeTranslation.Search + " Unio ...");

				});
			});

			System.Threading.Tasks.Task.Run(async () =>
			{
				await loProgressTask;
				cUnioImport loUnioImport = null;
				try
				{
					// The importer is obtained first so that loUnioImport is set for the release
					// in the catch and finally blocks. If getImporter itself throws, loUnioImport
					// stays null and nothing is released.
					loUnioImport = cUnioImport.getImporter();
					var loQuarovoPump = new cQuarovoPumpImport();
					loQuarovoPump.setYpsopumpMode(false);
					Console.WriteLine("setYpsopumpMode(false)");
					Util.WriteToFile("setYpsopumpMode(false)");
					// A false result means the user could not be authenticated. The
					// not-authenticated dialog is shown instead of the patient chooser.
					if (await cUIPatientService.Instance.UpdatePatientList())
					{
						InvokeOnMainThread(() =>
						{
							ProgressDialogController.Instance.Dismiss();
							cmdUnioImport.Transparent = true;
							PresentViewControllerAsSheet((PatientChooserController)Storyboard.InstantiateControllerWithIdentifier("PatientChooser"));
						});
					}
					else
					{
						InvokeOnMainThread(() =>
						{
							cmdUnioImport.Transparent = true;
							ProgressDialogController.Instance.Dismiss();
							cDialog.ShowDialog(MylifeTranslation.UserNotAuthenticated);
						});
					}
				}
				catch (cUnioException ex)
				{
					Util.WriteToFile("ViewController cmdQuarovoPumpImportAction " + ex.StackTrace + "Message = " + ex.Message);
					string ltErrorMessage = "";
					var ltDriverMessage = NSUserDefaults.StandardUserDefaults.StringForKey(DRIVER_NEW_INSTALATION);
					if (ltDriverMessage == null)
					{
						ltDriverMessage = "0";
					}
					// ErrorCode -7 together with a driver flag of "0" or an absent flag shows
					// UnioDriverError. Any other code, for example -3, is formatted into
					// Error_ReadingOutUnio.
					if (ex.ErrorCode == -7 && ltDriverMessage.Equals("0"))
					{
						ltErrorMessage = MylifeTranslation.UnioDriverError;
					}else{
						ltErrorMessage = string.Format(MylifeTranslation.Error_ReadingOutUnio, ex.ErrorCode);
					}
					if (loUnioImport != null)
					{
						loUnioImport.ReleaseUnioDevice();
					}
					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						Console.WriteLine("Unio Exception = " + ex.Message);
						cDialog.ShowDialog(ltErrorMessage);
						cmdUnioImport.Transparent = true;

					});
				}
				catch (cServerException ex)
				{
					Util.WriteToFile("ViewController cmdQuarovoPumpImportAction " + ex.StackTrace + "Message = " + ex.Message);
					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						cDialog.ShowDialog(MylifeTranslation.SyncFailedMac + " " + ex.Message);
						cmdUnioImport.Transparent = true;
					});
					// Exceptions other than cUnioException and cServerException are handled by the
					// general catch below.
					Console.WriteLine("Unio Exception = " + ex.Message);
				}
				catch (Exception ex)
				{
					Util.WriteToFile("ViewController cmdUnioImportAction " + ex.StackTrace + "Message = " + ex.Message);
					InvokeOnMainThread(() =>
					{
						ProgressDialogController.Instance.Dismiss();
						Console.WriteLine("Unio Exception = " + ex.Message);
						cmdUnioImport.Transparent = true;
					});
				}
				finally
				{
					// This releases the device whenever getImporter returned one, on the success
					// path as well as after the handlers above.
					if (loUnioImport != null)
					{
						loUnioImport.ReleaseUnioDevice();
					}
				}
			});
		}

		partial void cmdQuarovoPumpImportAction(NSObject sender)
		{
			// Both this action and btnImportPump start the same pump import.
			ImportQuarovoPump();
		}
		#endregion
	}
}
