/*
 * A user control that initializes its XAML content and registers a formatting service property and
 * a nutrition unit property. The CLR setters of both properties have empty bodies.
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
  /// Interaction logic for ICRatio.xaml
  /// </summary>
  public partial class ICRatio : UserControl
    {

        public static readonly DependencyProperty FormattingServiceProperty = DependencyProperty.Register("FormattingService", typeof(iFormatting), typeof(ICRatio));
        /// <summary>
        /// Registered under the name "PreferredNutritionUnit" with type eNutritionUnit; XAML refers
        /// to it by that name, not by the field name.
        /// </summary>
        public static readonly DependencyProperty PreferredBloodGlucoseUnitProperty = DependencyProperty.Register("PreferredNutritionUnit", typeof(eNutritionUnit), typeof(ICRatio));
        public iFormatting FormattingService
        {
            set { }
        }
        public eNutritionUnit PreferredNutritionUnit
        {
            set { }
        }
        public ICRatio()
        {
            this.InitializeComponent();
        }
    }
}
