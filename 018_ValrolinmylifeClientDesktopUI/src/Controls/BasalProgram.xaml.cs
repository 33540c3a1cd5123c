/*
 * Hosts the basal program view defined in its markup and exposes one bindable dependency property,
 * FormattingService, so a parent can hand an iFormatting instance down to it through a binding.
 */
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using System.Windows;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for BasalProgram.xaml
    /// </summary>
    public partial class BasalProgram : UserControlViewBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public BasalProgram()
        {
            InitializeComponent();
        }
        #endregion

        #region Formatting Service
        public iFormatting FormattingService
        {
            get => (iFormatting)GetValue(FormattingServiceProperty);
            set => SetValue(FormattingServiceProperty, value);
        }

        /// <summary>
        /// Registered with null metadata, so there is no default value and no change callback: the
        /// property stays null until a binding or setter supplies an instance.
        /// </summary>
        public static readonly DependencyProperty FormattingServiceProperty =
            DependencyProperty.Register("FormattingService",
            typeof(iFormatting),
            typeof(BasalProgram),
            null);
        #endregion
    }
}
