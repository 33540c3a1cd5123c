/*
 * A ToggleButton that adds dependency properties for icon visibility, normal and hover bitmap
 * images, a flag, a corner radius and a background brush, defaulting to a transparent background
 * with a radius of 90. The constructor replaces those defaults with an 8-pixel radius and a brush
 * from application resources. OnToggle is overridden so user clicks can check the button but never
 * uncheck it. Clearing the state needs IsChecked to be set from code, which does not go through
 * OnToggle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    public class MylifeToggleButton : ToggleButton
    {
        public bool IconIsVisible
        {
            get { return (bool)GetValue(IconIsVisibleProperty); }
            set { SetValue(IconIsVisibleProperty, value); }
        }
        public static readonly DependencyProperty IconIsVisibleProperty = DependencyProperty.Register("IconIsVisible", typeof(bool), typeof(MylifeToggleButton), new PropertyMetadata(true));

        public BitmapImage Image
        {
            get { return (BitmapImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(BitmapImage), typeof(MylifeToggleButton), new PropertyMetadata(null));

        public BitmapImage HoverImage
        {
            get { return (BitmapImage)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(BitmapImage), typeof(MylifeToggleButton), new PropertyMetadata(null));

        public bool IsSpecialCondition
        {
            get { return (bool)GetValue(IsSpecialConditionProperty); }
            set { SetValue(IsSpecialConditionProperty, value); }
        }
        public static readonly DependencyProperty IsSpecialConditionProperty = DependencyProperty.Register("IsSpecialCondition", typeof(bool), typeof(MylifeToggleButton), new PropertyMetadata(false));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        /// <summary>
        /// This default of 90 is overridden by every constructed instance, which sets 8 as a local
        /// value.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MylifeToggleButton), new PropertyMetadata(new CornerRadius(90, 90, 90, 90)));

        public SolidColorBrush BackgroundColor
        {
            get { return (SolidColorBrush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(SolidColorBrush), typeof(MylifeToggleButton), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        public MylifeToggleButton()
        {
            // A local value, so a style setter for CornerRadius cannot change it, though a XAML
            // attribute still can.
            CornerRadius = new CornerRadius(8);
            // FindResource throws when "BackgroundGray" is missing; a resource of another type
            // makes the cast yield null.
            BackgroundColor = Application.Current.FindResource("BackgroundGray") as SolidColorBrush;
        }

        /// <summary>
        /// A null (indeterminate) state also toggles here. The base implementation moves null to
        /// false, so it takes a second click to reach true.
        /// </summary>
        protected override void OnToggle()
        {
            /// Only toggles while not checked; a checked button stays checked.
            if (!this.IsChecked.HasValue || this.IsChecked.Value == false)
            {
                base.OnToggle();
            }
        }
    }
}
