/*
 * Holds one account's description, email, logged-in flag and two Guid identifiers as plain get/set
 * properties. Setters store values as given, with no validation or change notification, so any
 * checks on the email or the identifiers must happen in the calling code.
 */
namespace Valrolin.mylife.Client.CommonUI.Models
{
	public class cAccountModel
	{
		private string mtDescription;
		private string mtEmail;
		private bool mbLoggedIn;
        private System.Guid moID;
        private System.Guid moUserOnlineId;

        public string Description
		{
			get
			{
				return mtDescription;
			}
			set
			{
				mtDescription = value;
			}
		}

		public string Email
		{
			get
			{
				return mtEmail;
			}
			set
			{
				mtEmail = value;
			}
		}

		public bool LoggedIn
		{
			get
			{
				return mbLoggedIn;
			}
			set
			{
				mbLoggedIn = value;
			}
		}

        public System.Guid ID
        {
            get
            {
                return moID;
            }
            set
            {
                moID = value;
            }
        }

        public System.Guid UserOnlineId
        {
            get
            {
                return moUserOnlineId;
            }
            set
            {
                moUserOnlineId = value;
            }
        }
    }
}
