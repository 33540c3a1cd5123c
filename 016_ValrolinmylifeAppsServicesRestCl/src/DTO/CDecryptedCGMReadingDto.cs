/*
 * Request shape for a CGM reading query: a date range plus the patient's id and token.
 */
using System;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cDecryptedCGMReadingDto
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string PatientId { get; set; }
        public string PatientToken { get; set; }
    }
}
