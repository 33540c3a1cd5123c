/*
 * Code-behind for the patient therapy view. A delete button on each device item passes that item's
 * cDevicePresenter to the view model's DeleteDeviceCommand.
 */
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for PatientTherapy.xaml
    /// </summary>
    public partial class PatientTherapy : UserControlViewBase
    {
        public PatientTherapy()
        {
            this.InitializeComponent();
        }

        private void btnDeleteDevice_clicked(object poSender, System.Windows.RoutedEventArgs poRoutedEventArgs)
        {
            // The button's DataContext must be the cDevicePresenter of its item. These hard casts
            // throw when the sender or either context has another type. A null view model skips
            // the command.
            cDevicePresenter oDevicePresenter = (cDevicePresenter)((Button)poSender).DataContext;
            cEditPatientTherapyControl oEditPatientTherapyControl = (cEditPatientTherapyControl)this.DataContext;

            oEditPatientTherapyControl?.DeleteDeviceCommand.Execute(oDevicePresenter);
        }
    }
}
