using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Notice shown by the patient pages while no patient is selected.
    /// </summary>
    public partial class NoPatientSelected : UserControl
    {
        public NoPatientSelected()
        {
            InitializeComponent();
        }
    }
}
