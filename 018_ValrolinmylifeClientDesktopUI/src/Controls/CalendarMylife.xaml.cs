/*
 * Extends Calendar with seven brush dependency properties for border, background, panel background
 * and its mouse-over state, foreground, content foreground and selected background, so callers can
 * restyle the calendar. Every property follows the same shape: a CLR wrapper that only calls
 * GetValue or SetValue on a static DependencyProperty registered against CalendarMylife. Apart
 * from loading its markup, the class has no behaviour, and nothing in it reacts when a brush
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for CalendarMylife.xaml
    /// </summary>
    public partial class CalendarMylife : Calendar
    {
        public CalendarMylife()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These are separate properties from the BorderBrush, Background and Foreground inherited
        /// from Control, so setting one of them does not affect the inherited property of similar
        /// name.
        /// </summary>
        public Brush CalendarBorderBrush
        {
            get { return (Brush)GetValue(CalendarBorderBrushProperty); }
            set { SetValue(CalendarBorderBrushProperty, value); }
        }

        public Brush CalendarBackgroundBrush
        {
            get { return (Brush)GetValue(CalendarBackgroundBrushProperty); }
            set { SetValue(CalendarBackgroundBrushProperty, value); }
        }

        public Brush CalendarPanelBackgroundBrush
        {
            get { return (Brush)GetValue(CalendarPanelBackgroundBrushProperty); }
            set { SetValue(CalendarPanelBackgroundBrushProperty, value); }
        }

        public Brush CalendarPanelBackgroundMouseOverBrush
        {
            get { return (Brush)GetValue(CalendarPanelBackgroundMouseOverBrushProperty); }
            set { SetValue(CalendarPanelBackgroundMouseOverBrushProperty, value); }
        }

        public Brush CalendarForegroundBrush
{
            get { return (Brush)GetValue(CalendarForegroundBrushProperty); }
            set { SetValue(CalendarForegroundBrushProperty, value); }
        }

        public Brush CalendarContentForegroundBrush
        {
            get { return (Brush)GetValue(CalendarContentForegroundBrushProperty); }
            set { SetValue(CalendarContentForegroundBrushProperty, value); }
        }

        public Brush CalendarSelectedBackgroundBrush
        {
            get { return (Brush)GetValue(CalendarSelectedBackgroundBrushProperty); }
            set { SetValue(CalendarSelectedBackgroundBrushProperty, value); }
        }

        /// <summary>
        /// Each registration passes UIPropertyMetadata with Brushes.White as the only default and
        /// no change callback. Any brush left unset resolves to white, including the foreground
        /// ones, so white text on a white background is what an unstyled instance would give.
        /// </summary>
        public static readonly DependencyProperty CalendarBorderBrushProperty =
            DependencyProperty.Register("CalendarBorderBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty CalendarBackgroundBrushProperty =
            DependencyProperty.Register("CalendarBackgroundBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty CalendarPanelBackgroundBrushProperty =
            DependencyProperty.Register("CalendarPanelBackgroundBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));

        /// <summary>
        /// The mouse-over default equals the panel background default, so hovering shows no change
        /// unless both are set.
        /// </summary>
        public static readonly DependencyProperty CalendarPanelBackgroundMouseOverBrushProperty =
            DependencyProperty.Register("CalendarPanelBackgroundMouseOverBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty CalendarForegroundBrushProperty =
            DependencyProperty.Register("CalendarForegroundBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty CalendarContentForegroundBrushProperty =
            DependencyProperty.Register("CalendarContentForegroundBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));

        /// <summary>
        /// The selected background also defaults to white, so a selected date is indistinguishable
        /// by colour until this brush is supplied.
        /// </summary>
        public static readonly DependencyProperty CalendarSelectedBackgroundBrushProperty =
            DependencyProperty.Register("CalendarSelectedBackgroundBrush", typeof(Brush), typeof(CalendarMylife), new UIPropertyMetadata(Brushes.White));
    }
}
