/*
 * SOAP fault for surgery not permitted on a platform, built from a message alone or with a fault
 * code; its constant holds Err_SurgeryNotPermittedPlatform.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cSurgeryPermissionException : FaultException
    {
        public const string NO_SURGERY_NOT_PERMITTED_PLATFORM                       = "Err_SurgeryNotPermittedPlatform"; 

        public cSurgeryPermissionException(string ptMessage)
            : base(ptMessage)
        {
        }

        public cSurgeryPermissionException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) { }
    }
}
