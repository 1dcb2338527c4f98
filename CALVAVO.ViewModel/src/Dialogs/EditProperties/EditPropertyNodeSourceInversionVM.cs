using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
	/// <summary>
	/// ViewModel of the polarity output property of a InputNode element.
	/// </summary>
	public class EditPropertyNodeSourceInversionVM : EditPropertyVM
	{
		private readonly Model.Property.InputNode.Source _nodeSource;
		private readonly TextVM _label;

		/// <summary>
		/// Initializes a new EditPropertyNodeSourceInversionVM for specified node source and a parent EditPropertiesVM to synchronize this instance with other instances.
		/// </summary>
		public EditPropertyNodeSourceInversionVM(EditPropertiesVM parent, Model.Property.InputNode node, Model.Property.InputNode.Source nodeSource)
			: base(parent)
		{
			_nodeSource = nodeSource;
			// The label stays empty for an unconnected source; only a connected source has a node
			// owner to name.
			_label = new StringTextVM(string.Empty);
			if(_nodeSource.IsConnected)
				_label = new StringTextVM(_nodeSource.Node.Owner.Parent.FullName);
		}

		/// <summary>
		/// Gets the label of the node source.
		/// </summary>
		public override TextVM Label
		{
			get { return _label; }
		}

		/// <summary>
		/// Gets or sets the output NodePolarity property.
		/// </summary>
		public bool IsInverted
		{
			get
			{
				// Inverted is read as NormallyOpen, so the checkbox is checked when the source
				// polarity is NormallyOpen.
				return _nodeSource.Polarity == Model.NodePolarity.NormallyOpen;
			}

			set
			{
				if(value != IsInverted)
				{
					_nodeSource.Polarity = value ? Model.NodePolarity.NormallyOpen : Model.NodePolarity.NormallyClosed;
					// The message is sent only when switching to inverted, and only on an actual
					// change, so repeated sets send nothing.
					if(value)
						MessengerInstance.Send(new InvertedLogicCreatedMessage());
				}
			}
		}

		/// <summary>
		/// Gets or sets the connection status of the output NodePolarity property.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return _nodeSource.IsConnected;
			}
		}

		/// <summary>
		/// Updates the base collection of properties that require updating.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<Model.Property.Base> PropertiesHandled()
		{
			// This view model writes the node source directly, so it hands no properties to the
			// parent for updating.
			return new Model.Property.Base[] { };
		}
	}
}
