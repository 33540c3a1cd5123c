/*
 * SOAP fault for a country that is not accepted, built from a message alone or with a fault code;
 * its constant holds Err_CountryNotAccepted.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cCountryNotAcceptedException : FaultException
    {
        public const string COUNTRY_NOT_ACCEPTED                                    = "Err_CountryNotAccepted"; 
        public cCountryNotAcceptedException(string ptMessage) : base(ptMessage)
        {
        }
        public cCountryNotAcceptedException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }
}
