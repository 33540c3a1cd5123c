/*
 * SOAP fault for failed authentication, built from a message alone or with a fault code, and
 * exposing the error string Err_AuthenticationFailure.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cAuthenticationFaultException : FaultException
    {
        public const    string  AUTHENTICATION_FAILTURE                             = "Err_AuthenticationFailure";
        public cAuthenticationFaultException(string ptMessage) : base(ptMessage)
        {
        }
        public cAuthenticationFaultException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }

}
