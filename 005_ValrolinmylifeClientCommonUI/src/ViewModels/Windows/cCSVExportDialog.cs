/*
 * Holds the state of a CSV export dialog, a file name and whether to include the SN column, and
 * implements WPF's INotifyDataErrorInfo so the view can show validation messages. Validation is
 * driven from outside: a caller checks a property and reports the outcome through
 * UpdateValidationErrors. That call keeps a per-property dictionary of messages and raises
 * ErrorsChanged, which makes the view re-query GetErrors.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cCSVExportDialog : ViewModelBase, INotifyDataErrorInfo
    {

        private string mtFileName;
        private bool mbIncludeSN;

        public string FileName
        {
            get
            {
                return mtFileName;
            }
            set
            {
                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                Set(() => FileName, ref mtFileName, value);
            }
        }

        public bool IncludeSN
        {
            get
            {
                return mbIncludeSN;
            }
            set
            {
                Set(() => IncludeSN, ref mbIncludeSN, value);
            }
        }

        #region Validation
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// The dialog counts as invalid while at least one property still has an entry in the
        /// dictionary.
        /// </summary>
        public bool HasErrors => mdicValidationErrors.Count > 0;

        public IEnumerable GetErrors(string ptProperty)
        {
            // A null or empty name, which WPF uses to ask for entity-level errors, and a property
            // with no errors both return null rather than an empty list.
            if (string.IsNullOrEmpty(ptProperty)) return null;
            if (!mdicValidationErrors.ContainsKey(ptProperty)) return null;
            return mdicValidationErrors[ptProperty];
        }

        /// <summary>
        /// Keys are property names; a key is present only while that property is invalid, so
        /// HasErrors can rely on the count.
        /// </summary>
        private Dictionary<string, ICollection<string>> mdicValidationErrors
            = new Dictionary<string, ICollection<string>>();

        /// <summary>
        /// Marking a property valid removes its entry and raises ErrorsChanged only if there was
        /// one. Marking it invalid replaces any earlier messages with this single message and
        /// always raises the event, even when the text has not changed.
        /// </summary>
        public void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
        {
            ICollection<string> panLocalErrors = null;
            if (pbValid)
            {
                if (mdicValidationErrors.ContainsKey(ptPropertyName))
                {
                    mdicValidationErrors.Remove(ptPropertyName);
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(ptPropertyName));
                }
                return;
            }
            panLocalErrors = new List<string>()
            {
                ptErrorMessage
            };
            // The indexer overwrites instead of appending, so two failed checks in a row leave
            // only the second message.
            mdicValidationErrors[ptPropertyName] = panLocalErrors;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(ptPropertyName));
        }
        #endregion // validation
    }
}
