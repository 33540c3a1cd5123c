/*
 * Maps a chronological popup's mode to a text box read-only flag: false in note-editing mode so
 * text can be typed, true in every other mode.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class ChronologicalViewPopupTextBoxReadOnly : IValueConverter
    {
        #region IValueConverter-Members
        
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A null or non-ePopupMode value throws at this unboxing cast instead of falling back
            // to read-only.
            cChronologicalViewPopup.ePopupMode editing 
                = (cChronologicalViewPopup.ePopupMode) value;

            if (editing == cChronologicalViewPopup.ePopupMode.NoteEditing) 
                return false;
            return true;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // UnsetValue makes the binding skip the write-back, so the view never changes the
            // popup mode through this converter.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
