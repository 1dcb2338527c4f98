using CALVAVO.Device;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// A job the program runs against a controller, named by its ServiceType. Only what the texts
    /// read is here so far; the jobs themselves come with the controller communication.
    /// </summary>
    public abstract class BaseService
    {
        protected BaseService(ServiceType serviceType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; private set; }
    }

    /// <summary>
    /// A job that brings its own display text instead of the text of its ServiceType.
    /// </summary>
    public abstract class NamedService : BaseService
    {
        protected NamedService(ServiceType serviceType, TextVM displayText) : base(serviceType)
        {
            DisplayText = displayText;
        }

        public TextVM DisplayText { get; private set; }
    }
}
