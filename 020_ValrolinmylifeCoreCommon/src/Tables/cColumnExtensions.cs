namespace Valrolin.mylife.Core.Common.Tables
{
    public static class cColumnExtensions
    {
        /// <summary>
        /// The column id used in the table settings.
        /// </summary>
        public static string AsText(this ePatientListCol peColumn)
        {
            return peColumn.ToString();
        }

        /// <summary>
        /// The column id used in the table settings.
        /// </summary>
        public static string AsText(this eActivityCol peColumn)
        {
            return peColumn.ToString();
        }
    }
}
