/*
 * Shows a sheet where the user picks a patient and imports data from the connected device, a
 * QuarovoPump or a Unio device by the pump importer's mode. Import shows a progress sheet and asks
 * cUIPatientService which patient the device belongs to. Then it branches: no patient opens the
 * AddPumpToPatient sheet, a patient other than the selected one opens the WrongPatient sheet, and
 * a match runs the device-specific import. The import helpers show one result dialog, pass the
 * server URL to Process.Start after success, and close this sheet. The static Instance lets other
 * controllers close this sheet, as AddPumpToPatientController does after a Unio import.
 */
using MacUploader.Unio.Exceptions;
using MacUploader.QuarovoPump.Exceptions;
using System;
using AppKit;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using Valrolin.mylife.Core.AppLanguage;
using System.Diagnostics;
using Valrolin.mylife.Data.EntitiesWS;

namespace MacUploader
{
    /// <summary>
    /// Exposes the managed class to the Objective-C runtime under this name so the storyboard can
    /// create it.
    /// </summary>
    [Register("PatientChooserController")]
    public class PatientChooserController : NSViewController
    {
        [Outlet]
        NSPopUpButton cboPatientChooser { get; set; }

        [Outlet]
        NSButton cmdCancel { get; set; }

        [Outlet]
        NSButton cmdImport { get; set; }

        /// <summary>
        /// Set in ViewDidLoad to the most recently loaded chooser and never cleared here, so it may
        /// refer to a sheet that is already closed.
        /// </summary>
        public static PatientChooserController Instance { get; private set; }

        public PatientChooserController(IntPtr handle) : base(handle)
        {

        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            cmdCancel.SetTitleWithMnemonic(MylifeTranslation.Cancel);
            cmdImport.SetTitleWithMnemonic(MylifeTranslation.ImportDataNevertheless);

            setcboPatientChooser();
            // Assigned only after the popup is filled, at the end of loading.
            Instance = this;
            Util.WriteToFile("PatientChooserController ");
        }

        /// <summary>
        /// Adds the names without preselecting a patient in the shared service; SelectedPatient and
        /// its position change only through cboPatientChooserAction.
        /// </summary>
        public void setcboPatientChooser()
        {

            if (cUIPatientService.Instance.GetPatientList().Any())
            {
                cboPatientChooser.AddItems(cUIPatientService.Instance.GetPatientNames());
            }
    
      
        }

        [Action("cboPatientChooserAction:")]
        void cboPatientChooserAction(NSObject sender)
        {

            // Stores both the patient and its popup position in the shared service, so both
            // describe the same row.
            cUIPatientService.Instance.SelectedPatient = cUIPatientService.Instance.GetPatientForIndex((int)cboPatientChooser.IndexOfSelectedItem);
            cUIPatientService.Instance.SelectedPatientPosition = (int)cboPatientChooser.IndexOfSelectedItem;
        }

        [Action("cmdCancelAction:")]
        void cmdCancelAction(NSObject sender)
        {
            // A fresh importer is created only to ask the mode; in pump mode the connection is
            // closed and the dongle reset.
            cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport();
            if (loQuarovoPumpImport.GetYpsopumpMode())
            {
                loQuarovoPumpImport.disconnectAndClose(doReset: true);
            }
            
            // Closes this sheet before the device chooser behind it.
            DismissController(this);

      
                if (DeviceChooserController.Instance != null)
                {
                    DeviceChooserController.Instance.Dismiss();
                }
        }

        /// <summary>
        /// Sets the progress text and awaits the Unio import; only NOT_SUCCESSFUL rethrows. The
        /// catches pick the message by exception type and log the stack trace. The finally block
        /// shows the dialog, passes the server URL to Process.Start on success, and closes this
        /// sheet after a 10 ms pause.
        /// </summary>
        private async Task ImportUnio()
        {

            InvokeOnMainThread(() =>
            {
                ProgressDialogController.Instance.setDiaText(MylifeTranslation.ImportDataNevertheless + " ...");
            });

            string ltDialogMessage = MylifeTranslation.ImportCompleted;
                    
            try
            {
                cPumpImportResult loPumpImportResult  = await cUnioImport.getImporter().ImportData();

                if (loPumpImportResult.ImportResult == cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL) { throw loPumpImportResult.Exception; };

         

            }
            catch (cUnioException loEx)
            {

                Util.WriteToFile("PatientChooserController" + loEx.StackTrace + "Message = " + loEx.Message);
                ltDialogMessage = string.Format(MylifeTranslation.Error_ReadingOutUnio, loEx.Message);

            }
            catch (Exception loEx)
            {
                Util.WriteToFile("PatientChooserController" + loEx.StackTrace + "Message = " + loEx.Message);
                ltDialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + loEx.Message + ")";

            }
            finally
            {


                InvokeOnMainThread(() =>
                {

                    cDialog.ShowDialog(ltDialogMessage);

                });



                // Success is detected by comparing the message with ImportCompleted, which holds
                // only when neither catch replaced it.
                if (ltDialogMessage == MylifeTranslation.ImportCompleted)
                {
                    // The configured server URL is passed to Process.Start only after a successful
                    // import.
                    Process.Start(cSyncServices.Instance.ServerURL);
                }

                await Task.Delay(10);

                InvokeOnMainThread(() =>
                {

                    Dismiss();
                });
            };

        }


        /// <summary>
        /// Receives the importer the caller used to check the mode, so mode check and import use
        /// the same instance. Any result other than SUCCESSFUL rethrows its Exception. Unlike
        /// ImportUnio, it closes the sheet without a pause.
        /// </summary>
        private async Task ImportQuarovoPump(cQuarovoPumpImport loQuarovoPumpImport)
        {

            InvokeOnMainThread(() =>
            {
                ProgressDialogController.Instance.setDiaText(MylifeTranslation.ImportQuarovoPumpData + " ...");
            });

            string ltDialogMessage = MylifeTranslation.ImportCompleted;

            try
            {
                cPumpImportResult loPumpImportResult = await loQuarovoPumpImport.importYpsopumpData();

                if (loPumpImportResult.ImportResult != cPumpImportResult.ePumpImportResult.SUCCESSFUL) { throw loPumpImportResult.Exception; };

            }
            catch (cPumpException loEx)
            {
                Util.WriteToFile("PatientChooserController" + loEx.StackTrace + "Message = " + loEx.Message);
                ltDialogMessage = String.Format(MylifeTranslation.Error_ReadingOutPump, loEx.Message);

            }
            catch (Exception loEx)
            {
                Util.WriteToFile("PatientChooserController" + loEx.StackTrace + "Message = " + loEx.Message);
                ltDialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + loEx.Message + ")";
            }
            finally
            {

                InvokeOnMainThread(() =>
                {

                    cDialog.ShowDialog(ltDialogMessage);
           
                });


                if (ltDialogMessage == MylifeTranslation.ImportCompleted)
                {
                    Process.Start(cSyncServices.Instance.ServerURL);
                }

                InvokeOnMainThread(() =>
                {

                    Dismiss();
                });

            }

        }


        /// <summary>
        /// Registered as an async void action. It does nothing when the popup has no selected item.
        /// Otherwise it shows the progress sheet, disables the import button and runs the lookup
        /// and import on a background task.
        /// </summary>
        [Action("cmdImportAction:")]
        async void cmdImportAction(NSObject sender)
        {
            
            if (cboPatientChooser.SelectedItem == null) { return;
            }
           
            // The progress sheet is requested on the main thread before the device is queried.
            await Task.Run(async () =>
            {
                InvokeOnMainThread(() =>
                {

                     PresentViewControllerAsSheet(Storyboard.InstantiateControllerWithIdentifier("ProgressDialog") as ProgressDialogController);
                    

                    ProgressDialogController.Instance.setDiaText(MylifeTranslation.ReadingDataFromDevice + " ...");


                });

            });

            // Only the general catch below turns the button back on; the other paths leave it off
            // or close the sheet.
            SetEnabledImportButton(false);

            await Task.Run(async () =>
            {
                try
                {

                    // The type code is 1 in pump mode and 3 otherwise; together with the device
                    // number it is the key for GetPatientForDevice.
                    int lidType;
                    string lDeviceNr;
                    cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport();

                    if (loQuarovoPumpImport.GetYpsopumpMode()) 
                    {
                        lidType = 1;
                       lDeviceNr= loQuarovoPumpImport.getCurrentDeviceNr();
                    }
                    else
                    {
                           
                        cUnioImport loUnioImport = cUnioImport.getImporter();

                        loUnioImport.getRealUnioId();
                        lDeviceNr = loUnioImport.getCurrentDeviceNr();
                        lidType = 3;
                    }

                    // A null result means the device is not mapped to any patient.
                    cPatientNamesDTO lloPatientDTO = cUIPatientService.Instance.GetPatientForDevice(lidType, lDeviceNr, false);
                  
                    // Unmapped device: the progress sheet closes and the AddPumpToPatient sheet
                    // opens; that sheet registers the device and runs the import itself.
                    if (lloPatientDTO == null)
                    {
                        InvokeOnMainThread(() =>
                        {
                            ProgressDialogController.Instance.Dismiss();

                                PresentViewControllerAsSheet(Storyboard.InstantiateControllerWithIdentifier("AddPumpToPatient") as AddPumpToPatientController);
                        
                        });

                        return;
                    }

                    // Mapped to a patient other than the selected one: the WrongPatient sheet
                    // opens and nothing is imported.
                    if (lloPatientDTO != cUIPatientService.Instance.SelectedPatient)
                    {

                        InvokeOnMainThread(() =>
                        {

                            ProgressDialogController.Instance.Dismiss();


                                PresentViewControllerAsSheet(Storyboard.InstantiateControllerWithIdentifier("WrongPatient") as WrongPatientController);
                        
                        });
                        return;
                    }



                    // The importer asked for the mode above decides which helper runs; both
                    // helpers catch their own import errors and show the result.
                    if (loQuarovoPumpImport.GetYpsopumpMode())
                    { 
                    
                        await ImportQuarovoPump(loQuarovoPumpImport);
                       
                    }
                    else
                    {

                        await ImportUnio();

                    }


                }
                catch (cPumpException loEx)
                {
                    Util.WriteToFile("PatientChooserController" + loEx.StackTrace + "Message = " + loEx.Message);
                    Console.WriteLine(loEx.Message);

                    
                    InvokeOnMainThread(() =>
                    {

                        ProgressDialogController.Instance.Dismiss();
                        cDialog.ShowDialog(String.Format(MylifeTranslation.Error_ReadingOutPump, loEx.Message));

                    });

                }
                catch (cUnioException loEx)
                {
                    Console.WriteLine(loEx.Message);

                    InvokeOnMainThread(() =>
                    {

                        ProgressDialogController.Instance.Dismiss();
                        cDialog.ShowDialog(String.Format(MylifeTranslation.Error_ReadingOutUnio, loEx.Message));

                    });

                }
                catch (Exception loEx)

                {
                    Util.WriteToFile("PatientChooserController" + loEx.StackTrace + "Message = " + loEx.Message);
                    Console.WriteLine(loEx.Message);

                    InvokeOnMainThread(() =>
                    {

                        ProgressDialogController.Instance.Dismiss();
                        SetEnabledImportButton(true);
                        cDialog.ShowDialog(MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + loEx.Message + ")");

                    });
                }

            });


        }

        /// <summary>
        /// Closes this sheet; it is called by the import helpers and by AddPumpToPatientController
        /// through Instance.
        /// </summary>
        public void Dismiss()
        {
            DismissViewController(this);
        }

        /// <summary>
        /// Disabled while an import starts, and enabled again only after an unexpected error.
        /// </summary>
        public void SetEnabledImportButton(bool pbEnabled)
        {
            cmdImport.Enabled = pbEnabled;
        }

        /// <summary>
        /// Disposes each outlet that is still set and clears it; the null checks make a second call
        /// harmless.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (cboPatientChooser != null)
            {
                cboPatientChooser.Dispose();
                cboPatientChooser = null;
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
        }
    }
}
