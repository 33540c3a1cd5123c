/*
 * Returns the same constant user id on every call; no login takes place.
 */
namespace Valrolin.mylife.Client.DesktopUI.Code
{
    public class cDesktopUserLoginService
    {

        private const string USERID = "DESKTOPUSERID";

        public string GetUserId()
        {
            return USERID;
        }

    }
}
