/*
 * Maps a chronological popup's mode to an editable flag, true only in note-editing mode, which is
 * the exact negation of the read-only converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class ChronologicalViewPopupTextEditable : IValueConverter
    {
        #region IValueConverter-Members
        
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A null or non-ePopupMode value throws here; the converter has no default for bad
            // input.
            cChronologicalViewPopup.ePopupMode editing 
                = (cChronologicalViewPopup.ePopupMode) value;

            if (editing == cChronologicalViewPopup.ePopupMode.NoteEditing) 
                return true;
            return false;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // UnsetValue stops the binding from pushing any value back into the mode property.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
