/*
 * Treats a blood glucose event as a control measurement when its marker text contains "CS".
 */
using System.Linq;

namespace Valrolin.mylife.Client.Entities.Event
{
    public static class cEventBGExtension
    {
        #region Methods
        public static bool IsControlMeasurement(this cEventBg poSelf)
        {
            return poSelf.Marker?.Contains("CS") ?? false;
        }
        #endregion
    }

}
