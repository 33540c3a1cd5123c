namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// Marks the view model that switches the shown page.
    /// </summary>
    public interface IPageChanger
    {
    }
}
