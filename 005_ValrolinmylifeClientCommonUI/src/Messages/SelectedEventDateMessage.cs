/*
 * Carries a chosen date, an hour value and the items control it came from, all set by the
 * constructor.
 */
using System.Windows.Controls;
using NodaTime;

namespace Valrolin.mylife.Client.CommonUI.Messages
{
    public class SelectedEventDateMessage
    {
        public ItemsControl ItemControl { get; set; }
        public LocalDate Date { get; set; }
        public int HourTime { get; set; }

        public SelectedEventDateMessage(LocalDate poDate, int piHourTime, ItemsControl poControl)
        {
            Date = poDate;
            HourTime = piHourTime;
            ItemControl = poControl;
        }
    }
}
