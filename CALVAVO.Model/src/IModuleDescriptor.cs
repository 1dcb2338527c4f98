/*
 * Lets any implementing type return its ModuleDescriptor through one parameterless method.
 */
namespace CALVAVO.Model
{
    public interface IModuleDescriptor
    {
        ModuleDescriptor GetModuleDescriptor();
    }
}
