using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.Models;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Stub account service: every operation succeeds, and the accounts returned are fixed sample
    /// data.
    /// </summary>
    public class cUIAccountService : IUIAccountService
    {
        /// <summary>
        /// Upper limit on stored accounts; the stub methods here do not check it.
        /// </summary>
        public const int MAX_ACCOUNTS = 3;

        public bool AddAccount(String ptAccountName, String ptPassword, bool pbStayLoggedIn)
        {
            return true;
        }

        /// <summary>
        /// Raises ActiveAccountChanged with the given account, even when it is null or already
        /// active.
        /// </summary>
        public bool ChangeAccount(cAccountModel poAccount)
        {
            ActiveAccountChanged?.Invoke(poAccount);
            return true;
        }

        public cAccountModel GetActiveAccount()
        {
           // A new Guid is generated on every call, so two calls never return the same account ID.
           return new cAccountModel{Description = "Max Muster", Email = "max.muster@mail.example", ID = Guid.NewGuid()};
        }

        public bool LoginToAccount(String ptAccountName, String ptPassword, bool pbStayLoggedIn)
        {
            return true;
        }

        public List<cAccountModel> GetAllAccounts()
        {
            return new List<cAccountModel>
            {
                new cAccountModel { Description = "Max Muster", Email = "max.muster@mail.example", LoggedIn = true},
                new cAccountModel { Description = null, Email = "max.muster@mail.example" }
            };

           
        }

        public event ActiveAccountChangedDelegate ActiveAccountChanged;

        public bool DeleteAccount(Guid poGuid)
        {
            return true;
        }

        public void Logout(cAccountModel poAccount)
        {
        }

        public bool SelectAccountByOnlineUserID(Guid poOnlineUserID)
        {
            return true;
        }

        private static cAccountModel moNullAccount;
        /// <summary>
        /// One shared empty account created on first access; the lazy check has no locking.
        /// </summary>
        public static cAccountModel NullAccount
        {
            get
            {
                if (moNullAccount == null)
                {
                    moNullAccount = new cAccountModel { Description = "", Email = "" };
                }
                return moNullAccount;
            }
        }


    }
}
