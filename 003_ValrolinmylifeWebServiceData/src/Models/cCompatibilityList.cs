/*
 * Holds an audit record of an action, its result, the user and some info. Also holds a lock group,
 * which pairs an identifier with a display name.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cAudit
    {
        /// <summary>
        /// Result is a plain string; these constants give its two named outcomes.
        /// </summary>
        public const string RESULT_ERROR = "ERROR";
        public const string RESULT_SUCCESS = "SUCCESS";

        public int Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string Action { get; set; }
        public string Result { get; set; }
        public Guid UserId { get; set; }
        public string Info { get; set; }
    }

    public class cCompatibiliyListLockGroup
    {
        public string Identifier { get; set; }
        public string PrettyName { get; set; }
    }
}
