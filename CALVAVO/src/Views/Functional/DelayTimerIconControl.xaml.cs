using System.Windows;
using System.Windows.Controls;
using CALVAVO.ViewModel.Text;
using CALVAVO.Model;
using CALVAVO.Common;
using CALVAVO.Language;

namespace CALVAVO.Views.Functional
{
	/// <summary>
	/// Interaction logic for DelayTimerIconControl.xaml
	/// </summary>
	public partial class DelayTimerIconControl : UserControl
	{
		/// <summary>
		/// Setup the view
		/// </summary>
		public DelayTimerIconControl()
		{
			InitializeComponent();

			// Starts with every part hidden until a delay type is set; the change callback does
			// not fire for the default value.
			DelayOff.Visibility = Visibility.Collapsed;
			DelayOn.Visibility = Visibility.Collapsed;
			DelayLabelControl.Visibility = Visibility.Collapsed;
		}
		#region Dependancy Properties
		/// <summary>
		/// DependancyProperty for the Delay Labal text
		/// </summary>
		public static readonly DependencyProperty DelayLabelProperty = DependencyProperty.Register("DelayLabel",
																													typeof(TextVM),
																													typeof(DelayTimerIconControl),
																													null);

		/// <summary>
		/// DelayLabel
		/// </summary>
		public TextVM DelayLabel
		{
			get { return (TextVM)GetValue(DelayLabelProperty); }
			set { SetValue(DelayLabelProperty, value); }
		}

		/// <summary>
		/// DependencyProperty for the output Delay Type
		/// </summary>
		public static readonly DependencyProperty OutputDelayTypeProperty = DependencyProperty.Register("OutputDelayType",
																													typeof(Model.DelayType),
																													typeof(DelayTimerIconControl),
																													new PropertyMetadata(OutputDelayTypeChanged));
		/// <summary>
		/// Output Delay Type
		/// </summary>
		public Model.DelayType OutputDelayType
		{
			get { return (Model.DelayType)GetValue(OutputDelayTypeProperty); }
			set { SetValue(OutputDelayTypeProperty, value); }
		}
		/// <summary>
		/// Called when the output delay type changes
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OutputDelayTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
      // A value-type enum is never null once set, so this guards only a cleared value.
      if (e.NewValue == null)
      {
        return;
      }
			
			DelayTimerIconControl self = (DelayTimerIconControl)d;
			self.UpdateDelayTypeIcon((DelayType)e.NewValue);
		}

		/// <summary>
		/// Update the output delay type icon
		/// </summary>
		/// <param name="outputDeplayType"></param>
		private void UpdateDelayTypeIcon(Model.DelayType outputDeplayType)
		{
			// Hides everything first so switching types never leaves the previous icon showing.
			DelayOff.Visibility = Visibility.Collapsed;
			DelayOn.Visibility = Visibility.Collapsed;
			DelayLabelControl.Visibility = Visibility.Collapsed;

			switch (outputDeplayType)
			{
				case Model.DelayType.OFF_DELAY:
					DelayOff.Visibility = Visibility.Visible;
					DelayLabelControl.Visibility = Visibility.Visible;
					break;
				case Model.DelayType.ON_DELAY:
					DelayOn.Visibility = Visibility.Visible;
					DelayLabelControl.Visibility = Visibility.Visible;
					break;
				// Any other delay type shows neither icon nor label.
				default:
					break;
			}
		}
		#endregion Dependancy Properties
	}
}
