  /*
   * Plain data holder for a display label, a numeric progress value and a connected-device name.
   */
  namespace Valrolin.mylife.Client.DeviceImport.Models.Messages
{
    public class cImportProgressReportMessage_deleteme
    {
        public string LabelToDisplay
        {
            set; get;
        }

        public double Value { set; get; }

        public string ConnectedDevice
        {
            get; set;
        }
    }
}
