/*
 * Two date-check outcomes numbered 1 and 2; no member has the value 0.
 */
namespace Valrolin.mylife.Client.Services
{
    public enum eOutOfDate
    {
        Outdated = 1,
        InFuture = 2
    }
}
