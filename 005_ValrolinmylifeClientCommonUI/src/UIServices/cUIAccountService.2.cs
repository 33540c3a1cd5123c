using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.Models;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Raised with the account that became active.
    /// </summary>
    public delegate void ActiveAccountChangedDelegate(cAccountModel poChangedAccount);
    public interface IUIAccountService
    {
        /// <summary>
        /// Raised when the active account switches, such as after login or ChangeAccount.
        /// </summary>
        event ActiveAccountChangedDelegate ActiveAccountChanged;
        cAccountModel GetActiveAccount();
        /// <summary>
        /// The bool results report success; pbStayLoggedIn asks to keep the login.
        /// </summary>
        bool LoginToAccount(string ptAccountName, string ptPassword, bool pbStayLoggedIn);
        bool AddAccount(string ptAccountName, string ptPassword, bool pbStayLoggedIn);
        bool ChangeAccount(cAccountModel poAccount);
        List<cAccountModel> GetAllAccounts();
        bool DeleteAccount(Guid poGuid);
        void Logout(cAccountModel poAccount);
        /// <summary>
        /// Returns false when no stored account matches the online user ID.
        /// </summary>
        bool SelectAccountByOnlineUserID(Guid poOnlineUserID);
    }
}
