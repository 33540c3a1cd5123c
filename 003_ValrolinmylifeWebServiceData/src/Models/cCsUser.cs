/*
 * User record with id, login, country code, last access and country; the location proxy fills it
 * by deserializing the JSON returned by GetUser.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cCsUser
    {
        public cCsUser()
        {
        }

        public Guid Id { get; set; }
        public string Login { get; set; }
        public string CountryIcoAlpha2 { get; set; }
        public DateTime LastAccess { get; set; }

        private cCsCountry moCountry;

        public cCsCountry Country { get; set; }

    }
}
