namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Pump settings views: None, Current, or Comparison.
    /// </summary>
    public enum PumpSettingsView
    {
        None,
        Current,
        Comparison
    }
}
