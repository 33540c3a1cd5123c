/*
 * Four categories for placing a value against a target, numbered 0 to 3 in the order they are
 * declared.
 */
namespace Valrolin.mylife.Client.Services.Reports.Distribution
{
    public enum eTargetRange
    {
        BellowTarget,
        InTarget,
        AboveTarget,
        Hyper,
    }
}
