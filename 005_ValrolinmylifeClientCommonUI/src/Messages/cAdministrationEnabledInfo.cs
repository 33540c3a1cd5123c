namespace Valrolin.mylife.Client.CommonUI.Messages
{
    public class cAdministrationEnabledInfo
    {
        /// <summary>
        /// Message with one public flag telling receivers whether administration is enabled.
        /// </summary>
        public bool IsAdministrationEnabled;
    }
}
