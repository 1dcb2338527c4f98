namespace CALVAVO.Windows
{
    /// <summary>
    /// Warns that the controller cannot take CVE/LVE, which are turned off in the configuration
    /// to be sent. Continue answers SAVE (the change is accepted and the send goes on); Cancel
    /// answers CANCEL, the only answer the caller tests.
    /// </summary>
    public partial class ChangeCveLve : SaveCancelWindow
    {
        public ChangeCveLve()
        {
            InitializeComponent();
        }
    }
}
