using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    /// <summary>
    /// A patient as stored in T_PATIENT.
    /// </summary>
    public class cMylifePatient
    {
        public Guid Id { get; set; }
        public Guid OwnerId { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public DateTime BirthDate { get; set; }
    }
}
