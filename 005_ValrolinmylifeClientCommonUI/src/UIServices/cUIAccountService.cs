/*
 * Provides the account operations that view models call through IUIAccountService. Its methods use
 * no stored account list: the active account and the account list are built anew on each call, and
 * login, add, delete and select return true. The only state is the ActiveAccountChanged event,
 * raised by ChangeAccount, and the lazily built NullAccount instance.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.Models;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    public class cUIAccountService : IUIAccountService
    {
        public const int MAX_ACCOUNTS = 3;

        public bool AddAccount(String ptAccountName, String ptPassword, bool pbStayLoggedIn)
        {
            return true;
        }

        public bool ChangeAccount(cAccountModel poAccount)
        {
            // Subscribers receive the same model the caller passed in, before true is returned;
            // with no subscribers the null-conditional call does nothing.
            ActiveAccountChanged?.Invoke(poAccount);
            return true;
        }

        public cAccountModel GetActiveAccount()
        {
           // A fresh model with a new Guid is built on every call, so two calls never return the
           // same ID.
           return new cAccountModel{Description = "Max Muster", Email = "max.muster@mail.example", ID = Guid.NewGuid()};
        }

        public bool LoginToAccount(String ptAccountName, String ptPassword, bool pbStayLoggedIn)
        {
            return true;
        }

        public List<cAccountModel> GetAllAccounts()
        {
            // A new list is built per call; the second entry has a null Description and LoggedIn
            // left at its default.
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
        /// Created on first read and then reused, so every caller gets the same instance with empty
        /// Description and Email.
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

    /// <summary>
    /// Handlers receive the account passed to ChangeAccount.
    /// </summary>
    public delegate void ActiveAccountChangedDelegate(cAccountModel poChangedAccount);
    public interface IUIAccountService
    {
        event ActiveAccountChangedDelegate ActiveAccountChanged;
        cAccountModel GetActiveAccount();
        bool LoginToAccount(string ptAccountName, string ptPassword, bool pbStayLoggedIn);
        bool AddAccount(string ptAccountName, string ptPassword, bool pbStayLoggedIn);
        bool ChangeAccount(cAccountModel poAccount);
        List<cAccountModel> GetAllAccounts();
        bool DeleteAccount(Guid poGuid);
        void Logout(cAccountModel poAccount);
        bool SelectAccountByOnlineUserID(Guid poOnlineUserID);
    }
}
