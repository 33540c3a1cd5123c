/*
 * Holds one logbook row as nine strings for the CSV export. Both constructors first set every
 * property to a single space, then overwrite it only with non-empty input. This means no property
 * is null or empty right after construction, which matters because the CSV writer quotes each
 * field and fails on null. One constructor copies a presenter's formatted fields; the other takes
 * the strings directly.
 */
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    /// <summary>
    /// This structure is the datatransfer object to send data to excel
    /// </summary>
    public class cExportLogbookPivotModel
    {
        /// <summary>
        /// Reads the presenter's already formatted strings. The icon path only decides whether
        /// EventIcon is set, and even then it is set to a space.
        /// </summary>
        public cExportLogbookPivotModel(cEventPresenter poEvent)
        {
            InitWithWhiteSpaces();
            // Values not set are set to standard value via InitWithWhiteSpaces
            SetProperties(poEvent.DayOfWeek, poEvent.Date, poEvent.Time, poEvent.IconFilePath, poEvent.EventDescriptionLabel,
                poEvent.Value, poEvent.Unit, poEvent.InformationFromDevice, poEvent.UserComment);
        }

        /// <summary>
        /// A Pivot model which is used to export the excel
        /// </summary>
        /// <param name="ptDay">MONDAY, SATURDAY ..</param>
        /// <param name="ptDate">01.01.1990</param>
        /// <param name="ptTime">22:30</param>
        /// <param name="ptEvent">BloodGlucose, Food..</param>
        /// <param name="ptValue">5.3</param>
        /// <param name="ptInformation">Battery voltage</param>
        /// <param name="ptUnit">mmol/L</param>
        /// <param name="ptUserComment">Blood glucose is too low</param>
        public cExportLogbookPivotModel(string ptDay, string ptDate, string ptTime, string ptEventIcon, string ptEvent, string ptValue, string ptUnit, string ptInformation, string ptUserComment)
        {
            InitWithWhiteSpaces();
            SetProperties(ptDay, ptDate, ptTime, ptEventIcon, ptEvent, ptValue, ptUnit, ptInformation, ptUserComment);
        }

        /// <summary>
        /// Null or empty inputs keep the space placeholder. EventIcon never receives the path: a
        /// non-empty path still sets a single space, so EventIcon is a space in every case.
        /// </summary>
        private void SetProperties(string ptDayOfWek, string ptDate, string ptTime, string ptIconFilePath, string ptEvent, string ptValue, string ptUnit, string ptInformation, string ptUsercomment)
        {
            if (!string.IsNullOrEmpty(ptDayOfWek)) Day = ptDayOfWek;
            if (!string.IsNullOrEmpty(ptDate)) Date = ptDate;
            if (!string.IsNullOrEmpty(ptTime)) Time = ptTime;
            if (!string.IsNullOrEmpty(ptIconFilePath)) EventIcon = " ";
            if (!string.IsNullOrEmpty(ptEvent)) Event = ptEvent;
            if (!string.IsNullOrEmpty(ptValue)) Value = ptValue;
            if (!string.IsNullOrEmpty(ptUnit)) Unit = ptUnit;
            if (!string.IsNullOrEmpty(ptInformation)) Information = ptInformation;
            if (!string.IsNullOrEmpty(ptUsercomment)) UserComment = ptUsercomment;
        }

        /// <summary>
        /// Must run before SetProperties, since it is the only source of values for the inputs
        /// SetProperties skips.
        /// </summary>
        private void InitWithWhiteSpaces()
        {
            var whiteSpace = " ";
            Day = whiteSpace;
            Date = whiteSpace;
            Time = whiteSpace;
            EventIcon = whiteSpace;
            Event = whiteSpace;
            Value = whiteSpace;
            Unit = whiteSpace;
            Information = whiteSpace;
            UserComment = whiteSpace;
            Day = whiteSpace;
        }

        public string Day { get; set; }

        public string Date { get; set; }

        public string Time { get; set; }

        public string EventIcon { get; set; }

        public string Event { get; set; }

        public string Value { get; set; }

        public string Unit { get; set; }

        public string Information { get; set; }

        public string UserComment { get; set; }
    }
}
