/*
 * SOAP fault with the code WrongCredentials; for user u1 the reason reads "wrong credentials for
 * user u1".
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cWrongCredentialsException : FaultException
    {
        public cWrongCredentialsException(string ptUser) : base("wrong credentials for user " + ptUser, new System.ServiceModel.FaultCode("WrongCredentials"))
        {
        }
    }
}
