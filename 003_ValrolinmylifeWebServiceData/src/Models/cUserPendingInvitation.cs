/*
 * Pending invitation record linking a user and an email address to the inviting patient's Guid.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cUserPendingInvitation
    {
        public decimal Id { get; set; }
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public Guid IvitingPatientId { get; set; }
    }
}
