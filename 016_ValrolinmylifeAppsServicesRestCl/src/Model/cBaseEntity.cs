using System;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    public class cBaseEntity
    {
        public Guid ID { get; set; }

        /// <summary>
        /// Defaults to local time when the object is built. Deserialized or loaded values replace
        /// it.
        /// </summary>
        public DateTime Creation_TimeStamp { get; set; } = DateTime.Now;

        public string Created_By { get; set; }

        public bool Deleted { get; set; }

        public string DTO_Version { get; set; } //Version of DTO between device and Cloud; could be split into Major.Minor.Revision
    }

}
