/*
 * Message carrying one integer average or median value, set by its constructor.
 */
namespace Valrolin.mylife.Client.CommonUI.Messages
{
    public class cAverageOrMedianDataMessage
    {
        public int AverageOrMedianValue { get; set; }

        public cAverageOrMedianDataMessage(int piAverageOrMeidan)
        {
            AverageOrMedianValue = piAverageOrMeidan;
        }
    }
}
