using System;

namespace Valrolin.mylife.Data.Models
{
    /// <summary>
    /// Represents a cs_user entity.
    /// </summary>
    public class cCsUser
    {
        /// <summary>
        /// This field is never read; the Country property uses its own backing store.
        /// </summary>
        private cCsCountry moCountry;

        #region Constructors
        /// <summary>
        ///cs_user Constructor
        /// </summary>
        public cCsUser()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// User ID.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// User login.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// User ISO 3166 alpha2 country code.
        /// </summary>
        public string CountryIcoAlpha2 { get; set; }

        /// <summary>
        /// Date and time of the last access.
        /// </summary>
        public DateTime LastAccess { get; set; }

        /// <summary>
        /// Country
        /// </summary>
        public cCsCountry Country { get; set; }

        #endregion
    }
}
