/*
 * SOAP fault for a missing account, built from a message alone or with a fault code; its constant
 * holds the error string Err_NoSuchAccount.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cAccountNotExistsException : FaultException
    {
        public const string NO_SUCH_ACCOUNT                                         = "Err_NoSuchAccount";

        public cAccountNotExistsException(string ptMessage) : base(ptMessage)
        {
        }
        public cAccountNotExistsException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }
}
