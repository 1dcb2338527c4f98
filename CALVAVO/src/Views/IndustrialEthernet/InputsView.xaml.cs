/*
 * Code-behind for a user control that loads its XAML content and logs, at debug level, the sizes
 * WPF measures and arranges it to, without changing layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using log4net;
using CALVAVO.Common;

namespace CALVAVO.Views.IndustrialEthernet
{
    /// <summary>
    /// Interaction logic for InputsView.xaml
    /// </summary>
    public partial class InputsView : UserControl
    {

        /// <summary>
        /// One logger shared by every instance of this view.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(InputsView));

        public InputsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the base result unchanged; the log pairs each constraint with the size the
        /// content asked for.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            System.Windows.Size result = base.MeasureOverride(constraint);
            _log.DebugFormat("MeasureOverride({0}) = {1}", constraint, result);
            return result;
        }
        /// <summary>
        /// Passes the base result straight through, logging the bounds given and the size used.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            System.Windows.Size result = base.ArrangeOverride(arrangeBounds);
            _log.DebugFormat("ArrangeOverride({0}) = {1}", arrangeBounds, result);
            return result;
        }
    }
}
