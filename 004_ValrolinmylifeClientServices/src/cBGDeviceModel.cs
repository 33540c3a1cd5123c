/*
 * Describes a selectable blood glucose device by display name, icon path, integer GUID and whether
 * a port must be chosen. The parameterized constructor starts PortNumber at 0.
 */
namespace Valrolin.mylife.Client.Services
{
    public class cBGDeviceModel
    {
        public cBGDeviceModel()
        {
            
        }

        public cBGDeviceModel(string ptName, string ptDorbetiaIconPath, int piDorbetiaGUID, bool pbIsPortselectionNeeded = false)
        {
            Name = ptName;
            IconPath = ptDorbetiaIconPath;
            DorbetiaGUID = piDorbetiaGUID;
            IsPortSelectionNeeded = pbIsPortselectionNeeded;
            PortNumber = 0;
        }

        public string Name { get; set; }
        public string IconPath { get; set; }
        public int DorbetiaGUID { get; set; }
        public int PortNumber { get; set; }
        public bool IsPortSelectionNeeded { get; set; }
        /// <summary>
        /// This property is typed as object, so callers must cast whatever they store in it.
        /// </summary>
        public object cDeviceImportDorbetiaDevice { get; set; }
    }
}
