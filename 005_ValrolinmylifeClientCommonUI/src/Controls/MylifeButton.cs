using System.Windows.Controls;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// The program's button.
    /// </summary>
    public class MylifeButton : Button
    {
    }
}
