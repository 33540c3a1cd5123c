/*
 * SOAP fault whose fault code is built from the given code string and paired with the given
 * message.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cTechnicalException : FaultException
    {
        public cTechnicalException(string ptMessage, string ptFaultCode) : base(ptMessage, new System.ServiceModel.FaultCode(ptFaultCode))
        {
        }
    }
}
