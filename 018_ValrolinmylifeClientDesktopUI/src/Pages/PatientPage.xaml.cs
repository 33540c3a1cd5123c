/*
 * Code-behind for the patient page; its constructor only loads the XAML content.
 */
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    public partial class PatientPage : UserControlViewBase
    {
        public PatientPage()
        {
            this.InitializeComponent();
        }
    }
}
