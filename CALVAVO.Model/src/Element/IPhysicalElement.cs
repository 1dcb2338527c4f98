namespace CALVAVO.Model.Element
{
    /// <summary>An element placed on a module (an input, a safety or status output).</summary>
    public interface IPhysicalElement
    {
    }
}
