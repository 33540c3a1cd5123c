/*
 * One-way converter that maps a diabetes indicator trend to a pack URI for an arrow icon in a
 * shared resource assembly. A value that is not an eDiabetesIndicatorChange, or an Unknown or
 * unlisted value, gets the question-mark icon.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Client.Report.Code;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cDiabetesIndicatorChangeToIconPathConverter :IValueConverter
    {
        /// <summary>
        /// This is the base pack URI of the resource assembly's icons folder; GetPath appends the
        /// file name, e.g. ArrowUp.png.
        /// </summary>
        const string ROOTPATH = "pack://application:,,,/Valrolin.myLife.CommonUIResources;component/icons/";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lsImageName = "QuestionMark.png";
            if ( !(value is eDiabetesIndicatorChange lDiabetesIndicatorChange) )
                return GetPath(lsImageName);

            switch (lDiabetesIndicatorChange)
            {
                // Improved shows a downward arrow and Worsened an upward arrow, so lower values read as
                // better.
                case eDiabetesIndicatorChange.Improved:
                    lsImageName = "ArrowDown.png";
                    break;
                case eDiabetesIndicatorChange.NoChange:
                    lsImageName = "ArrowEqual.png";
                    break;
                case eDiabetesIndicatorChange.Worsened:
                    lsImageName = "ArrowUp.png";
                    break;
                // Unknown and unlisted values keep the question-mark file name set at the start.
                case eDiabetesIndicatorChange.Unknown:
                default:
                    break;
            }

            return GetPath(lsImageName);
        }

        private string GetPath(string pImageName) {return ROOTPATH + pImageName;}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
