/*
 * Plain UserControl for a list of basal programs, deriving from UserControl rather than
 * UserControlViewBase; its only addition is a bindable FormattingService dependency property
 * carrying an iFormatting instance.
 */
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for BasalProgramsList.xaml
    /// </summary>
    public partial class BasalProgramsList : UserControl
    {
        public BasalProgramsList()
        {
            InitializeComponent();
        }

        #region Formatting Service

        public iFormatting FormattingService
        {
            get => (iFormatting)GetValue(FormattingServiceProperty);
            set => SetValue(FormattingServiceProperty, value);
        }

        /// <summary>
        /// No metadata is given, so the value defaults to null and setting it runs no callback in
        /// this class.
        /// </summary>
        public static readonly DependencyProperty FormattingServiceProperty =
            DependencyProperty.Register("FormattingService",
            typeof(iFormatting),
            typeof(BasalProgramsList),
            null);
        #endregion
    }
}
