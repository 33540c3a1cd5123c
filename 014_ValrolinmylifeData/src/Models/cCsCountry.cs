using System.Linq;

namespace Valrolin.mylife.Data.Models
{
    /// <summary>
    /// Represents a record of the cs_countries table.
    /// </summary>
    public class cCsCountry
    {
        #region Constructor
        /// <summary>
        ///cs_countries Constructor
        /// </summary>
        public cCsCountry()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Country ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Country ISO-3166 alpha2 code.
        /// </summary>
        public string IsoAlpha2 { get; set; }

        /// <summary>
        /// Country ISO-3166 numeric 3-digit code.
        /// </summary>
        public string IsoNum3 { get; set; }

        /// <summary>
        /// Country name, based on the language that was detected on the client to call the service.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Country distributor ID.
        /// </summary>
        public int DistributorId { get; set; }

        /// <summary>
        /// Is registration allowed?
        /// 
        /// This is derived from cs_field_properties.
        /// </summary>
        public bool AllowRegistration { get; set; }

        /// <summary>
        /// Login url
        /// 
        /// This is derived from cs_field_properties.
        /// </summary>
        public string LoginUrl { get; set; }

        /// <summary>
        /// Service url
        /// 
        /// This is derived from cs_field_properties.
        /// </summary>
        public string ServiceUrl { get; set; }

        /// <summary>
        /// Register url
        /// 
        /// This is derived from cs_field_properties.
        /// </summary>
        public string RegisterUrl { get; set; }
        /// <summary>
        /// Check if user should take responsibility for data usage
        /// </summary>
        public bool OwnResponsibility { get; set; }
        #endregion
    }

}
