using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CALVAVO.Common.WeakEvents;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
	/// <summary>
	/// ViewModel of editing properties VirtualResetBitIndex property.
	/// </summary>
	public class EditPropertyVirtualResetBitIndexVM : EditPropertyVM<Integer>
	{
		/// <summary>
		/// Initializes a new EditPropertyVirtualResetBitIndexVM for specified Property and a parent EditPropertiesVM to synchronize this instance with other instances.
		/// </summary>
		public EditPropertyVirtualResetBitIndexVM(EditPropertiesVM parent, Integer property)
			: base(parent, property)
		{
			// A weak subscription lets this view model be collected while the property lives on.
			_property.PropertyChangedWeakSubscribe(this, (vm, sender, e) => vm.property_PropertyChanged(sender, e));
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(() => Selected);
		}

		/// <summary>
		/// Gets the options that can be selected.
		/// </summary>
		public IEnumerable<int> Options
		{
			get
			{
				// Reset bits already taken by other virtual non-safety inputs are excluded, but
				// the element being edited is skipped so its own current index stays selectable.
				List<int> unavailable = Parent.Project.VirtualNonSafetyInputs.Where(vi => vi != Parent.ExistingElement).Select(vi => vi.Properties.VirtualResetBitIndex).Where(p => p != null).Select(p => p.Value).ToList();

				// Indices run 0 to 15; with all sixteen taken by other inputs the list is empty.
				for (int i = 0; i < 16; i++)
					if (!unavailable.Contains(i))
						yield return i;
			}
		}

		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		public int Selected
		{
			get
			{
				return _property.Value;
			}

			set
			{
				if (value != Selected)
				{
					_property.Value = value;
				}
			}
		}
	}
}
