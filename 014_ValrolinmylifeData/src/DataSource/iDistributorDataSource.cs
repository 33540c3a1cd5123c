/*
 * Declares storage for distributor records: listing all of them, and adding, editing and deleting
 * either one or a list at a time. Each of these changes reports a bool. It also lists distributor
 * countries and looks up distributors by country name.
 */
using System.Collections.Generic;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    public interface iDistributorDataSource
    {
        List<cValrolinDistributorDTO> GetAllDistributors();
        
        bool AddDistributor(cValrolinDistributorDTO poDistributor);
        
        bool AddDistributors(List<cValrolinDistributorDTO> pcolDistributors);

        bool EditDistributor(cValrolinDistributorDTO poDistributor);
        
        bool EditDistributors(List<cValrolinDistributorDTO> plcolDistributors);
        
        bool DeleteDistributor(cValrolinDistributorDTO poDistributor);
        
        bool DeleteDistributors(List<cValrolinDistributorDTO> pcolDistributor);

        List<string> GetDistributorCountries();

        cValrolinDistributorDTO[] GetValrolinDistributors(string pCountryName);
    }
}
