using Valrolin.mylife.Core.AppLanguage.Language;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    /// <summary>
    /// Opens the user manual in a given language, either at its start or at an eHelpMark position.
    /// </summary>
    public interface iXamlClient
    {
        void OpenUserManual(cLocale poUserLanguage);
        void OpenUserManualAtMark(cLocale poUserLanguage, eHelpMark peHelpMark);
        
    }
}
