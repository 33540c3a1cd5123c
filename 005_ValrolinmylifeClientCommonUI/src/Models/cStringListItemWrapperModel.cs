/*
 * String wrapper for list items that raises PropertyChanged for Text so bound views update.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Valrolin.mylife.Client.CommonUI.Models
{
    public class cStringListItemWrapperModel : INotifyPropertyChanged
    {
        private string mtText;

        public cStringListItemWrapperModel(string ptText)
        {
            Text = ptText;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return mtText; }
            set
            {
                // PropertyChanged fires on every assignment, even when the value is unchanged; the
                // constructor's assignment also raises it, but no one can be subscribed yet.
                mtText = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        private void OnPropertyChanged(string ptProperty)
        {
            // With no subscribers the event is null, and the null-conditional call skips it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ptProperty));
        }
    }
}
