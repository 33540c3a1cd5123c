/*
 * Plain exception, not a SOAP fault, carrying only a message.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cSupportPathNotFound : Exception
    {

        public cSupportPathNotFound(string ptMessage) : base(ptMessage)
        {
        }
    }
}
