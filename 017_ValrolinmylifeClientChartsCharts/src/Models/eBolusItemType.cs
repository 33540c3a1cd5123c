/*
 * Distinguishes bolus items as regular, extended and combined, numbered from one.
 */
namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    enum eBolusItemType
    {
        REGULAR = 1,
        EXTENDED = 2,
        COMBINED = 3
    }
}
