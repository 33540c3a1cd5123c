using System.Linq;

namespace Valrolin.mylife.Client.CommonUI.Models
{
    /// <summary>
    /// A serial port by name ("COM3") and number (3).
    /// </summary>
    public class cSerialPortModel
    {
        public cSerialPortModel(string ptName)
        {
            Name = ptName;
            int.TryParse(new string(ptName.Where(char.IsDigit).ToArray()), out int liPortNo);
            PortNo = liPortNo;
        }

        public string Name { get; }

        public int PortNo { get; }
    }
}
