namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// Sort direction for controls, with None as a third state.
    /// </summary>
    public enum eMylifeSortDirection {None, Ascending, Descending}
}
