namespace CALVAVO.Windows
{
    /// <summary>
    /// Asks whether to save the changes before they are lost: Save, Don't save or Cancel.
    /// </summary>
    public partial class SaveCancel : SaveCancelWindow
    {
        public SaveCancel()
        {
            InitializeComponent();
        }
    }
}
