/*
 * Code-behind for a WPF user control that loads its XAML, subscribes to its own Loaded event, and
 * overrides the BeginInit/EndInit pair only to call the base versions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;

using System.Windows.Markup;

namespace CALVAVO.Views.LadderLogic
{
    /// <summary>
    /// Interaction logic for LLGridView.xaml
    /// </summary>
    public partial class LLGridView : UserControl
    {
        #region Constructor(s)

        public LLGridView()
        {
            InitializeComponent();
            // Subscribed after the content exists; Loaded is raised once the control sits in a
            // live element tree.
            Loaded += LLGridView_Loaded;
        }

        void LLGridView_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        #endregion

        #region Overrides

        public override void BeginInit()
        {
            base.BeginInit();
        }
        public override void EndInit()
        {
            // The base EndInit raises Initialized, so leaving out this call would suppress that
            // event.
            base.EndInit();
        }
        
        #endregion
    }
}
