/*
 * Confirmation record linking a user to a token, an integer action code and a new email.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cUserConfirmation
    {
        public decimal Id { get; set; }
        public Guid UserId { get; set; }
        public string Token { get; set; }
        public int Action { get; set; }
        public string NewEmail { get; set; }
    }
}
