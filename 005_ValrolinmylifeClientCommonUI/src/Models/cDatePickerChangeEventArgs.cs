/*
 * Event arguments naming which date picker property caused a change; the cause is fixed at
 * construction and read-only.
 */
using System;

namespace Valrolin.mylife.Client.CommonUI.Models
{
    public class cDatePickerChangeEventArgs : EventArgs
    {
        private readonly eDatePickerProperty moChangeCause;

        public cDatePickerChangeEventArgs(eDatePickerProperty peChangeCause)
        {
            moChangeCause = peChangeCause;
        }

        public eDatePickerProperty ChangeCause
        {
            get { return moChangeCause; }
        }
    }
}
