/*
 * Five position values, including a DoesNotExist case.
 */
namespace Valrolin.mylife.Client.CommonUI.Code
{
    public enum ePosition {First, Last, Single, InBetween, DoesNotExist}
}
