/*
 * Fills a list with one model per serial port name found when the dialog is built; the list is not
 * refreshed afterwards.
 */
using System.IO.Ports;
using System.Linq;
using System.Windows;
using Valrolin.mylife.Client.CommonUI.Models;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
    /// <summary>
    /// Lists the PC's serial ports; ShowDialog returns true once a port is chosen.
    /// </summary>
    public partial class SerialPortSelection : Window
    {
        public SerialPortSelection()
        {
            InitializeComponent();
            lstPorts.ItemsSource = SerialPort.GetPortNames().Select(ltName => new cSerialPortModel(ltName)).ToList();
        }

        public cSerialPortModel SelectedPort => lstPorts.SelectedItem as cSerialPortModel;

        private void btnOk_Clicked(object poSender, RoutedEventArgs poArgs)
        {
            // Without a selection, OK does nothing and the dialog stays open; setting DialogResult
            // closes a window that was shown with ShowDialog.
            if (SelectedPort != null)
            {
                DialogResult = true;
            }
        }
    }
}
