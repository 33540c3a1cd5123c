/*
 * Empty public class with no members.
 */
namespace Dorbetia.UI.SvgCharts
{
   public class cTmp
    {
        
    }
}
