using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    /// <summary>
    /// A user account as stored in T_USER.
    /// </summary>
    public class cMylifeUser
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Salt { get; set; }
        public int Rounds { get; set; }
        public string Method { get; set; }
        public bool AcceptedPrivacy2018 { get; set; }
        public DateTime BirthDate { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public eUserStatus Status { get; set; }
        public eUserRole Role { get; set; }
    }

    /// <summary>
    /// T_USER.STATUS; no member is named in the code.
    /// </summary>
    public enum eUserStatus
    {
    }

    /// <summary>
    /// T_USER.ROLE_ID.
    /// </summary>
    public enum eUserRole
    {
        Patient
    }
}
