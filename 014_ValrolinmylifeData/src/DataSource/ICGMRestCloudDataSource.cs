/*
 * Contract for a cloud source of CGM readings, configured by URL and queried per patient and date
 * range.
 */
using System;
using System.Threading.Tasks;

namespace Valrolin.mylife.Data.DataSource
{
    public interface ICGMRestCloudDataSource
    {
        void SetUrl(string ptUrl);
        Task GetCGMReadings(Guid poOnlinePatientId, string ptOldCloudToken, DateTime poDateFrom, DateTime poDateTo);
    }
}
