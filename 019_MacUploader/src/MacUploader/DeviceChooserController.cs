/*
 * Lets the user pick one of the serial numbers a pump-import object reports, then connects on a
 * worker task and chooses the next sheet. Import shows a progress sheet, connects and branches: an
 * encrypted link gets its password and goes to StartReadPump, an unencrypted one opens the passkey
 * sheet, and encryption pump errors go through HandleDeleteBounding. UI changes are wrapped in
 * InvokeOnMainThread, and the static Instance lets the passkey sheet close this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MacUploader
{
     public partial class DeviceChooserController : AppKit.NSViewController
     {
        /// <summary>
        /// Assigned at the end of ViewDidLoad and never cleared here, so it holds the most recently
        /// loaded chooser and is null until one loads. EncryptionController uses it to close this
        /// sheet.
        /// </summary>
        public static DeviceChooserController Instance { get; private set; }

        /// <summary>
        /// Filled by setcboDeviceChooser in the same order as the popup items, so popup index i
        /// maps to element i. cboDeviceChooserAction depends on that match.
        /// </summary>
        public List<int> SerialNumberList { get; set; }

        /// <summary>
        /// Serial number that Import connects to. It is set to the first list entry on load and
        /// updated on each popup change, and it stays 0 if it is never set.
        /// </summary>
        public int SelectedSerialNumber { get; set; }

        private int miCurrentDeviceNr;

        private List<int> mlstDeviceList = new List<int>();

        public DeviceChooserController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            cmdCancel.SetTitleWithMnemonic(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Cancel);
            cmdImport.SetTitleWithMnemonic(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.ImportDataNevertheless);
            setcboDeviceChooser();

            Instance = this;
        }

        /// <summary>
        /// Items are appended without clearing first, so each call adds another full set. A null or
        /// empty list makes the lifted comparison false, which leaves the popup empty and
        /// SelectedSerialNumber untouched.
        /// </summary>
        public void setcboDeviceChooser()
        {
            cQuarovoPumpImport lpQuarovoPumpImport = new cQuarovoPumpImport();

            SerialNumberList = lpQuarovoPumpImport.GetSerialNrList();
            if (SerialNumberList?.Count > 0)
            {
                // Preselects the first serial so Import works without the user touching the popup.
                SelectedSerialNumber = SerialNumberList.First();
                for (int i = 0; i < SerialNumberList.Count; i++)
                {
                    cboDeviceChooser.AddItem("QuarovoPump " + Valrolin.mylife.Core.AppLanguage.MylifeTranslation.SerialNumber + " " + SerialNumberList.ElementAt(i));
                }
            }
        }

        /// <summary>
        /// Reads the clock offset from a connected, authorized pump and picks the next sheet.
        /// Import and HandleDeleteBounding call it after SetAuthorizationPassword. It runs on the
        /// caller's worker thread, and only the sheet changes go to the main thread.
        /// </summary>
        private async void StartReadPump(cQuarovoPumpImport poQuarovoPumpImport)
        {
            poQuarovoPumpImport.isKeyRequired(false);

            var ldTimeDifferenceDeviceSystem = poQuarovoPumpImport.GetTimeDifferenceDeviceSystem();

            // A result of double.MaxValue skips every branch, so no sheet is shown or dismissed.
            if (ldTimeDifferenceDeviceSystem != double.MaxValue)
            {
                // The absolute value makes a pump that is ahead or behind count alike. For
                // example, -12 gives 12 and opens the time-difference sheet, while 9.5 stays under
                // 10 and goes on to the patient list. The log text calls the unit minutes.
                if (Math.Abs(ldTimeDifferenceDeviceSystem) < 10)
                {
                    Console.WriteLine("Timedifference < 10 minutes");
                    // Only a successful patient-list refresh leads to the patient chooser. A false
                    // result is reported as an authentication failure.
                    if (await cUIPatientService.Instance.UpdatePatientList())
                    {
                        InvokeOnMainThread(delegate
                        {
                            ProgressDialogController.Instance.Dismiss();

                            var PatientChooserController = Storyboard.InstantiateControllerWithIdentifier("PatientChooser")
                                as PatientChooserController;

                            PresentViewControllerAsSheet(PatientChooserController);

                        });

                    }
                    else
                    {
                        InvokeOnMainThread(delegate
                        {
                            poQuarovoPumpImport.disconnectAndClose(true);
                            ProgressDialogController.Instance.Dismiss();
                            cDialog.ShowDialog(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.UserNotAuthenticated);
                            this.Dismiss();
                        });
                    }
                }
                else
                {
                    Console.WriteLine("Timedifference > 10 minutes");
                    InvokeOnMainThread(delegate
                    {
                        ProgressDialogController.Instance.Dismiss();

                        var TimeDifferenceController = Storyboard.InstantiateControllerWithIdentifier("TimeDifference")
                            as TimeDifferenceController;

                        PresentViewControllerAsSheet(TimeDifferenceController);
                    });
                }
            }
        }

        /// <summary>
        /// Called from Import's catch when the pump still reports a connection and the error names
        /// an encryption subject. After DeleteOtherBonding it either opens the passkey sheet, if
        /// the link is still unencrypted, or sets the password and goes on to StartReadPump. Pump
        /// exceptions here close the link and show the read error.
        /// </summary>
        private void HandleDeleteBounding(cQuarovoPumpImport poQuarovoPumpImport)
        {
            Util.WriteToFile("HandleDeleteBounding ");

            try
            {
                poQuarovoPumpImport.DeleteOtherBonding();
                if (!poQuarovoPumpImport.alreadyEncrypted())
                {
                    Console.WriteLine("Encryp connection");
                    Util.WriteToFile("Encryp connection");
                    InvokeOnMainThread(delegate
                    {
                        ProgressDialogController.Instance.Dismiss();

                        var EncryptionController = Storyboard.InstantiateControllerWithIdentifier("Encryption")
                            as EncryptionController;

                        PresentViewControllerAsSheet(EncryptionController);
                    });
                }
                else
                {
                    poQuarovoPumpImport.SetAuthorizationPassword();

                    StartReadPump(poQuarovoPumpImport);
                }
            }
            catch (QuarovoPump.Exceptions.cPumpException pumpException)
            {
                // The stack trace and message go to the log file before the link is closed.
                Util.WriteToFile(pumpException.StackTrace + "Message = " + pumpException.Message);
                poQuarovoPumpImport.disconnectAndClose(true);
                InvokeOnMainThread(delegate
                {
                    cDialog.ShowDialog(string.Format(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Error_ReadingOutPump, pumpException.Message));
                    this.Dismiss();
                });
            }
        }

        /// <summary>
        /// Marshals to the main thread so worker tasks and other controllers can call it directly.
        /// </summary>
        public void Dismiss()
        {
            InvokeOnMainThread(delegate 
            { 
                DismissViewController(this); 
            });
        }

        /// <summary>
        /// Touches the button directly, so worker code must call it on the main thread, as Import's
        /// finally block does.
        /// </summary>
        public void SetEnabledImportButton(bool pbEnabled)
        {
            cmdImport.Enabled = pbEnabled;
        }

        partial void cboDeviceChooserAction(Foundation.NSObject sender)
        {
            // Converts the selected popup index to its serial through the shared ordering. A fresh
            // import object then receives the serial as a string, and Import repeats this on its
            // own object before connecting.
            SelectedSerialNumber = SerialNumberList.ElementAt((int)cboDeviceChooser.IndexOfSelectedItem);
            cQuarovoPumpImport poQuarovoPumpImport = new cQuarovoPumpImport();
            poQuarovoPumpImport.setCurrentDeviceNr(SelectedSerialNumber.ToString());
        }

        partial void cmdCancelAction(Foundation.NSObject sender)
        {
            // A new import object is used to close the pump link before the sheet closes.
            cQuarovoPumpImport poQuarovoPumpImport = new cQuarovoPumpImport();
            poQuarovoPumpImport.disconnectAndClose(true);
            DismissController(this);
        }

        partial void cmdImportAction(Foundation.NSObject sender)
        {
            // Disabled for the whole attempt so a second click cannot start a parallel connect.
            // The finally block below enables it again whatever the outcome.
            SetEnabledImportButton(false);

            // Shows the progress sheet on its own task; the connect work below waits for it, so
            // the sheet is shown before anything dismisses it.
            var loProgressTask = Task.Run(async () =>
            {
                InvokeOnMainThread(delegate
                {
                    var ProgressDialogController = Storyboard.InstantiateControllerWithIdentifier("ProgressDialog")
                        as ProgressDialogController;

                    PresentViewControllerAsSheet(ProgressDialogController);
                    ProgressDialogController.Instance.setDiaText(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.ReadingDataFromDevice);
                });
            });

            // Connecting and branching run on a worker thread so the main thread stays free to
            // show the progress sheet.
            Task.Run(async () =>
            {
                await loProgressTask;
                cQuarovoPumpImport poQuarovoPumpImport = null;
                try
                {
                    Console.WriteLine("Try to connect with " + SelectedSerialNumber);
                    Util.WriteToFile("Try to connect with " + SelectedSerialNumber);

                    poQuarovoPumpImport = new cQuarovoPumpImport();

                    poQuarovoPumpImport.setCurrentDeviceNr(SelectedSerialNumber.ToString());
                    // When the connect call returns false, nothing more happens here and only the
                    // finally block runs.
                    if (poQuarovoPumpImport.connectYpsopump(SelectedSerialNumber))
                    {
                        poQuarovoPumpImport.prepareServices();

                        /* 1. Take a look if the pump is already encrypted otherwise encrypt it*/
                        if (poQuarovoPumpImport.alreadyEncrypted())
                        {
                            // An encrypted pump without a live connection is turned into an
                            // ENCRYPT_CONNECTION pump exception, so the catch below decides
                            // between HandleDeleteBounding and the error dialog.
                            if (!poQuarovoPumpImport.GetConnectionStatus())
                            {
                                throw new QuarovoPump.Exceptions.cPumpException(QuarovoPump.Exceptions.cPumpException.ErrorSubject.ENCRYPT_CONNECTION);
                            }

                            poQuarovoPumpImport.SetAuthorizationPassword();
                            StartReadPump(poQuarovoPumpImport);
                        }
                        else
                        {
                            // The link is not encrypted yet. Unless the disconnect callback
                            // reported DATA_ENCRYPTED, the passkey sheet opens. With
                            // DATA_ENCRYPTED, the read error is shown with the ENCRYPT_DIALOG
                            // subject and the chooser closes.
                            if (poQuarovoPumpImport.GetDisconnectDeviceEvtCallbackValue() != QuarovoPump.Exceptions.cPumpException.ResultDescription.DATA_ENCRYPTED)
                            {
                                Console.WriteLine("Encryp connection");
                                Util.WriteToFile("Encryp connection");
                                InvokeOnMainThread(delegate
                                {
                                    ProgressDialogController.Instance.Dismiss();
                                    
                                    var EncryptionController = Storyboard.InstantiateControllerWithIdentifier("Encryption")
                                        as EncryptionController;

                                    PresentViewControllerAsSheet(EncryptionController);
                                });
                            }
                            else
                            {
                                InvokeOnMainThread(delegate
                                {
                                    ProgressDialogController.Instance.Dismiss();

                                    cDialog.ShowDialog(string.Format(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Error_ReadingOutPump, QuarovoPump.Exceptions.cPumpException.ErrorSubject.ENCRYPT_DIALOG));
                                    this.Dismiss();
                                });
                            }
                        }
                    }
                }
                catch (QuarovoPump.Exceptions.cPumpException pumpException)
                {
                    Util.WriteToFile(pumpException.StackTrace + "Message = " + pumpException.Message);
                    // poQuarovoPumpImport is still null if the constructor threw, and this call then
                    // raises NullReferenceException.
                    if (poQuarovoPumpImport.GetConnectionStatus())
                    {
                        // The check looks for the enum name as a substring of the message, so a
                        // message containing ENCRYPT_CONNECTION goes to HandleDeleteBounding. The
                        // return skips the error dialog, but the finally block still runs.
                        if (pumpException.Message.Contains(QuarovoPump.Exceptions.cPumpException.ErrorSubject.ENCRYPT_CONNECTION.ToString())
                            || pumpException.Message.Contains(QuarovoPump.Exceptions.cPumpException.ErrorSubject.ENCRYPTED_CONNECTION_STATUS.ToString()))
                        {
                            HandleDeleteBounding(poQuarovoPumpImport);
                            return;
                        }
                        else
                        {
                            // Other pump errors on a live connection close the link before the
                            // error dialog.
                            poQuarovoPumpImport?.disconnectAndClose(true);
                        }
                    }
                    InvokeOnMainThread(delegate
                    {
                        cDialog.ShowDialog(string.Format(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Error_ReadingOutPump, pumpException.Message));
                        this.Dismiss();
                    });
                }
                catch (cServerException ex)
                {
                    if (poQuarovoPumpImport != null)
                    {
                        poQuarovoPumpImport.disconnectAndClose(true);
                    }

                    InvokeOnMainThread(delegate
                    {
                        ProgressDialogController.Instance.Dismiss();

                        cDialog.ShowDialog(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.SyncFailedMac + System.Environment.NewLine + "(" + ex.Message + ")");
                        this.Dismiss();
                    });
                }
                finally
                {
                    // Runs on every path, including the return after HandleDeleteBounding, so
                    // Import becomes clickable again even after another sheet has taken over.
                    InvokeOnMainThread(delegate
                    {
                        SetEnabledImportButton(true);
                    });
                }

            });
        }
     }
}
