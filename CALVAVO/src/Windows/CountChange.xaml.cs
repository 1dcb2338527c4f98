namespace CALVAVO.Windows
{
    /// <summary>
    /// Tells that a count has changed and asks whether to save: Save, Don't save or Cancel.
    /// </summary>
    public partial class CountChange : SaveCancelWindow
    {
        public CountChange()
        {
            InitializeComponent();
        }
    }
}
