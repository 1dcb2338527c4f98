/*
 * Freezable holding one arbitrary object in its Data dependency property; CreateInstanceCore
 * returns a new empty proxy, as Freezable cloning requires.
 */
using System.Windows;

namespace CALVAVO.Behaviors
{
	public class BindingProxy : Freezable
	{
		protected override Freezable CreateInstanceCore()
		{
			return new BindingProxy();
		}

		public object Data
		{
			get { return GetValue(DataProperty); }
			set { SetValue(DataProperty, value); }
		}

		public static readonly DependencyProperty DataProperty =
			DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));
	}
}
