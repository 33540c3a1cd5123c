/*
 * Wraps one text, and an optional position text, as an item for a list control. Both setters raise
 * PropertyChanged so a bound list updates in place, and ToString returns the text for lists shown
 * without an item template.
 */
using System.ComponentModel;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// This class is used for containing a simple text which gets bound into a listbox control.
    /// </summary>
    public class TextWrapperModel : INotifyPropertyChanged
    {
        private string mtText;
        private string mtPosition;
        #region Constructor
        /// <summary>
        /// Sets Text through the property, but no handler can be attached yet, so the event reaches
        /// nobody; Position stays null until assigned.
        /// </summary>
        public TextWrapperModel(string ptText)
        {
            this.Text = ptText;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties
        public string Text
        {
            get { return mtText; }
            set
            {
                mtText = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Text"));
            }
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            return Text;
        }

        public string Position
        {
            get { return mtPosition; }
            set
            {
                mtPosition = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Position)));
            }
        }

        #endregion
    }
}
