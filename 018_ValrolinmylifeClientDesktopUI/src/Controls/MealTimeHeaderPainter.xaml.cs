/*
 * Draws a 24-hour header strip that marks breakfast, lunch and dinner as spans on a horizontal
 * time axis. Times come from a cPatientProfile and are turned into x positions proportional to the
 * control's laid-out width. The profile can arrive through the dependency property callback or the
 * CLR setter, and every arrival triggers a redraw. Loaded and SizeChanged also redraw, so the
 * marks follow resizing. On load the three meal labels are filled with translated text.
 */
using System.Windows;
using System.Windows.Controls;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;


namespace Valrolin.mylife.Client.DesktopUI.Controls
{
	/// <summary>
	/// Interaktionslogik für MealTimeHeaderPainter.xaml
	/// </summary>
	public partial class MealTimeHeaderPainter : UserControl
	{
		/// <summary>
		/// The property is registered as "PatientProfile", so bindings must use that name, not the
		/// field name. Setting it through binding bypasses the CLR setter, so the change callback
		/// redraws on that path.
		/// </summary>
		public static readonly DependencyProperty PatientTherapyProperty =
			DependencyProperty.Register("PatientProfile", typeof(cPatientProfile), typeof(MealTimeHeaderPainter), new PropertyMetadata(null, OnPatientProfileChanged));

		private static void OnPatientProfileChanged(DependencyObject poSender, DependencyPropertyChangedEventArgs poEventArgs)
		{
			// A null profile is ignored, so the lines keep whatever positions they had before.
			if (poEventArgs.NewValue != null)
				((MealTimeHeaderPainter)poSender).DrawMeals((cPatientProfile)poEventArgs.NewValue);
		}


		#region Constructors
		public MealTimeHeaderPainter()
		{
			this.InitializeComponent();
			// Redrawing in Loaded matters because ActualWidth is still 0 before layout, which
			// would put every mark at x = 0.
			this.Loaded += MealTimeHeaderPainter_Loaded;
			this.SizeChanged += this.MealTimeHeaderPainter_SizeChanged;
			this.Unloaded += MealTimeHeaderPainter_Unloaded;
		}

		/// <summary>
		/// Detaches the resize handler on unload; it is attached again when the control is loaded.
		/// </summary>
		void MealTimeHeaderPainter_Unloaded(object poSender, RoutedEventArgs poEventArgs)
		{
			this.SizeChanged -= this.MealTimeHeaderPainter_SizeChanged;
		}

		/// <summary>
		/// A resize changes LengthHour, so all positions are recomputed from the current profile.
		/// </summary>
		private void MealTimeHeaderPainter_SizeChanged(object poSender, SizeChangedEventArgs poEventArgs)
		{
			if (PatientProfile != null)
				DrawMeals(PatientProfile);
		}
		#endregion Constructors

		#region Event Handler
		void MealTimeHeaderPainter_Loaded(object poSender, RoutedEventArgs poEventArgs)
		{
			this.lblBreakfast.Text = MylifeTranslation.Breakfast;
			this.lblLunch.Text = MylifeTranslation.Lunch;
			this.lblDinner.Text = MylifeTranslation.Dinner;

			// Removing before adding keeps exactly one resize subscription, whether or not
			// Unloaded ran since the constructor attached it.
			this.SizeChanged -= this.MealTimeHeaderPainter_SizeChanged;
			this.SizeChanged += this.MealTimeHeaderPainter_SizeChanged;

			if (PatientProfile != null)
				DrawMeals(PatientProfile);
		}
		#endregion Event Handler

		#region Properties
		/// <summary>
		/// Uses ActualWidth, so it follows the laid-out size. At a width of 480 one hour is 20 pixels.
		/// </summary>
		public double LengthHour
		{
			get { return this.ActualWidth / 24; }
		}

		/// <summary>
		/// gets or sets the patient profile
		/// </summary>
		public cPatientProfile PatientProfile
		{
			get { return (cPatientProfile)this.GetValue(PatientTherapyProperty); }
			set
			{
				this.SetValue(PatientTherapyProperty, value);
				// The value is passed straight to DrawMeals, so the profile is drawn immediately
				// with the current width.
				this.DrawMeals(value);
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Each meal spans from the end of its "before" range to the start of its "after" range,
		/// e.g. BeforeLunchTimeRangeTo to AfterLunchTimeRangeFrom.
		/// </summary>
		private void DrawMeals(cPatientProfile poProfile)
		{
			this.DrawBreakfast(poProfile.BeforeBreakfastTimeRangeTo, poProfile.AfterBreakfastTimeRangeFrom);
			this.DrawLunch(poProfile.BeforeLunchTimeRangeTo, poProfile.AfterLunchTimeRangeFrom);
			this.DrawDinner(poProfile.BeforeDinnerTimeRangeTo, poProfile.AfterDinnerTimeRangeFrom);
		}

		private double LengthForHourBeforeStart(int piHour)
		{
			return piHour * this.LengthHour;
		}

		/// <summary>
		/// At a width of 480 this is 20 / 60 ≈ 0.333 pixels per minute, so 30 minutes gives 10
		/// pixels.
		/// </summary>
		private double LengthForMinuteBeforeStart(int piMinutes)
		{
			double ldbMinutesPerPixel = this.LengthHour / 60;
			return piMinutes * ldbMinutesPerPixel;
		}

		private void DrawBreakfast(LocalTime pdtFrom, LocalTime pdtTo)
		{
			this.UpdateLines(this.breakfastLine, this.breakfastStart, this.breakfastEnd, pdtFrom, pdtTo);
		}
		private void DrawLunch(LocalTime pdtFrom, LocalTime pdtTo)
		{
			this.UpdateLines(this.lunchLine, this.lunchStart, this.lunchEnd, pdtFrom, pdtTo);
		}
		private void DrawDinner(LocalTime pdtFrom, LocalTime pdtTo)
		{
			this.UpdateLines(this.dinnerLine, this.dinnerStart, this.dinnerEnd, pdtFrom, pdtTo);
		}

		/// <summary>
		/// Only the X coordinates are set, so vertical placement comes from the XAML. Example at
		/// width 480 for 07:30 to 09:00: 7 × 20 + 30 / 3 = 150 and 9 × 20 + 0 = 180. The horizontal
		/// line runs from 150 to 180, the start tick sits at 150 and the end tick at 180.
		/// </summary>
		private void UpdateLines(System.Windows.Shapes.Line pdHorizontalLine, System.Windows.Shapes.Line poVerticalStartLine, System.Windows.Shapes.Line poVerticalEndLine,
			LocalTime pdtFrom, LocalTime pdtTo)
		{
			double ldbFromHourOffset = this.LengthForHourBeforeStart(pdtFrom.Hour);
			double ldbFromMinuteOffset = this.LengthForMinuteBeforeStart(pdtFrom.Minute);

			double ldbToHourOffset = this.LengthForHourBeforeStart(pdtTo.Hour);
			double ldbToMinuteOffset = this.LengthForMinuteBeforeStart(pdtTo.Minute);

			var ldbFromPosition = ldbFromHourOffset + ldbFromMinuteOffset;
			var ldbToPosition = ldbToHourOffset + ldbToMinuteOffset;

			pdHorizontalLine.X1 = ldbFromPosition;
			pdHorizontalLine.X2 = ldbToPosition;

			poVerticalStartLine.X1 = ldbFromPosition;
			poVerticalStartLine.X2 = ldbFromPosition;

			poVerticalEndLine.X1 = ldbToPosition;
			poVerticalEndLine.X2 = ldbToPosition;
		}
		#endregion Methods
	}

}
