namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cModalViewChart : cStandardDayChart
    {
        /// <summary>
        /// Prepare the Modal View Chart
        /// </summary>
        public override void Prepare()
        {
            // The flag is set before base preparation, so the standard day chart prepares itself
            // as the modal day.
            ChartData.ShowModalDay = true;
            base.Prepare();
        }
    }
}
