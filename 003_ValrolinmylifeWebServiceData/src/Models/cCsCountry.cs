/*
 * Country record with ISO codes, a distributor id, a registration flag, an own-responsibility
 * flag, and the login, service and register URLs used for that country.
 */
namespace Valrolin.mylife.WebService.Data.Models
{
    public class cCsCountry
    {
        public cCsCountry()
        {
        }

        public int Id { get; set; }
        public string IsoAlpha2 { get; set; }
        public string IsoNum3 { get; set; }
        public string Name { get; set; }
        public int DistributorId { get; set; }
        public bool AllowRegistration { get; set; }
        public string LoginUrl { get; set; }
        public string ServiceUrl { get; set; }
        public string RegisterUrl { get; set; }
        public bool OwnResponsibility { get; set; }

    }
}
