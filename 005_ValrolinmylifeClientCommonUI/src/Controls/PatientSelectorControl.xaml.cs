/*
 * Code-behind for a user control. Whenever its DataContext becomes a cPatientSelectorControl, it
 * copies AutoCompleteBox.ShowDefaultPatientList into that object's ShowPatients.
 */
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// Interaktionslogik für PatientSelectorControl.xaml
    /// </summary>
    public partial class PatientSelectorControl : UserControl
    {
        public PatientSelectorControl()
        {
            this.InitializeComponent();
            DataContextChanged += PatientSelectorControl_DataContextChanged;

        }

        private void PatientSelectorControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The exact type comparison skips subclasses of cPatientSelectorControl. A null
            // DataContext, or one of another type, leaves everything unchanged.
            if (DataContext != null)
                if (DataContext.GetType() == typeof(cPatientSelectorControl))
                    (DataContext as cPatientSelectorControl).ShowPatients = AutoCompleteBox.ShowDefaultPatientList;
        }
    }
}
