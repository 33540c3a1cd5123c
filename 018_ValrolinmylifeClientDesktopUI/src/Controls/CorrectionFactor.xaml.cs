/*
 * A user control that initializes its XAML content and registers two dependency properties, a
 * formatting service and a preferred blood glucose unit, both owned by this control type. The
 * matching CLR properties are write-only; their setters have empty bodies.
 */
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
  /// <summary>
  /// Interaction logic for CorrectionFactor.xaml
  /// </summary>
    public partial class CorrectionFactor : UserControl
    {

        /// <summary>
        /// Registered without metadata, so the default value comes from the property type.
        /// </summary>
        public static readonly DependencyProperty FormattingServiceProperty = DependencyProperty.Register("FormattingService", typeof(iFormatting), typeof(CorrectionFactor));
        public static readonly DependencyProperty PreferredBloodGlucoseUnitProperty = DependencyProperty.Register("PreferredBloodGlucoseUnit", typeof(eBloodGlucoseUnit), typeof(CorrectionFactor));
        public iFormatting FormattingService
        {
            set { }
        }
        public eBloodGlucoseUnit PreferredBloodGlucoseUnit
        {
            set { }
        }
        public CorrectionFactor()
        {
            this.InitializeComponent();
        }
    }
}
