/*
 * Shows a sheet where the user picks a patient and registers the connected device with the web
 * service, then imports its data. The device is either a QuarovoPump or a Unio device, chosen by
 * the pump importer's mode. ViewDidLoad fills the patient popup from the shared cUIPatientService
 * and labels the device, and picking an entry writes the selected patient back into that service.
 * The add button shows a progress sheet, then registers the device through cSyncServices on a
 * background task; AppKit work is sent to the main thread with InvokeOnMainThread. On success the
 * progress sheet is replaced and the matching import runs, ending in one result dialog. On a false
 * result the pump connection and the open sheets are closed, and cancel closes them without
 * registering.
 */
using AppKit;
using Valrolin.mylife.Core.AppLanguage;
using MacUploader.Unio.Exceptions;
using MacUploader.QuarovoPump.Exceptions;
using System;
using System.Linq;
using System.Threading.Tasks;

using Foundation;

namespace MacUploader
{
    /// <summary>
    /// Exposes the managed class to the Objective-C runtime under this name, so the storyboard can
    /// create it; PatientChooserController opens it with the storyboard identifier
    /// "AddPumpToPatient".
    /// </summary>
    [Register("AddPumpToPatientController")]
    public class AddPumpToPatientController : NSViewController

    {
  
        /// <summary>
        /// Lists patient names in the order GetPatientNames returns them, so a popup index maps
        /// back to a patient through GetPatientForIndex and GetIndexOfPatientDTO.
        /// </summary>
        [Outlet]
        NSPopUpButton cboPatientChooser { get; set; }


        [Outlet]
        NSButton cmdAddDeviceToPatient { get; set; }

        [Outlet]
        NSButton cmdCancel { get; set; }

   
        /// <summary>
        /// Set once in ViewDidLoad to a device-kind prefix plus the device number, for example
        /// "Unio " followed by the number; left unset if the lookup throws.
        /// </summary>
        [Outlet]
        NSTextField lblDeviceId { get; set; }

        [Outlet]
        NSTextField lblDeviceLabel { get; set; }

        [Outlet]
        NSTextField lblNotificationText { get; set; }

        // Set when the registration itself threw and its failure dialog was already shown.
        private bool mbDeviceRegistrationFailed;

        /// <summary>
        /// Called when the storyboard creates the controller; outlets are not yet available here,
        /// so setup is done in ViewDidLoad.
        /// </summary>
        public AddPumpToPatientController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();


            // The patient list does not depend on the device lookup below, so it is filled even
            // when that lookup fails and the sheet closes.
            setcboPatientChooser();

            cmdCancel.SetTitleWithMnemonic(MylifeTranslation.Cancel);
            cmdAddDeviceToPatient.SetTitleWithMnemonic(MylifeTranslation.AssignDeviceToPatien);

            lblDeviceLabel.StringValue = MylifeTranslation.ConnectedDevice;

            lblNotificationText.StringValue = MylifeTranslation.DeviceIsNotAssignedToPatient;

            // Reading the device number can throw; the failure path shows a dialog, logs it and
            // closes this sheet, leaving nothing to register.
            try
            {

                cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport();
                // In QuarovoPump mode the number comes from a fresh cQuarovoPumpImport; otherwise
                // it comes from the importer returned by cUnioImport.getImporter.
                if (loQuarovoPumpImport.GetYpsopumpMode()) { lblDeviceId.StringValue = "QuarovoPump " + loQuarovoPumpImport.getCurrentDeviceNr(); }
                else
                {
                    cUnioImport loUnioImport = cUnioImport.getImporter();

                    lblDeviceId.StringValue = "Unio " + loUnioImport.getCurrentDeviceNr();
                }

            }
            catch (Exception ex)
            {
                {
                    // The localized failure text is followed by a new line and the exception
                    // message in parentheses, e.g. message "timeout" gives
                    // "<SyncFailedMac>\n(timeout)".
                    string ltDialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + ex.Message + ")";

                    InvokeOnMainThread(() =>
                    {

                        cDialog.ShowDialog(ltDialogMessage);

                        Util.WriteToFile("cboPatientChooserAction = " + ltDialogMessage);

                        Dismiss();

                    });
                }
            }

        }

        /// <summary>
        /// Adds every patient name and then selects the row of the patient already held as
        /// SelectedPatient in the shared service; with an empty list nothing is added or selected.
        /// </summary>
        public void setcboPatientChooser()
        {
            Util.WriteToFile("setcboPatientChooser");
            Util.WriteToFile("getPatientList().Count = " + cUIPatientService.Instance.GetPatientList().Count);

            if (cUIPatientService.Instance.GetPatientList().Count != 0)
            {
                cboPatientChooser.AddItems(cUIPatientService.Instance.GetPatientNames());
                cboPatientChooser.SelectItem(cUIPatientService.Instance.GetIndexOfPatientDTO(cUIPatientService.Instance.SelectedPatient));
                
            }
           
        }

        /// <summary>
        /// Asks cSyncServices for a device string and awaits its registration, returning the
        /// service's answer. A thrown exception also yields false, but first sets
        /// mbDeviceRegistrationFailed and shows its own dialog. The caller relies on that flag to
        /// tell the two false cases apart.
        /// </summary>
        public async Task<bool> addNewDeviceToWs()
        {
            Util.WriteToFile("addNewDeviceToWs");
            // Cleared on each call so a failure from an earlier attempt cannot suppress the
            // not-mapped dialog for this one.
            mbDeviceRegistrationFailed = false;

            try
            {
                string deviceString = cSyncServices.Instance.createNewDeviceString();
                bool x = await cSyncServices.Instance.addNewDeviceAsync(deviceString);

                return x;
            }
            catch (Exception ex)
            {
                Util.WriteToFile("addNewDeviceToWs  " + ex.StackTrace);
                mbDeviceRegistrationFailed = true;

                // The caller skips closing the progress sheet when the flag is set, so it is
                // closed here together with the error dialog.
                InvokeOnMainThread(() =>
                {

                    ProgressDialogController.Instance.Dismiss();
                    cDialog.ShowDialog(MylifeTranslation.SyncFailedMac);

                });

                Console.WriteLine(ex.Message);
                return false;
            }


        }




        /// <summary>
        /// Closes this sheet; it is used after the import result dialog and on the failure paths.
        /// </summary>
        public void Dismiss()
        {
            DismissViewController(this);
        }

        /// <summary>
        /// Converts the popup's native index to int and stores the matching patient as the shared
        /// SelectedPatient.
        /// </summary>
        [Action("cboPatientChooserAction:")]
        void cboPatientChooserAction(NSObject sender)
        {
            Util.WriteToFile("cboPatientChooserAction  ");

            cUIPatientService.Instance.SelectedPatient = cUIPatientService.Instance.GetPatientForIndex((int)cboPatientChooser.IndexOfSelectedItem);
       
        }

        /// <summary>
        /// Starts the registration and import on Task.Run and does not await the task, so the
        /// handler returns at once and the UI stays responsive.
        /// </summary>
        [Action("cmdAddDeviceToPatientAction:")]
        void cmdAddDeviceToPatientAction(NSObject sender)
        {
            // The progress sheet is shown before the registration below starts.
            InvokeOnMainThread(() =>
            {

                // Creates the progress sheet from the storyboard; its text is then set through the
                // static ProgressDialogController.Instance, not through the created object.
                PresentViewControllerAsSheet(Storyboard.InstantiateControllerWithIdentifier("ProgressDialog") as ProgressDialogController);


                ProgressDialogController.Instance.setDiaText(MylifeTranslation.AssignDeviceToPatien + " ...");


            });

            // Registration succeeds: this block imports and returns early. Registration returns
            // false: control falls through to the cleanup after the if block.
            var loAddDeviceToWs = Task.Run(async () => { 
            
                   if (await addNewDeviceToWs()) {


                    // This importer's mode decides which import runs below, and in pump mode the
                    // same instance performs the import.
                    cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport();

                    // The inner task only sends the sheet swap to the main thread; awaiting it
                    // requests the swap before the import begins.
                    await Task.Run(async () =>
                    {


                        InvokeOnMainThread(() =>
                        {

                            // The registration progress sheet is closed first and a new one is
                            // shown with the import text.
                            ProgressDialogController.Instance.Dismiss();

                            PresentViewControllerAsSheet(Storyboard.InstantiateControllerWithIdentifier("ProgressDialog") as ProgressDialogController);

                            ProgressDialogController.Instance.setDiaText(MylifeTranslation.ImportDataNevertheless + " ...");


                        });

                       ;

                    });

            

                    // Pump import: the message starts as ImportCompleted and is replaced in a
                    // catch. A cPumpException gets the pump-specific text, and any other exception
                    // gets the generic sync failure text.
                    if (loQuarovoPumpImport.GetYpsopumpMode())
                    {

                        string ltDialogMessage = MylifeTranslation.ImportCompleted;

                        try
                        {
                            cPumpImportResult loPumpImportResult = await loQuarovoPumpImport.importYpsopumpData();

                            // Any result other than SUCCESSFUL rethrows the result's Exception; in
                            // C# throwing a null reference raises NullReferenceException, which
                            // the general catch below handles.
                            if (loPumpImportResult.ImportResult != cPumpImportResult.ePumpImportResult.SUCCESSFUL) {throw loPumpImportResult.Exception; };

                        }
                        catch (cPumpException loEx)
                        {
                            // Error_ReadingOutPump is a format string whose placeholder receives
                            // the exception message.
                            ltDialogMessage = String.Format(MylifeTranslation.Error_ReadingOutPump, loEx.Message);

                            Util.WriteToFile("cboPatientChooserAction = " + ltDialogMessage);

                        }
                        catch (Exception loEx)
                        {

                            ltDialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + loEx.Message + ")";

                         }
                        finally
                        {

                            // Runs on success and on failure, so the dialog, the log line and the
                            // closing of this sheet happen once whatever the import outcome.
                            InvokeOnMainThread(() =>
                            {

                                cDialog.ShowDialog(ltDialogMessage);
                                Util.WriteToFile("cboPatientChooserAction = " + ltDialogMessage);

                                Dismiss();

                            });


                        }

                    }
                    else
                    {

                        // Unio import: only NOT_SUCCESSFUL rethrows here, unlike the pump branch
                        // above, so other result values keep the ImportCompleted message.
                        string ltDialogMessage = MylifeTranslation.ImportCompleted;

                        try
                        {

                            cUnioImport loUnioImport = cUnioImport.getImporter();

                            cPumpImportResult loResult = await loUnioImport.ImportData();

                            if (loResult.ImportResult == cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL) { throw loResult.Exception; }

                        }
                        catch (cUnioException loEx)
                        {

                            // Error_ReadingOutUnio is a format string whose placeholder receives
                            // the exception message.
                            ltDialogMessage = String.Format(MylifeTranslation.Error_ReadingOutUnio, loEx.Message);

                            Util.WriteToFile("cboPatientChooserAction = " + ltDialogMessage);


                        }
                        catch (Exception loEx)
                        {

                            ltDialogMessage = MylifeTranslation.SyncFailedMac + Environment.NewLine + "(" + loEx.Message + ")";

                            Util.WriteToFile("cboPatientChooserAction = " + ltDialogMessage);

                        }
                        finally
                        {

                            InvokeOnMainThread(() =>
                            {

                                cDialog.ShowDialog(ltDialogMessage);
                                Util.WriteToFile("cboPatientChooserAction = " + ltDialogMessage);
                                Dismiss();
                                // After a Unio import the patient chooser is closed too, when one
                                // has registered itself as Instance.
                                if (PatientChooserController.Instance != null)
                                {
                                    PatientChooserController.Instance.Dismiss();
                                }

                            });

                        }

                    }

                    // Skips the cleanup below, which is only for a registration that returned
                    // false.
                    return;

            

                   }

                


                // Registration returned false, because it was rejected or threw; in pump mode the
                // connection is closed with a reset before the sheets go.
                cQuarovoPumpImport loTempQuarovoPumpImport = new cQuarovoPumpImport();
                if (loTempQuarovoPumpImport.GetYpsopumpMode()) { 

                    loTempQuarovoPumpImport.disconnectAndClose(doReset: true);
                
                }


                InvokeOnMainThread(() =>
                {
                  
                    // The device chooser is closed if one exists, then this sheet.
                    if (DeviceChooserController.Instance != null)
                    {
                        DeviceChooserController.Instance.Dismiss();
                    }

                    Dismiss();
                  
                    // When the registration threw, addNewDeviceToWs has already closed the
                    // progress sheet and shown an error. So the not-mapped dialog and the closing
                    // are done only for a plain false answer.
                    if (!mbDeviceRegistrationFailed)
                    {
                        ProgressDialogController.Instance.Dismiss();
                        cDialog.ShowDialog(MylifeTranslation.DeviceNotMappedMac);
                    }

                });
            });
        }

        /// <summary>
        /// Closes the pump connection with a reset in pump mode, then dismisses this sheet and any
        /// open device chooser; nothing is registered.
        /// </summary>
        [Action("cmdCancelAction:")]
        void cmdCancelAction(NSObject sender)
        {
            cQuarovoPumpImport loQuarovoPumpImport = new cQuarovoPumpImport();
            if (loQuarovoPumpImport.GetYpsopumpMode())
            {
                loQuarovoPumpImport.disconnectAndClose(doReset: true);
            }
           
            DismissController(this);
      
            if (DeviceChooserController.Instance != null)
                {
                    DeviceChooserController.Instance.Dismiss();
                }
        }

        /// <summary>
        /// Disposes each outlet that is still set and clears it; the null checks let the method run
        /// again without disposing twice.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (cboPatientChooser != null)
            {
                cboPatientChooser.Dispose();
                cboPatientChooser = null;
            }

            if (cmdAddDeviceToPatient != null)
            {
                cmdAddDeviceToPatient.Dispose();
                cmdAddDeviceToPatient = null;
            }

            if (cmdCancel != null)
            {
                cmdCancel.Dispose();
                cmdCancel = null;
            }

            if (lblDeviceId != null)
            {
                lblDeviceId.Dispose();
                lblDeviceId = null;
            }

            if (lblDeviceLabel != null)
            {
                lblDeviceLabel.Dispose();
                lblDeviceLabel = null;
            }

            if (lblNotificationText != null)
            {
                lblNotificationText.Dispose();
                lblNotificationText = null;
            }
        }
    }
}
