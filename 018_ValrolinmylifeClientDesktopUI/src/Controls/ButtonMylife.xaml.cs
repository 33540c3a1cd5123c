/*
 * Extends Button with four styling dependency properties: background, mouse-over and pressed
 * brushes, plus a corner radius. The markup loaded by InitializeComponent can bind to them. Each
 * CLR property only wraps GetValue and SetValue on its registered DependencyProperty. Values set
 * through styles, bindings or animations therefore go through the WPF property system and keep its
 * precedence rules, and the wrappers add no logic of their own.
 */
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for ButtonMylife.xaml
    /// </summary>
    public partial class ButtonMylife : Button
    {
        public ButtonMylife()
        {
            InitializeComponent();
        }

        public Brush ButtonBackgroundBrush
        {
            get { return (Brush)GetValue(ButtonBackgroundBrushProperty); }
            set { SetValue(ButtonBackgroundBrushProperty, value); }
        }

        public Brush ButtonMouseOverBrush
        {
            get { return (Brush)GetValue(ButtonMouseOverBrushProperty); }
            set { SetValue(ButtonMouseOverBrushProperty, value); }
        }

        public Brush ButtonPressedBrush
        {
            get { return (Brush)GetValue(ButtonPressedBrushProperty); }
            set { SetValue(ButtonPressedBrushProperty, value); }
        }

        public CornerRadius CornerRadiusForButton
        {
            get { return (CornerRadius)GetValue(CornerRadiusForButtonProperty); }
            set { SetValue(CornerRadiusForButtonProperty, value); }
        }

        /// <summary>
        /// All three brushes default to Brushes.White, so a button whose mouse-over or pressed
        /// brush is left unset shows no visible change in those states compared with its
        /// background.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundBrushProperty =
            DependencyProperty.Register("ButtonBackgroundBrush", typeof(Brush), typeof(ButtonMylife), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ButtonMouseOverBrushProperty =
            DependencyProperty.Register("ButtonMouseOverBrush", typeof(Brush), typeof(ButtonMylife), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ButtonPressedBrushProperty =
            DependencyProperty.Register("ButtonPressedBrush", typeof(Brush), typeof(ButtonMylife), new UIPropertyMetadata(Brushes.White));

        /// <summary>
        /// The default CornerRadius(0) gives square corners until a radius is supplied.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusForButtonProperty =
            DependencyProperty.Register("CornerRadiusForButton", typeof(CornerRadius), typeof(ButtonMylife), new UIPropertyMetadata(new CornerRadius(0)));
    }
}
