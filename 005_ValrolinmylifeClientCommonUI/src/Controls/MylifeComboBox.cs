/*
 * A ComboBox subclass that adds dependency properties for styling its title area, its dropdown,
 * its borders and three corner-radius shapes, plus a text and a template for when nothing is
 * selected. The static constructor makes WPF use a style keyed by this type instead of the
 * ComboBox style. Three static brushes are still null when the property metadata below is built,
 * so those defaults start out null. Every instance constructor looks those brushes up from
 * application resources, stores them in the shared statics, and pushes them into the properties.
 * It also sets the hover brush and the no-selection text and template.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    public class MylifeComboBox : ComboBox
    {
        /// <summary>
        /// Shared by all instances and overwritten by every constructor from the "LightGrayBrush90"
        /// resource. It is null until the first instance is built, and it ends up as the dropdown
        /// background.
        /// </summary>
        private static SolidColorBrush TextForegroundSelected;
        /// <summary>
        /// Shared static filled by each constructor from "LightGrayBrush100"; it ends up as the
        /// highlighted dropdown background.
        /// </summary>
        private static SolidColorBrush BackgroundGray;
        /// <summary>
        /// Shared static filled by each constructor from "DarkGrayBrush100"; it ends up as the
        /// open-title background, the title foreground and the item text colour.
        /// </summary>
        private static SolidColorBrush HighightingDarkGray;

        /// <summary>
        /// XAML, styles and bindings resolve the registered name "NoItemSelectedText", not this
        /// field's name. The same holds for every registration here whose string differs from its
        /// field.
        /// </summary>
        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("NoItemSelectedText", typeof(string), typeof(MylifeComboBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty EmptyItemTemplateProperty = DependencyProperty.Register("NoSelectedItemTemplate", typeof(DataTemplate), typeof(MylifeComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ComboboxBackgroundProperty = DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(new SolidColorBrush(Colors.White)));
        /// <summary>
        /// The default captured here is the static brush as it is when the type initializes, which
        /// is null. The constructor supplies the real brush with SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty OpenComboboxBackgroundProperty = DependencyProperty.Register("TitleHighlichtedBackground", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(HighightingDarkGray));
        public static readonly DependencyProperty ComboBoxHighlightForegroundProperty = DependencyProperty.Register("TitleHighlightedForeground", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(new SolidColorBrush(Colors.White)));
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(HighightingDarkGray));

        public static readonly DependencyProperty BackgroundHoverBrushProperty = DependencyProperty.Register("TitleBackgroundHoverBrush", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public static readonly DependencyProperty ComboBoxBorderBrushProperty = DependencyProperty.Register("TitleBorderBrush", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));
        public static readonly DependencyProperty ComboboxBorderThicknessProperty = DependencyProperty.Register("TitleBorderThickness", typeof(Thickness), typeof(MylifeComboBox), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Also starts with a null default, for the same reason as the title brushes above; the
        /// constructor fills it in.
        /// </summary>
        public static readonly DependencyProperty DropdownBackgroundProperty = DependencyProperty.Register("DropdownBackground", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(TextForegroundSelected));
        public static readonly DependencyProperty DropdownHighlightedBackgroundProperty = DependencyProperty.Register("DropdownHighlightedBackground", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(BackgroundGray));
        public static readonly DependencyProperty DropdownBorderBrushProperty = DependencyProperty.Register("DropdownBorderBrush", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));
        public static readonly DependencyProperty DropdownBorderThicknessProperty = DependencyProperty.Register("DropdownBorderThickness", typeof(Thickness), typeof(MylifeComboBox), new PropertyMetadata(new Thickness(0)));
        public static readonly DependencyProperty ItemTextcolorProperty = DependencyProperty.Register("ItemTextColor", typeof(SolidColorBrush), typeof(MylifeComboBox), new PropertyMetadata(HighightingDarkGray));

        public static readonly DependencyProperty BorderCornerRadiusProperty = DependencyProperty.Register("BorderCornerRadius", typeof(CornerRadius), typeof(MylifeComboBox), new PropertyMetadata(new CornerRadius(8, 8, 8, 8)));
        public static readonly DependencyProperty IconIsVisibleProperty = DependencyProperty.Register("IconIsVisible", typeof(bool), typeof(MylifeComboBox), new PropertyMetadata(true));

        /// <summary>
        /// The values run top-left, top-right, bottom-right, bottom-left. So (8,8,0,0) rounds only
        /// the top corners, the Last variant only the bottom ones, and the Single variant all four.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusFirstProperty = DependencyProperty.Register("CornerRadiusFirst", typeof(CornerRadius), typeof(MylifeComboBox), new PropertyMetadata(new CornerRadius(8, 8, 0, 0)));
        public static readonly DependencyProperty CornerRadiusLastProperty = DependencyProperty.Register("CornerRadiusLast", typeof(CornerRadius), typeof(MylifeComboBox), new PropertyMetadata(new CornerRadius(0, 0, 8, 8)));
        public static readonly DependencyProperty CornerRadiusSingleProperty = DependencyProperty.Register("CornerRadiusSingle", typeof(CornerRadius), typeof(MylifeComboBox), new PropertyMetadata(new CornerRadius(8)));
       
        public string NoItemSelectedText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        public DataTemplate NoSelectedItemTemplate
        {
            get { return (DataTemplate)GetValue(EmptyItemTemplateProperty); }
            set { SetValue(EmptyItemTemplateProperty, value); }
        }

        /// <summary>
        /// A plain CLR field, not a dependency property. Assigning HeaderItemTemplate therefore
        /// raises no property-change notification and cannot be bound or styled.
        /// </summary>
        DataTemplate moHeaderItemTemplate;

        public DataTemplate HeaderItemTemplate
        {
            // The fallback is read on every get, so it follows the template of the current
            // selection. The result can be null when neither template is available.
            get 
            { 
                /// if HeaderItemTemplate is not set use default ItemTemplate
                if(moHeaderItemTemplate != null)
                {
                    return moHeaderItemTemplate;
                }
                else
                {
                    return SelectionBoxItemTemplate;
                }
            }
            set { moHeaderItemTemplate = value; }
        }

        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(ComboboxBackgroundProperty); }
            set { SetValue(ComboboxBackgroundProperty, value); }
        }

        public SolidColorBrush TitleHighlichtedBackground
        {
            get { return (SolidColorBrush)GetValue(OpenComboboxBackgroundProperty); }
            set { SetValue(OpenComboboxBackgroundProperty, value); }
        }

        public SolidColorBrush TitleHighlightedForeground
        {
            get { return (SolidColorBrush)GetValue(ComboBoxHighlightForegroundProperty); }
            set { SetValue(ComboBoxHighlightForegroundProperty, value); }
        }

        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public SolidColorBrush TitleBackgroundHoverBrush
        {
            get { return (SolidColorBrush)GetValue(BackgroundHoverBrushProperty); }
            set { SetValue(BackgroundHoverBrushProperty, value); }
        }

        public SolidColorBrush TitleBorderBrush
        {
            get { return (SolidColorBrush)GetValue(ComboBoxBorderBrushProperty); }
            set { SetValue(ComboBoxBorderBrushProperty, value); }
        }

        public Thickness TitleBorderThickness
        {
            get { return (Thickness)GetValue(ComboboxBorderThicknessProperty); }
            set { SetValue(ComboboxBorderThicknessProperty, value); }
        }

        public SolidColorBrush DropdownBackground
        {
            get { return (SolidColorBrush)GetValue(DropdownBackgroundProperty); }
            set { SetValue(DropdownBackgroundProperty, value); }
        }

        public SolidColorBrush DropdownHighlightedBackground
        {
            get { return (SolidColorBrush)GetValue(DropdownHighlightedBackgroundProperty); }
            set { SetValue(DropdownHighlightedBackgroundProperty, value); }
        }

        public SolidColorBrush DropdownBorderBrush
        {
            get { return (SolidColorBrush)GetValue(DropdownBorderBrushProperty); }
            set { SetValue(DropdownBorderBrushProperty, value); }
        }

        public Thickness DropdownBorderThickness
        {
            get { return (Thickness)GetValue(DropdownBorderThicknessProperty); }
            set { SetValue(DropdownBorderThicknessProperty, value); }
        }

        public SolidColorBrush ItemTextColor
        {
            get { return (SolidColorBrush)GetValue(ItemTextcolorProperty); }
            set { SetValue(ItemTextcolorProperty, value); }
        }

        public CornerRadius BorderCornerRadius
        {
            get { return (CornerRadius)GetValue(BorderCornerRadiusProperty); }
            set { SetValue(BorderCornerRadiusProperty, value); }
        }

        public bool IconIsVisible
        {
            get { return (bool)GetValue(IconIsVisibleProperty); }
            set { SetValue(IconIsVisibleProperty, value); }
        }

        public CornerRadius CornerRadiusFirst
        {
            get { return (CornerRadius)GetValue(CornerRadiusFirstProperty); }
            set { SetValue(CornerRadiusFirstProperty, value); }
        }

        public CornerRadius CornerRadiusLast
        {
            get { return (CornerRadius)GetValue(CornerRadiusLastProperty); }
            set { SetValue(CornerRadiusLastProperty, value); }
        }
        public CornerRadius CornerRadiusSingle
        {
            get { return (CornerRadius)GetValue(CornerRadiusSingleProperty); }
            set { SetValue(CornerRadiusSingleProperty, value); }
        }

        /// <summary>
        /// Without this override WPF would apply the stock ComboBox style, and none of the
        /// properties above would reach a template.
        /// </summary>
        static MylifeComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MylifeComboBox), new FrameworkPropertyMetadata(typeof(MylifeComboBox)));
        }

        public MylifeComboBox()
        {
            // FindResource throws if the key is missing. The "as" cast yields null if the resource
            // is of another type. This is a local value, so a style setter for the property cannot
            // replace it.
            NoSelectedItemTemplate = Application.Current.FindResource("ComboboxNoSelectedItemTemplate") as DataTemplate;
            // These assignments replace the shared statics each time any instance is constructed.
            TextForegroundSelected = Application.Current.FindResource("LightGrayBrush90") as SolidColorBrush;
            BackgroundGray = Application.Current.FindResource("LightGrayBrush100") as SolidColorBrush;
            HighightingDarkGray = Application.Current.FindResource("DarkGrayBrush100") as SolidColorBrush;

            // SetCurrentValue changes the effective value without becoming a local value. Styles
            // and bindings set on these properties therefore still take effect, and XAML
            // attributes applied after the constructor replace it.
            SetCurrentValue(OpenComboboxBackgroundProperty, HighightingDarkGray);
            SetCurrentValue(TitleForegroundProperty, HighightingDarkGray);
            SetCurrentValue(ItemTextcolorProperty, HighightingDarkGray);
            SetCurrentValue(DropdownBackgroundProperty, TextForegroundSelected);
            SetCurrentValue(DropdownHighlightedBackgroundProperty, BackgroundGray);

            // Unlike the brushes above, this is set through the wrapper as a local value. It
            // outranks any style setter for the hover brush, although a XAML attribute on the
            // element still replaces it.
            TitleBackgroundHoverBrush = Application.Current.FindResource("DarkGrayBrush90") as SolidColorBrush;

            // Stored as a plain local string, so an explicit NoItemSelectedText in XAML overrides
            // it.
            NoItemSelectedText = MylifeTranslationDesigner.GetString("Choose");
        }
    }
}
