using System.Windows.Controls;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// The program's data grid.
    /// </summary>
    public class cDataGrid : DataGrid
    {
    }
}
