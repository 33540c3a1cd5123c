/*
 * Shows the desktop's modal WPF dialogs: a message box, a confirmation for importing out-of-date
 * data, and a patient selection for an unmapped device. Each method blocks until its window is
 * closed and returns what the window or its view model holds.
 */
using System.Windows;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.DesktopUI.DialogWindows;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DesktopUI.Code {
    public class cDesktopDialogService : iDialogService {
        public cDesktopDialogService() {
        }

        // override this method for use within desktop or another window modal dialog
        // poOwner may be null for modal dialog
        public bool? ShowDialog(string ptHeader, string ptContent, bool pbCancelIsVisible, TypeOfMessage peTypeOfMessage, object poOwner) {
            Window loOwner = null;
            // Any owner that is not a Window, including null, leaves the dialog without an owner.
            if (poOwner is Window) {
                loOwner = (Window)poOwner;
            }
            var loMessageDialog = new MessageDialog(ptHeader, ptContent, pbCancelIsVisible, peTypeOfMessage, loOwner);
            return loMessageDialog.ShowDialog();
        }

        public bool? ImportDataDespiteOutOfDate(eOutOfDate peOutOfDate) {
            try {
                aLogger.LogDebug(GetType(), " ImportDataDespiteOutOfDate( eOutOfDate peOutOfDate '" + (peOutOfDate.ToString() ?? "") + "' ) ");
            } catch (System.Exception e) {
                aLogger.LogException(this, e);
            }

            // The returned nullable bool is the window's dialog result.
            var loExportWindow = new ImportDataDespiteOutOfDate(peOutOfDate);
            return loExportWindow.ShowDialog();
        }

        public sDeviceNotMappedResult ShowDeviceNotMapped(cDevice poDevice, iFormatting poFormatting, iDeviceService poDeviceService , iMessageService poMessageService, object poUIPatientService, IExecutionContext poExecutionContext, cLanguageService poLanguageService) {
            var selectionWindow = new DeviceNotMapped();
            // poUIPatientService must be an iUIPatientService; any other type throws
            // InvalidCastException here.
            var deviceNotMappedVm = new CommonUI.ViewModels.Windows.cDeviceNotMapped(poFormatting, poDevice, poDeviceService, poMessageService, (CommonUI.UIServices.iUIPatientService)poUIPatientService, poExecutionContext, poLanguageService);
            selectionWindow.DataContext = deviceNotMappedVm;
            selectionWindow.ShowDialog();
            // The ids are read from the view model after the window closes, whatever way it was
            // closed.
            return new sDeviceNotMappedResult(deviceNotMappedVm.SelectedPatientId, deviceNotMappedVm.DeviceOwnerId);
        }      
    }
}
