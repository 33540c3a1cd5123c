/*
 * Plain exception, not a SOAP fault, that only passes its message on.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Exceptions.Employer
{
    public class cWrongCredentialsException : Exception
    {
        public cWrongCredentialsException(string ptMessage) : base(ptMessage)
        {
        }
    }
}
