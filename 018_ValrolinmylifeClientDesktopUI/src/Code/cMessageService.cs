/*
 * Shows the desktop client's modal WPF dialogs and turns each dialog's outcome into the return
 * value that aMessageService callers expect: a nullable answer, a bool, a result object, or a
 * thrown exception.
 */
using System;
using System.Windows;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.DesktopUI.DialogWindows;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;

namespace Valrolin.mylife.Client.DesktopUI.Code
{
    internal class cMessageService : aMessageService
    {
        /// <summary>
        /// Any error while showing the dialog is logged and displayed, and null is returned. Null
        /// can also come from the dialog's own UserAnswer.
        /// </summary>
        public override bool? PatientExists(cPatient poPatient, iFormatting poFormattingService)
        {
            try
            {
                var patientExistDialog = new PatientExistDialog(poPatient, poFormattingService);
                patientExistDialog.ShowDialog();
                return patientExistDialog.UserAnswer;
            }
            catch (Exception e)
            {
                aLogger.LogException(this, e);
                DisplayException(e, true);
            }

            return null;
        }

        public override bool EnablePatientAdministration()
        {
            var initEnableAdminDialog = new InitEnableAdmin(null);
            // A dialog closed without confirming gives null or false; both become false.
            var loReturnValue = initEnableAdminDialog.ShowDialog();

            if (loReturnValue.HasValue && loReturnValue.Value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override aChoosePatientProfileDialog.ClientServerCancelResult ChooseProfile()
        {
            bool? loAnswer = null;
            ProfileChooseDialog loDialog = null;
            Action action = () =>
            {
                loDialog = new ProfileChooseDialog(null);
                loAnswer = loDialog.ShowDialog();
            };
            // The dialog is run on the UI dispatcher, and the call blocks until it closes, so the
            // captured locals are set before they are read.
            Application.Current.Dispatcher.BeginInvoke(action).Wait();

            // Anything but a confirmed dialog is treated as an error; cancelling does not return a
            // value.
            if (!loAnswer.HasValue || !loAnswer.Value || loDialog == null)
            {
                throw new InvalidOperationException("unexpected answer in ChooseProfile: " + loAnswer);
            }

            return loDialog.ClientServerCancelResult;
        }

        public override cDisplayPatientConsentDialogResult DisplayPatientConstentDialog(IExecutionContext poExecutionContext)
        {
            var poUserAnswer = new PatientPrivacyDialog(poExecutionContext);
            var value = poUserAnswer.ShowDialog();
            // Only a confirmed dialog carries its confirmation time; otherwise DateTime.MinValue
            // is returned with false.
            return value.HasValue && value.Value
                ? new cDisplayPatientConsentDialogResult(true, poUserAnswer.ConfirmationTimeStamp)
                : new cDisplayPatientConsentDialogResult(false, DateTime.MinValue);
        }

        public override Tuple<bool, cUserPreferences> DisplaySetupWizard(IUserDataSource poDataSource, cUserPreferences poPreferences, cLanguageService poLanguageService, iDistributorDataSource poDistrtibutorDataSource, IExecutionContext poContext)
        {
            var loDialog = new SetupWizard(poDataSource, poPreferences, poLanguageService, poDistrtibutorDataSource, poContext);
            loDialog.ShowDialog();

            // Item1 is the wizard's Result, which the execution context uses to decide between
            // saving and exiting; Item2 is the wizard's preference object.
            return new Tuple<bool, cUserPreferences>(loDialog.Result, loDialog.moPreferences);
        }
        public bool? DisplayCSVExportDialog(out string ptFilename, out bool pbIncludeSerialNumber)
        {
            var loDialog = new CSVExportDialog();
            var loReturnValue = loDialog.ShowDialog();
            // The out values are read from Result even when the dialog was cancelled; Item2 is the
            // file name and Item1 is the serial number flag.
            ptFilename = loDialog.Result.Item2;
            pbIncludeSerialNumber = loDialog.Result.Item1;
            return loReturnValue;
        }
    }
}
