namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Two logbook views: Chronological and Logbook.
    /// </summary>
    public enum LogbookView
    {
        Chronological,
        Logbook
    }
}
