/*
 * Base WPF user control that, when loaded or unloaded, binds its ViewLoaded or ViewUnLoaded
 * dependency property to the property of the same name on the DataContext. It also calls virtual
 * hooks when the DataContext changes, so subclasses can attach to or detach from a view model. The
 * bindings are created on each event rather than in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.CommonUI
{
	public class UserControlViewBase : UserControl
	{
		public static readonly DependencyProperty ViewLoadedProperty = DependencyProperty.Register("ViewLoaded", typeof(object), typeof(UserControlViewBase));

		public static readonly DependencyProperty ViewUnLoadedProperty =
			DependencyProperty.Register("ViewUnLoaded", typeof(object), typeof(UserControlViewBase));

		public UserControlViewBase()
		{
			this.Loaded += UserControlViewBase_Loaded;
			this.Unloaded += UserControlViewBase_Unloaded;
			this.DataContextChanged += OnDataContextChanged;
		}

		private void UserControlViewBase_Unloaded(object sender, RoutedEventArgs e)
		{
			// The binding has no Source, so its path resolves against the current DataContext.
			BindingOperations.SetBinding(this, ViewUnLoadedProperty,
				new Binding("ViewUnLoaded"));
		}

		private void UserControlViewBase_Loaded(object sender, RoutedEventArgs e)
		{
			BindingOperations.SetBinding(this, ViewLoadedProperty,
				new Binding("ViewLoaded"));
		}

		protected virtual void OnUnwireViewModelEvents(ViewModelBase viewModel)
		{
		}

		protected virtual void OnWireViewModelEvents(ViewModelBase viewModel)
		{
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Clearing the DataContext calls only the unwire hook with the old value. Replacing
			// one non-null context with another calls only the wire hook. A value that is not a
			// ViewModelBase reaches the hooks as null through the as cast.
			if (e.NewValue == null)
			{
				if (e.OldValue != null)
				{
					OnUnwireViewModelEvents(e.OldValue as ViewModelBase);
				}
			}
			else
			{
				OnWireViewModelEvents(e.NewValue as ViewModelBase);
			}
		}
	}
}
