/*
 * Code-behind for a XAML user control that registers two dependency properties, a formatting
 * service and a preferred blood glucose unit, so they can be set or bound from markup.
 */
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    using CommonServiceLocator;

    public partial class TargetAndCorrectionAboveTable : UserControl
    {
        /// <summary>
        /// Null metadata gives no change callback and the type's default value: null here, and the
        /// enum's zero value for the unit property.
        /// </summary>
        public static readonly DependencyProperty FormattingServiceProperty =
            DependencyProperty.Register("FormattingService", typeof(iFormatting), typeof(TargetAndCorrectionAboveTable),
                null);

        public static readonly DependencyProperty PreferredBloodGlucoseUnitProperty =
            DependencyProperty.Register("PreferredBloodGlucoseUnit", typeof(eBloodGlucoseUnit),
                typeof(TargetAndCorrectionAboveTable), null);


        public TargetAndCorrectionAboveTable()
        {
            InitializeComponent();
        }

        public iFormatting FormattingService
        {
            set { }
        }

        public eBloodGlucoseUnit PreferredBloodGlucoseUnit
        {
            set { }
        }
    }
}
