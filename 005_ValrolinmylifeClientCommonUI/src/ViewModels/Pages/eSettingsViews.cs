namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Settings views: General, Dashboard, and BloodGlucose.
    /// </summary>
    public enum eSettingsViews { General, Dashboard, BloodGlucose }
}
