namespace CALVAVO.Model.Interfaces
{
    #region Using Directives

    using System.IO;

    #endregion

    /// <summary>Writes a project as its .xsc XML.</summary>
    public interface IXMLConfigurationWriter
    {
        MemoryStream WriteToStream(Project project);
    }
}
