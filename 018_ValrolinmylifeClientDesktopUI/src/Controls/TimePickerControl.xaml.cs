using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight;


namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public partial class TimePickerControl : UserControl
    {
        #region Dependency properties
        /// <summary>
        /// Access the dependency property for the visibility of the left-hand navigation button
        /// </summary>
        public static readonly DependencyProperty LeftButtonVisibilityProperty =
            DependencyProperty.Register("LeftButtonVisibility", typeof(Visibility), typeof(TimePickerControl),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Access the dependency property for the visibility of the right-hand navigation button
        /// </summary>
        public static readonly DependencyProperty RightButtonVisibilityProperty =
            DependencyProperty.Register("RightButtonVisibility", typeof(Visibility), typeof(TimePickerControl),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Access the dependency property for the visibility of the timer icon
        /// </summary>
        public static readonly DependencyProperty IconVisibilityProperty =
            DependencyProperty.Register("IconVisibility", typeof(Visibility), typeof(TimePickerControl),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Access the dependency property for the background colour of the time picker drop-down
        /// </summary>
        public static readonly DependencyProperty TimePickerBackgroundProperty =
            DependencyProperty.Register("TimePickerBackground", typeof(SolidColorBrush), typeof(TimePickerControl),
                new PropertyMetadata(null, OnTimePickerBackgroundChanged));

        /// <summary>
        /// Access the dependency property for the background colour of the time picker title
        /// </summary>
        public static readonly DependencyProperty TimePickerTitleBackgroundProperty =
            DependencyProperty.Register("TimePickerTitleBackground", typeof(SolidColorBrush), typeof(TimePickerControl),
                new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        /// Access the dependency property for the control's enabled/disabled status
        /// </summary>
        public static readonly DependencyProperty EnableTimePickerProperty = DependencyProperty.Register(
            "PickerEnabled", typeof(bool), typeof(TimePickerControl),
            new PropertyMetadata(true, OnEnabledChanged));


        #endregion
        public TimePickerControl()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Visibility of the left-hand navigation button
        /// </summary>
        public Visibility LeftButtonVisibility
        {
            get => (Visibility)GetValue(LeftButtonVisibilityProperty);
            set => SetValue(LeftButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Visibility of the right-hand navigation button
        /// </summary>
        public Visibility RightButtonVisibility
        {
            get => (Visibility)GetValue(RightButtonVisibilityProperty);
            set => SetValue(RightButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Visibility of the timer icon
        /// </summary>
        public Visibility IconVisibility
        {
            get => (Visibility)GetValue(IconVisibilityProperty);
            set => SetValue(IconVisibilityProperty, value);
        }

        /// <summary>
        /// The background colour for the time picker 
        /// </summary>
        public SolidColorBrush TimePickerBackground
        {
            get => (SolidColorBrush)GetValue(TimePickerBackgroundProperty);
            set => SetValue(TimePickerBackgroundProperty, value);
        }

        /// <summary>
        /// A null background is ignored, leaving the drop-down with its previous brush.
        /// </summary>
        private static void OnTimePickerBackgroundChanged(DependencyObject poTimePicker,
            DependencyPropertyChangedEventArgs poPropertyValues)
        {
            var timePickerControl = (TimePickerControl)poTimePicker;
            if (poPropertyValues.NewValue != null)
            {
                timePickerControl.TimePickerToggle.DropdownBackground =
                    (SolidColorBrush)poPropertyValues.NewValue;
            }
        }

        /// <summary>
        /// The colour of the time picker title line
        /// </summary>
        public SolidColorBrush TimePickerTitleBackground
        {
            get => (SolidColorBrush)GetValue(TimePickerTitleBackgroundProperty);
            set => SetValue(TimePickerTitleBackgroundProperty, value);
        }

        /// <summary>
        /// Indicator if the control is enabled/disabled
        /// </summary>
        public bool PickerEnabled
        {
            get => (bool)GetValue(EnableTimePickerProperty);
            set => SetValue(EnableTimePickerProperty, value);
        }
        /// <summary>
        /// Runs on every change, both enabling and disabling, and always makes the title background
        /// transparent, replacing the white default or any value set earlier.
        /// </summary>
        private static void OnEnabledChanged(DependencyObject poDependcyObject,
        DependencyPropertyChangedEventArgs poEventArgs)
        {
            var timePickerControl = poDependcyObject as TimePickerControl;
            var value = (bool)poEventArgs.NewValue;
            timePickerControl.btnBackward.IsEnabled = value;
            timePickerControl.btnForward.IsEnabled = value;
            timePickerControl.TimePickerToggle.IsEnabled = value;
            timePickerControl.TimePickerTitleBackground = new SolidColorBrush(Colors.Transparent);
        }


        #endregion

        #region event handler

        /// <summary>
        /// With no selection the first slot is chosen; at the last slot nothing happens, so
        /// stepping does not wrap around.
        /// </summary>
        private void btnRight_click(object sender, RoutedEventArgs e)
        {
            if (TimePickerToggle.Items == null || TimePickerToggle.Items.Count == 0)
                return;

            if (TimePickerToggle.SelectedItem == null)
            {
                TimePickerToggle.SelectedIndex = 0;
            }
            else if (TimePickerToggle.SelectedIndex < TimePickerToggle.Items.Count - 1)
            {
                TimePickerToggle.SelectedIndex = TimePickerToggle.SelectedIndex + 1;
            }
        }

        /// <summary>
        /// With no selection this also selects the first slot rather than the last; at the first
        /// slot nothing happens.
        /// </summary>
        private void btnLeft_click(object sender, RoutedEventArgs e)
        {
            if (TimePickerToggle.Items == null || TimePickerToggle.Items.Count == 0)
                return;

            if (TimePickerToggle.SelectedItem == null)
            {
                TimePickerToggle.SelectedIndex = 0;
            }
            else if (TimePickerToggle.SelectedIndex > 0)
            {
                TimePickerToggle.SelectedIndex = TimePickerToggle.SelectedIndex - 1;
            }
        }

        #endregion

    }



}
