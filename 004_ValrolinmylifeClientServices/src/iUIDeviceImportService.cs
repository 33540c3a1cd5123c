using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Service to read pumps and meters from both platforms.
    /// </summary>
    public interface iUIDeviceImportService
    {
        /// <summary>
        /// Get BG Device Model for SiDiary device id
        /// </summary>
        /// <param name="piSiDiaryID"></param>
        /// <returns></returns>
        cBGDeviceModel GetBGDeviceModelForSiDiaryDeviceID(int piSiDiaryID);

        /// <summary>
        /// Event handler signaling that a device read has started.
        /// </summary>
        event DeviceImportStartedDelegate ImportStarted;

        /// <summary>
        /// Event handler signaling that a device read has completed.
        /// </summary>
        event DeviceImportCompletedDelegate ImportCompleted;

        /// <summary>
        /// Makes all BG-Meters from both readers available to the UI.
        /// </summary>
        /// <returns></returns>
        Task<List<cBGDeviceModel>> GetAllBGMeter();

        /// <summary>
        /// Starts QuarovoPump discovery (auto discovery)
        /// </summary>
        bool StartQuarovoPumpDiscovery();

        /// <summary>
        /// Stops QuarovoPump discovery (auto discovery)
        /// </summary>
        void StopQuarovoPumpDiscovery();

        /// <summary>
        /// Read out QuarovoPump
        /// </summary>
        /// <returns></returns>
        Task ReadOutQuarovoPump(cQuarovoPumpModel poPump, bool lbAlreadyDiscovered = false);

        /// <summary>
        /// Read out BGMeter
        /// </summary>
        /// <param name="poBGMeter"></param>
        /// <returns></returns>
        Task ReadOutBGMeter(cBGDeviceModel poBGMeter);

        /// <summary>
        /// Get device model for my life device type id
        /// </summary>
        /// <param name="piMylifeDeviceTypeId"></param>        
        cBGDeviceModel GetDeviceModelForMylifeDeviceTypeId(int piMylifeDeviceTypeId);
    }
}
