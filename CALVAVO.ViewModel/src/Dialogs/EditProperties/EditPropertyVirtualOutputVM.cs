using System.Collections.Generic;
using System.ComponentModel;
using CALVAVO.Common.WeakEvents;
using CALVAVO.Model.Property;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
	/// <summary>
	/// Vieew Model of Editing Virtual Status Output Properties
	/// </summary>
	public class EditPropertyVirtualOutputVM : EditPropertyVM<Integer>
	{
		private List<string> _outputs = new List<string>();

		/// <summary>
		/// Initializes a new EditPropertyVirtualOutputVM for specified Property
		/// and a parent VM to synchronize this instance with other instances.
		/// </summary>
		public EditPropertyVirtualOutputVM(EditPropertiesVM parent, Integer property)
			: base(parent, property)
		{
			ResetOutputs();
			Property.PropertyChanged += Property_PropertyChanged;
		}

		/// <summary>
		/// Event reaction on property change
		/// </summary>
		private void Property_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(() => Outputs);
			RaisePropertyChanged(() => SelectedOutput);
		}

		/// <summary>
		/// Gets or sets the outputs, which are available to select.
		/// </summary>
		public List<string> Outputs
		{
			get
			{
				return _outputs;
			}
			set
			{
				_outputs = value;
				RaisePropertyChanged("Outputs");
			}
		}

		/// <summary>
		/// Gets or sets the selected output item.
		/// </summary>
		public int SelectedOutput
		{
			get
			{
				// Numbers are zero-based but shown one-based, so value 2 appears as "VSO3".
				string tempName = $"VSO{_property.Value + 1}";

				int i = 0;
				for (; i < Outputs.Count; i++)
					if (tempName == Outputs[i])
						break;

				// If the name is not in the list, the index ends up equal to Outputs.Count.
				return i;
			}
			set
			{
				// The three-character "VSO" prefix is stripped before parsing; "VSO3" gives 3,
				// stored as value 2.
				int selected;
				int.TryParse(Outputs[value].Remove(0, 3), out selected);

				_property.Value = selected - 1;
				RaisePropertyChanged("SelectedOutput");
			}
		}

		/// <summary>
		/// Refreshes the available outputs.
		/// </summary>
		private void ResetOutputs()
		{
			List<string> options = new List<string>();
			// Only numbers the project reports as available for the output edited are offered, built
			// once at construction.
			foreach (Model.Query.Result<int> o in _parent.Project.QueryAvailableVirtualStatusNumbers(_parent.ExistingElement))
				if (o.IsAvailable)
					options.Add("VSO" + (o.Value + 1).ToString());

			Outputs = options;
		}
	}
}
