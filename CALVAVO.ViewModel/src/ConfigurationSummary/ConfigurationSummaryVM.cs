using CALVAVO.Model;
using CALVAVO.ViewModel.Tree;

namespace CALVAVO.ViewModel.ConfigurationSummary
{
    /// <summary>
    /// The configuration summary tab: the project's names and its summary tree.
    /// </summary>
    public class ConfigurationSummaryVM : ViewModelBase
    {
        /// <summary>
        /// With expanded (printing), the whole tree is open.
        /// </summary>
        public ConfigurationSummaryVM(Project project, bool expanded)
        {
            Project = project;
            Tree = new TreeViewSummaryVM(project, expanded);
        }

        /// <summary>
        /// The project, whose name, configuration name and author head the summary.
        /// </summary>
        public Project Project { get; private set; }

        public TreeViewSummaryVM Tree { get; private set; }

        public override void Cleanup()
        {
            Tree.Cleanup();
            base.Cleanup();
        }
    }
}
