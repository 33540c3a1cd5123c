/*
 * Code-behind that only loads the ManagePatient XAML. All behaviour lives in markup and the
 * UserControlViewBase base.
 */
using Valrolin.mylife.Client.CommonUI;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for ManagePatient.xaml
    /// </summary>
    public partial class ManagePatient : UserControlViewBase
    {
        public ManagePatient()
        {
            this.InitializeComponent();
        }
    }
}
