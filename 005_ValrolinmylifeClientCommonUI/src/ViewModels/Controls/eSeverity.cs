namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    /// <summary>
    /// Severity codes of an application update as the update service sends them.
    /// </summary>
    public enum eSeverity
    {
        Medium = 0,
        High = 1,
        Critical = 2,
        Low = 3
    }
}
