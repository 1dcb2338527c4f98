using System.Windows.Controls;
using CALVAVO.Model;
using CALVAVO.Common;
using log4net;
using CALVAVO.ViewModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace CALVAVO.Views.IndustrialEthernet
{
	/// <summary>
	/// Interaction logic for InputsView.xaml
	/// </summary>
	public partial class InputsView : UserControl
	{
		static readonly ILog _log = LogManager.GetLogger(typeof(InputsView));

		public InputsView()
		{
			InitializeComponent();
		}
    /// <summary>
    /// Layout sizes are passed through unchanged; the override only logs them at debug level.
    /// </summary>
    protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
    {
      Size resultSize = base.MeasureOverride(constraint);

      _log.DebugFormat("MeasureOverride({0}) = {1}", constraint, resultSize);
      return resultSize;
    }

    /// <summary>
    /// Returns the base arranged size unchanged after logging it at debug level.
    /// </summary>
    protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
    {
      Size arrangedSize = base.ArrangeOverride(arrangeBounds);

      _log.DebugFormat("ArrangeOverride({0}) = {1}", arrangeBounds, arrangedSize);
      return arrangedSize;
    }
	}
}
