/*
 * SOAP fault for a field that failed validation, with two error strings and a settable FieldName
 * naming the offending field; four constructors combine a message, an optional fault code and an
 * optional field name.
 */
using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    public class cFieldValidationException : FaultException
    {
        public const string FIELD_VALUE_NOT_ALLOWED                             = "Err_FieldValueNotAllowed";
        public const string FIELD_CAN_NOT_BE_EMPTY                              = "Err_FieldCanNotBeEmpty";

        public string FieldName { get; set; }

        public cFieldValidationException(string ptMessage) : base(ptMessage)
        {
            FieldName = string.Empty;
        }

        /// <summary>
        /// FieldName stays null here, while the message-only constructor sets it to an empty
        /// string.
        /// </summary>
        public cFieldValidationException(string ptMessage, FaultCode loCode) : base(ptMessage, loCode) {
        }

        public cFieldValidationException(string ptMessage, string ptFieldName) 
            : base(ptMessage)
        {
            FieldName = ptFieldName;
        }

        public cFieldValidationException(string ptMessage, FaultCode loCode, string ptFieldName) : base(ptMessage, loCode)
        {
            FieldName = ptFieldName;
        }
    }
}
