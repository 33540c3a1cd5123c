/*
 * Pairs the outcome of a patient consent dialog with the timestamp the caller supplies. Both
 * properties stay settable after construction.
 */
using System;

namespace Valrolin.mylife.Client.Services
{
    public class cDisplayPatientConsentDialogResult
    {
        public DateTime ConfirmationTimeStamp { get; set; }
        public bool Confirmed { get; set; }

        public cDisplayPatientConsentDialogResult(bool pbConfirmation, DateTime pdtTimeStamp)
        {
            ConfirmationTimeStamp = pdtTimeStamp;
            Confirmed = pbConfirmation;
        }
    }
}
