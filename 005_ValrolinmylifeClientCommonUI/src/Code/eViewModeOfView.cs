/*
 * Whether a view is shown as a tab or as a dialog.
 */
namespace Valrolin.mylife.Client.CommonUI.Code
{
    public enum eViewModeOfView
    {
        Tab,
        Dialog
    }
}
