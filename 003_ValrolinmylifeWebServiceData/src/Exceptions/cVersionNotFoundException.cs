/*
 * SOAP fault for an unknown version, built from a message alone or with a fault code; its constant
 * holds Err_NoSuchVersion.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cVersionNotFoundException : FaultException
    {
        public const string NO_SUCH_VERSION                                     = "Err_NoSuchVersion";       

        public cVersionNotFoundException(string ptMessage) : base(ptMessage)
        {
        }
        public cVersionNotFoundException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }
}
