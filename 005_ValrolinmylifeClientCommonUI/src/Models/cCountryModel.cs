/*
 * Wraps a country string in a settable property filled by the constructor; it raises no change
 * notification.
 */
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.Models
{
    public class cCountryModel
    {
        public cCountryModel(string ptCountry)
        {
            Country = ptCountry;
        }

        public string Country { get; set; }
    }
}
