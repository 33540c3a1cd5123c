/*
 * A header control that exposes fourteen label/value string pairs as dependency properties, so a
 * parent can set or bind each one. The pairs are numbered 11–14, 21–24, 31–33 and 41–43. The
 * constructor points the inner grid's DataContext at the control itself, so the XAML inside binds
 * to these properties. The control's own DataContext stays inherited from its parent. Every
 * property defaults to an empty string, and each CLR property only wraps GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for StatisticsHeaderControl.xaml
    /// </summary>
    public partial class StatisticsHeaderControl : UserControl
    {
        /// <summary>
        /// The registered name must equal the wrapper's name, because XAML and bindings look the
        /// property up by this string. The empty-string default makes an unset entry render blank
        /// instead of null.
        /// </summary>
        public static readonly DependencyProperty Label11Property = DependencyProperty.Register("Label11", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Registering with typeof(string) makes WPF reject any value that is not a string or null.
        /// </summary>
        public static readonly DependencyProperty Value11Property = DependencyProperty.Register("Value11", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label12Property = DependencyProperty.Register("Label12", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value12Property = DependencyProperty.Register("Value12", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label13Property = DependencyProperty.Register("Label13", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value13Property = DependencyProperty.Register("Value13", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label14Property = DependencyProperty.Register("Label14", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value14Property = DependencyProperty.Register("Value14", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The second group mirrors the first, with four pairs numbered 21 to 24.
        /// </summary>
        public static readonly DependencyProperty Label21Property = DependencyProperty.Register("Label21", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value21Property = DependencyProperty.Register("Value21", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label22Property = DependencyProperty.Register("Label22", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value22Property = DependencyProperty.Register("Value22", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label23Property = DependencyProperty.Register("Label23", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value23Property = DependencyProperty.Register("Value23", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label24Property = DependencyProperty.Register("Label24", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value24Property = DependencyProperty.Register("Value24", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The third group has only three pairs, 31 to 33; there is no Label34 or Value34
        /// registration.
        /// </summary>
        public static readonly DependencyProperty Label31Property = DependencyProperty.Register("Label31", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value31Property = DependencyProperty.Register("Value31", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label32Property = DependencyProperty.Register("Label32", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value32Property = DependencyProperty.Register("Value32", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label33Property = DependencyProperty.Register("Label33", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value33Property = DependencyProperty.Register("Value33", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The fourth group also stops at three pairs, 41 to 43.
        /// </summary>
        public static readonly DependencyProperty Label41Property = DependencyProperty.Register("Label41", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value41Property = DependencyProperty.Register("Value41", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label42Property = DependencyProperty.Register("Label42", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value42Property = DependencyProperty.Register("Value42", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Label43Property = DependencyProperty.Register("Label43", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Value43Property = DependencyProperty.Register("Value43", typeof(string), typeof(StatisticsHeaderControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Like any DependencyObject, the control can only be read or written on the thread that
        /// created it.
        /// </summary>
        public StatisticsHeaderControl()
        {
            // Must run first so that mainGrid exists before its DataContext is assigned.
            InitializeComponent();
            // Setting the context on the grid instead of on the control leaves the control's own
            // DataContext inherited. A parent's bindings on Label11 and the other properties then
            // still resolve against the parent's data, while the grid's inner bindings resolve
            // against this control.
            mainGrid.DataContext = this;
        }

        /// <summary>
        /// Reads go through the property system, which returns a local value, a bound value or the
        /// empty default, whichever has the highest precedence.
        /// </summary>
        public string Label11
        {
            get { return (string)(GetValue(Label11Property)); }
            // XAML and bindings call SetValue directly and bypass this setter. Logic added here
            // would not run for them; a PropertyChangedCallback in the metadata would.
            set { SetValue(Label11Property, value); }
        }

        public string Value11
        {
            // The cast cannot fail, since the registration admits only strings and null. A value
            // explicitly set to null comes back as null, not as the empty default.
            get { return (string)(GetValue(Value11Property)); }
            set { SetValue(Value11Property, value); }
        }

        /// <summary>
        /// Each remaining property repeats this GetValue/SetValue pair on its own field. A new pair
        /// therefore needs a registration plus a wrapper whose names match.
        /// </summary>
        public string Label12
        {
            get { return (string)(GetValue(Label12Property)); }
            set { SetValue(Label12Property, value); }
        }

        /// <summary>
        /// Nothing in the class ties a label to its value; the pairing exists only through the
        /// shared number in the names.
        /// </summary>
        public string Value12
        {
            get { return (string)(GetValue(Value12Property)); }
            set { SetValue(Value12Property, value); }
        }

        public string Label13
        {
            get { return (string)(GetValue(Label13Property)); }
            set { SetValue(Label13Property, value); }
        }

        public string Value13
        {
            get { return (string)(GetValue(Value13Property)); }
            set { SetValue(Value13Property, value); }
        }

        /// <summary>
        /// Label14 and Value14 close the first group of four pairs.
        /// </summary>
        public string Label14
        {
            get { return (string)(GetValue(Label14Property)); }
            set { SetValue(Label14Property, value); }
        }

        public string Value14
        {
            get { return (string)(GetValue(Value14Property)); }
            set { SetValue(Value14Property, value); }
        }

        /// <summary>
        /// Wrappers for the second group. Each getter returns the empty default until a parent sets
        /// or binds a value.
        /// </summary>
        public string Label21
        {
            get { return (string)(GetValue(Label21Property)); }
            set { SetValue(Label21Property, value); }
        }

        public string Value21
        {
            get { return (string)(GetValue(Value21Property)); }
            set { SetValue(Value21Property, value); }
        }

        public string Label22
        {
            get { return (string)(GetValue(Label22Property)); }
            set { SetValue(Label22Property, value); }
        }

        public string Value22
        {
            get { return (string)(GetValue(Value22Property)); }
            set { SetValue(Value22Property, value); }
        }

        public string Label23
        {
            get { return (string)(GetValue(Label23Property)); }
            set { SetValue(Label23Property, value); }
        }

        public string Value23
        {
            get { return (string)(GetValue(Value23Property)); }
            set { SetValue(Value23Property, value); }
        }

        public string Label24
        {
            get { return (string)(GetValue(Label24Property)); }
            set { SetValue(Label24Property, value); }
        }

        public string Value24
        {
            get { return (string)(GetValue(Value24Property)); }
            set { SetValue(Value24Property, value); }
        }

        /// <summary>
        /// Wrappers for the third group, which has no fourth pair.
        /// </summary>
        public string Label31
        {
            get { return (string)(GetValue(Label31Property)); }
            set { SetValue(Label31Property, value); }
        }

        public string Value31
        {
            get { return (string)(GetValue(Value31Property)); }
            set { SetValue(Value31Property, value); }
        }

        public string Label32
        {
            get { return (string)(GetValue(Label32Property)); }
            set { SetValue(Label32Property, value); }
        }

        public string Value32
        {
            get { return (string)(GetValue(Value32Property)); }
            set { SetValue(Value32Property, value); }
        }

        public string Label33
        {
            get { return (string)(GetValue(Label33Property)); }
            set { SetValue(Label33Property, value); }
        }

        public string Value33
        {
            get { return (string)(GetValue(Value33Property)); }
            set { SetValue(Value33Property, value); }
        }

        /// <summary>
        /// Wrappers for the fourth group, which, like the third, ends at 43.
        /// </summary>
        public string Label41
        {
            get { return (string)(GetValue(Label41Property)); }
            set { SetValue(Label41Property, value); }
        }

        public string Value41
        {
            get { return (string)(GetValue(Value41Property)); }
            set { SetValue(Value41Property, value); }
        }

        public string Label42
        {
            get { return (string)(GetValue(Label42Property)); }
            set { SetValue(Label42Property, value); }
        }

        public string Value42
        {
            get { return (string)(GetValue(Value42Property)); }
            set { SetValue(Value42Property, value); }
        }

        public string Label43
        {
            get { return (string)(GetValue(Label43Property)); }
            set { SetValue(Label43Property, value); }
        }

        /// <summary>
        /// The last property of the class. Calling ClearValue with Value43Property returns it to
        /// the empty default, as it does for every property here.
        /// </summary>
        public string Value43
        {
            get { return (string)(GetValue(Value43Property)); }
            set { SetValue(Value43Property, value); }
        }
    }
}
