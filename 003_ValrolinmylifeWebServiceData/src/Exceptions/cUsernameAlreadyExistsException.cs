/*
 * SOAP fault for a login name that is already taken, built from a message alone or with a fault
 * code; its constant holds Err_LoginAlreadyExisting.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cUsernameAlreadyExistsException : FaultException
    {
        public const string LOGIN_ALREADY_EXISTS                                    = "Err_LoginAlreadyExisting";

        public cUsernameAlreadyExistsException(string ptMessage) : base(ptMessage)
        {
        }
        public cUsernameAlreadyExistsException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }
}
