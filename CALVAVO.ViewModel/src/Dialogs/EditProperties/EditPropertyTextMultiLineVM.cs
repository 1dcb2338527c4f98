using CALVAVO.Model.Property;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
	/// <summary>
	/// ViewModel of editing properties TextString property.
	/// </summary>
	public class EditPropertyTextMultiLineVM : EditPropertyTextVM
	{
		/// <summary>
		/// Initializes a new EditPropertyTextMultiLineVM for specified Property
		/// and a parent EditPropertiesVM to synchronize this instance with other instances.
		/// </summary>
		public EditPropertyTextMultiLineVM(EditPropertiesVM parent, TextString property)
			: base(parent, property)
		{ }
	}
}
