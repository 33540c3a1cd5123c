/*
 * Exposes one shared static string, "---", for use as a placeholder.
 */
using System.Windows;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public class cConstantsPC
    {
        public static string EMPTY_PLACEHOLDER = "---";
    }
}
