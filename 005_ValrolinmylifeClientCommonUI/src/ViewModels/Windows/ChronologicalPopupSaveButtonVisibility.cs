/*
 * Converts a chronological popup's mode into the Visibility of its save button: visible only in
 * note-editing mode, collapsed for every other mode, and nothing is converted back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class ChronologicalPopupSaveButtonVisibility : IValueConverter
    {
        #region IValueConverter-Members
        
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // The bound value must be an ePopupMode; a null or differently typed value throws at
            // this unboxing cast.
            cChronologicalViewPopup.ePopupMode editing 
                = (cChronologicalViewPopup.ePopupMode) value;

            if (editing == cChronologicalViewPopup.ePopupMode.NoteEditing) 
                return System.Windows.Visibility.Visible;
            return  System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Returning UnsetValue tells WPF binding not to write anything back to the source.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
