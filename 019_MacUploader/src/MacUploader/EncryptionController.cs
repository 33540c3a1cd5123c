/*
 * Asks for the Bluetooth passkey and, on submit, sends it to the pump on a worker task behind a
 * progress sheet. After a 500 ms pause it checks the connection. If the connection is up, it sets
 * the password and, like DeviceChooserController.StartReadPump, uses the clock difference and a
 * patient-list refresh to pick the time-difference or patient-chooser sheet. If it is down, it
 * reports an invalid passkey and closes both this sheet and the device chooser. Cancel also closes
 * both.
 */
using AppKit;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MacUploader
{
     public partial class EncryptionController : NSViewController
     {
        /// <summary>
        /// Static, so every instance and any other code that waits on it share one event.
        /// ResetManualEvent swaps in a new unsignaled event.
        /// </summary>
        public static ManualResetEventSlim moManualResetEvent;

        public EncryptionController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            lblKey.StringValue = Valrolin.mylife.Core.AppLanguage.MylifeTranslation.BluetoothPasskey;
            lblNotificationText.StringValue = Valrolin.mylife.Core.AppLanguage.MylifeTranslation.PleaseEnterBluetooth;
            cmdSubmit.SetTitleWithMnemonic(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Confirm);
            cmdCancel.SetTitleWithMnemonic(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Cancel);

            Util.WriteToFile("EncryptionController");
        }

        /// <summary>
        /// Disposes the existing event before replacing it, so anyone still holding the old
        /// reference has a disposed object. When no event exists yet, it just creates one.
        /// </summary>
        public static void ResetManualEvent()
        {
            if (moManualResetEvent != null)
            {
                moManualResetEvent.Dispose();
                moManualResetEvent = new ManualResetEventSlim(false);
            }
            else
            {
                moManualResetEvent = new ManualResetEventSlim(false);
            }
        }

        public void Dismiss()
        {
            InvokeOnMainThread(delegate
            {
                DismissViewController(this);
            });
        }

        partial void cmdCancelAction(Foundation.NSObject sender)
        {
            var lpQuarovoPumpImport = new cQuarovoPumpImport();
            lpQuarovoPumpImport.disconnectAndClose(true);
            // The passkey sheet closes first, then the chooser through its static Instance, which
            // is skipped when null.
            DismissController(this);

            if (DeviceChooserController.Instance != null)
            {
                DeviceChooserController.Instance.Dismiss();
            }
        }


         partial void cmdSubmitAction(Foundation.NSObject sender)
         {
            // Read on the main thread before the worker starts, so the task works on a plain
            // string rather than the text field.
            var ltPassKey = txtKeyInput.StringValue;
            Task.Run(async () =>
            {
                InvokeOnMainThread(delegate
                {
                    var ProgressDialogController = Storyboard.InstantiateControllerWithIdentifier("ProgressDialog")
                        as ProgressDialogController;

                    PresentViewControllerAsSheet(ProgressDialogController);
                    ProgressDialogController.Instance.setDiaText(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.ReadingDataFromDevice);
                });

                // A new import object is used for the passkey, password and status calls below.
                cQuarovoPumpImport lpQuarovoPumpImport = new cQuarovoPumpImport();
                lpQuarovoPumpImport.submitPassKey(ltPassKey);

                // Blocks the worker for 500 ms between submitting the key and the status check.
                Thread.Sleep(500);

                lpQuarovoPumpImport.isKeyRequired(false);

                // A false connection status is treated as a rejected passkey.
                if (lpQuarovoPumpImport.GetConnectionStatus())
                {
                    lpQuarovoPumpImport.SetAuthorizationPassword();

                    var ldTimeDifferenceDeviceSystem = lpQuarovoPumpImport.GetTimeDifferenceDeviceSystem();

                    // double.MaxValue skips both branches. Otherwise an absolute offset under 10,
                    // such as 3 or -3, leads to the patient-list refresh, and anything from 10 up
                    // leads to the time-difference sheet.
                    if (ldTimeDifferenceDeviceSystem != double.MaxValue)
                    {
                        if (Math.Abs(ldTimeDifferenceDeviceSystem) < 10)
                        {
                            Console.WriteLine("Timedifference < 10 minutes");
                            Util.WriteToFile("Timedifference < 10 minutes");
                            // A failed refresh is shown as not authenticated and closes this
                            // sheet, but the chooser stays open.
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
                                    ProgressDialogController.Instance.Dismiss();
                                    cDialog.ShowDialog(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.UserNotAuthenticated);
                                    this.Dismiss();
                                });
                            }
                        }
                        else
                        {
                            Console.WriteLine("Timedifference > 10 minutes");
                            Util.WriteToFile("Timedifference > 10 minutes");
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
                else
                {
                    InvokeOnMainThread(delegate
                    {
                        ProgressDialogController.Instance.Dismiss();

                        cDialog.ShowDialog(Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Error_BluetoothPasskeyInvalid);

                        this.Dismiss();

                        if (DeviceChooserController.Instance != null)
                        {
                            DeviceChooserController.Instance.Dismiss();
                        }
                    });
                    // Runs on the worker right after the UI block is queued, so the link may close
                    // before the error dialog appears.
                    lpQuarovoPumpImport.disconnectAndClose(true);
                }
            });
        }
    }
}
