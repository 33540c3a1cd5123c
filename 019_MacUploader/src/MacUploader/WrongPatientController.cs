/*
 * Confirms the owner of the connected device and imports its data into that owner's account. When
 * the view loads, the code looks through the patient list for a patient who has a device matching
 * the connected device's serial number. It stores that patient in PatientWithThisDevice and shows
 * the owner's name and the serial in a translated message. Cancel closes the pump connection when
 * pump mode is active and closes this view and the device chooser. Confirm selects the stored
 * patient, shows progress sheets and runs the import on background tasks, then shows a result
 * dialog and closes the open views on the main thread.
 */
using System;
using AppKit;
using Foundation;
using Valrolin.mylife.Core.AppLanguage;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using MacUploader.QuarovoPump.Exceptions;
using System.Diagnostics;
using MacUploader.Unio.Exceptions;
using Valrolin.mylife.Data.EntitiesWS;

namespace MacUploader
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name, so the storyboard can
	/// create it and connect its outlets and actions.
	/// </summary>
	[Register ("WrongPatientController")]
	public class WrongPatientController : NSViewController
	{
		/// <summary>
		/// ViewDidLoad sets this to the patient who owns the connected device, and the confirm
		/// action selects that patient. If no device matches, it stays null and the label keeps its
		/// storyboard text.
		/// </summary>
		public cPatientNamesDTO PatientWithThisDevice { get; set; }

		/// <summary>
		/// Called by the runtime when the storyboard creates the controller from a native handle.
		/// </summary>
		public WrongPatientController (IntPtr handle) : base (handle)
		{
		}

		#region Override Methods

		public override void ViewDidLoad ()
		{
			cmdCancel.SetTitleWithMnemonic (MylifeTranslation.Cancel);
			cmdConfirm.SetTitleWithMnemonic (MylifeTranslation.OK);

			Util.WriteToFile ("WrongPatientController");
			cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport ();
			// Each patient's devices are checked in turn. Every match overwrites the stored
			// patient and the label, so the last matching device in the list wins.
			List<cPatientNamesDTO> mList = cUIPatientService.Instance.GetPatientList ();

			string lsUsername = "";

			for (int i = 0; i < mList.Count; i++) {

				//Wenn das Hardware-Device seriennr und typid passt bzw startwith!!
				for (int j = 0; j < mList [i].Devices.Length; j++) {
					//für quarovo!
					if (loQuarovoPumpImport.GetYpsopumpMode ()) {
						// In pump mode, a device matches only when its serial number equals the
						// connected device number exactly and its type id is 1.
						if (mList [i].Devices [j].SerialNumber.Equals (loQuarovoPumpImport.getCurrentDeviceNr ()) &&
							mList [i].Devices [j].DeviceTypeId == 1) {
							PatientWithThisDevice = mList [i];

							lsUsername = mList [i].FirstName + " " + mList [i].LastName;

							// The owner's full name and the device's serial are inserted into the
							// translated message, e.g. "Anna Berg" and "10001234".
							lsUsername = string.Format (MylifeTranslation.Message_SelectOwnerXAndImportDataFromDevice, lsUsername, loQuarovoPumpImport.getCurrentDeviceNr ());
							lblUser.StringValue = lsUsername;
						}
					} else { 
						//ist unio

						cUnioImport loUnioImport = cUnioImport.getImporter ();

						// In the other mode, the type id must be 3. The serial matches if it
						// equals the connected number or is a prefix of it. For example, a stored
						// "1234" matches a connected "12345678".
						if ((mList [i].Devices [j].SerialNumber.Equals (loUnioImport.getCurrentDeviceNr ()) &&
							mList [i].Devices [j].DeviceTypeId == 3) ||
							(loUnioImport.getCurrentDeviceNr ().StartsWith (mList [i].Devices [j].SerialNumber) &&
							mList [i].Devices [j].DeviceTypeId == 3)
						) {
			
							PatientWithThisDevice = mList [i];

							lsUsername = mList [i].FirstName + " " + mList [i].LastName;

							lsUsername = string.Format (MylifeTranslation.Message_SelectOwnerXAndImportDataFromDevice, lsUsername, loUnioImport.getCurrentDeviceNr ());
							lblUser.StringValue = lsUsername;
						}

					}

				}

			}
			base.ViewDidLoad ();
		}

		/// <summary>
		/// The finally blocks of the confirm action call this inside InvokeOnMainThread, because
		/// views must be dismissed on the main thread.
		/// </summary>
		public void Dismiss ()
		{
			DismissViewController (this);
		}

		#endregion

		[Outlet]
		private NSButton cmdCancel { get; set; }

		[Outlet]
		private NSButton cmdConfirm { get; set; }

		[Outlet]
		private NSTextField lblText1 { get; set; }

		[Outlet]
		private NSTextField lblText2 { get; set; }

		[Outlet]
		private NSTextField lblUser { get; set; }

		/// <summary>
		/// Disposes each outlet and sets it to null. A second call does nothing, because every
		/// field is then null.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (cmdCancel != null) {
				cmdCancel.Dispose ();
				cmdCancel = null;
			}
			if (cmdConfirm != null) {
				cmdConfirm.Dispose ();
				cmdConfirm = null;
			}
			if (lblText1 != null) {
				lblText1.Dispose ();
				lblText1 = null;
			}
			if (lblText2 != null) {
				lblText2.Dispose ();
				lblText2 = null;
			}

			if (lblUser != null) {
				lblUser.Dispose ();
				lblUser = null;
			}
		}

		[Action ("cmdCancelAction:")]
		void cmdCancelAction (NSObject sender)
		{
			cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport ();

			// A pump connection is closed only in pump mode. No device call is made in the other
			// mode.
			if (loQuarovoPumpImport.GetYpsopumpMode ()) {
				loQuarovoPumpImport.disconnectAndClose (true);
			}

			this.DismissController (this);

			// Also closes the device chooser, if one exists, so the user returns past the device
			// selection.
			if (DeviceChooserController.Instance != null) {
				DeviceChooserController.Instance.Dismiss ();
			}

		}


		[Action ("cmdConfirmAction:")]
		async void cmdConfirmAction (NSObject sender)
		{

			// The first progress sheet is presented on a separate task so the click handler
			// returns at once; the import task waits for it before it dismisses the sheet.
			var loProgressTask = Task.Run (async () => {
				InvokeOnMainThread (delegate {
					PresentViewControllerAsSheet (Storyboard.InstantiateControllerWithIdentifier ("ProgressDialog") as ProgressDialogController);
					ProgressDialogController.Instance.setDiaText (MylifeTranslation.ReadingDataFromDevice + " ...");
				});
			});


			Task.Run (async () => {
				await loProgressTask;
								

				cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport ();

				try {

					// The found owner becomes the selected patient before the import starts, so
					// the imported data goes to that patient.
					cUIPatientService.Instance.SelectedPatient = PatientWithThisDevice;
					Util.WriteToFile ("UserId =" + cSyncServices.Instance.AuthUser.UserId + " PAtientID=" + 
						cUIPatientService.Instance.SelectedPatient.PatientId);



					//	bewusstes abwarten
					await Task.Run (async () => {
						// The waited-for task replaces the "reading" sheet with one that shows the
						// import-nevertheless text before the import starts.
						InvokeOnMainThread (delegate {
							ProgressDialogController.Instance.Dismiss ();
							PresentViewControllerAsSheet (Storyboard.InstantiateControllerWithIdentifier ("ProgressDialog") as ProgressDialogController);
							ProgressDialogController.Instance.setDiaText (MylifeTranslation.ImportDataNevertheless + " ...");
						});
					});





					if (loQuarovoPumpImport.GetYpsopumpMode ()) {



						// In pump mode, the sheet is replaced again with the same text.
						InvokeOnMainThread (delegate {
							ProgressDialogController.Instance.Dismiss ();
							PresentViewControllerAsSheet (Storyboard.InstantiateControllerWithIdentifier ("ProgressDialog") as ProgressDialogController);
							ProgressDialogController.Instance.setDiaText (MylifeTranslation.ImportDataNevertheless + " ...");
						});

					// The message starts as the completion text. A catch block replaces it with an
					// error text, and the finally block compares it with the completion text to
					// tell whether the import succeeded.
					String lsdialogMessage = MylifeTranslation.ImportCompleted;


						try {


						cPumpImportResult loResult = await loQuarovoPumpImport.importYpsopumpData ();

							// Any result other than SUCCESSFUL is turned into its stored
							// exception so the catch blocks below build the error message.
							if (loResult.ImportResult != cPumpImportResult.ePumpImportResult.SUCCESSFUL) {
								throw loResult.Exception;
							}




						} catch (cPumpException loEx) {

							lsdialogMessage = string.Format (MylifeTranslation.Error_ReadingOutPump, loEx.Message);
							Util.WriteToFile ("WrongPatientController " + loEx.StackTrace + "Message = " + loEx.Message);


						}


						catch  (Exception ex) {

							lsdialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + ex.Message + ")";
							Util.WriteToFile ("WrongPatientController " + ex.StackTrace + "Message = " + ex.Message);

						} finally {



							InvokeOnMainThread (delegate {
								cDialog.ShowDialog (lsdialogMessage);
							});
							// The server URL is opened only when the message is still the
							// completion text, so only a successful import opens it.
							if (lsdialogMessage == MylifeTranslation.ImportCompleted) {
								Process.Start (cSyncServices.Instance.ServerURL);
							}



							InvokeOnMainThread (delegate {
								if (PatientChooserController.Instance != null) {
									PatientChooserController.Instance.Dismiss ();
								}

								this.Dismiss ();
							});

						}

					
				
					} else {

						// Same pattern as the pump branch, but here the server URL is not opened
						// after a successful import.
						String lsdialogMessage = MylifeTranslation.ImportCompleted;

							try {

							cPumpImportResult loResult;

							//ist unio
							loResult = await (cUnioImport.getImporter ().ImportData ());

								// Only NOT_SUCCESSFUL is turned into an exception here. Any other
								// result keeps the completion message.
								if (loResult.ImportResult == cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL) {
									throw loResult.Exception;
								}

							} catch (cUnioException loEx) {

								lsdialogMessage = string.Format (MylifeTranslation.Error_ReadingOutUnio, loEx.Message);
								Util.WriteToFile ("WrongPatientController " + loEx.StackTrace + "Message = " + loEx.Message);

							}


							catch (Exception ex) {

								lsdialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + ex.Message + ")";
								Util.WriteToFile ("WrongPatientController " + ex.StackTrace + "Message = " + ex.Message);

							} finally {
	

								InvokeOnMainThread (delegate {
									cDialog.ShowDialog (lsdialogMessage);
									this.Dismiss ();
									PatientChooserController.Instance.Dismiss ();
								});

							}
						

					}

				} catch (cPumpException loEx) {
					// These outer handlers catch exceptions thrown before either import branch
					// runs, such as those from selecting the patient or writing the log line.
					cDialog.ShowDialog (string.Format (MylifeTranslation.Error_ReadingOutPump, loEx.Message));
					Util.WriteToFile ("WrongPatientController " + loEx.StackTrace + "Message = " + loEx.Message);
				} catch (cUnioException ex) {
					InvokeOnMainThread (delegate {
						ProgressDialogController.Instance.Dismiss ();
						cDialog.ShowDialog (string.Format (MylifeTranslation.Error_ReadingOutUnio, ex.Message));
						Util.WriteToFile ("WrongPatientController " + ex.StackTrace + "Message = " + ex.Message);
					});

				} catch (Exception ex) {
					// Other exceptions are only written to the console and the log. No dialog is
					// shown.
					Console.WriteLine (ex.Message);
					Util.WriteToFile ("WrongPatientController " + ex.StackTrace + "Message = " + ex.Message);

				}

			});

		}
	}
}
