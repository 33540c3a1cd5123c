/*
 * Plain data holders for an employee audit entry and for a user who has access to a patient's
 * data. The second type can be built empty or filled from a T_USER dataset row, and it can report
 * its mapping state and access level together as a pair.
 */
using System;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cEmployeeAudit
    {
        public int Id { get; set; }
        public int EmployeeGuid { get; set; }
        public string Action { get; set; }
        public string Information { get; set; }
        public byte[] Timestamp { get; set; }
    }

    public class cMylifeAccessUser
    {
        #region Public intance

        #region Propreties

        public decimal Id { get; set; }
        public Guid PatientId { get; set; }
        public Guid UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public eUserAccess Access { get; set; }
        public eUserPatientMappingState State { get; set; }
        public Guid InvitingPatientId { get; set; }

        #endregion

        #region Construction & Initialization

        public cMylifeAccessUser()
        {
        }

        /// <summary>
        /// Only identity and contact fields come from the row; PatientId, Access, State and
        /// InvitingPatientId keep their defaults until set. The row's ID must be in a form the Guid
        /// constructor accepts, or construction throws.
        /// </summary>
        public cMylifeAccessUser(DataSetMylife.T_USERRow poUserEntityRow)
        {
            this.UserId = new Guid(poUserEntityRow.ID);
            this.FirstName = poUserEntityRow.FIRST_NAME;
            this.LastName = poUserEntityRow.LAST_NAME;
            this.Phone = poUserEntityRow.PHONE;
            this.Email = poUserEntityRow.EMAIL;
        }

        #endregion

        /// <summary>
        /// Despite the name, no string is built: it returns State as Item1 and Access as Item2.
        /// </summary>
        public Tuple<eUserPatientMappingState, eUserAccess> GetStatusString()
        {
            return new Tuple<eUserPatientMappingState, eUserAccess>(this.State, Access);             
        }

        #endregion
    }
}
