/*
 * SOAP fault for a password that breaks the password policy, built from a message alone or with a
 * fault code; its constant holds Err_PasswordNotAccordingToPolicy.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cPasswordPolicyException : FaultException
    {
        public const    string  PASSWORD_NOT_ACCORDING_TO_POLICY                    = "Err_PasswordNotAccordingToPolicy"; 


        public cPasswordPolicyException(string ptMessage) : base(ptMessage)
        {
        }

        public cPasswordPolicyException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }
}
