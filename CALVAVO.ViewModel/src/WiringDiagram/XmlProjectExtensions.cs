namespace CALVAVO.ViewModel.WiringDiagram
{
  using CALVAVO.Model;
  using CALVAVO.Model.Services;

  /// <summary>
  /// The view-model side of XmlProject: reading a project file into a WiringDiagramProject.
  /// </summary>
  public static class XmlProjectExtensions
  {
    /// <summary>
    /// Same as ToProject, except the reader builds a WiringDiagramProject through the supplied
    /// constructor delegate; the family (masterId) is the one of the controller read.
    /// </summary>
    public static Project ToWiringDiagramProject(this XmlProject xmlProject)
    {
      return xmlProject.ToProject((projectProperties, controllerProperties, ethernetProperties, autoCreateSafetyOutputs) =>
        new WiringDiagramProject(projectProperties, controllerProperties, ethernetProperties, autoCreateSafetyOutputs, ModuleDescriptor.Lookup(controllerProperties.ModuleType.Value).MasterId));
    }
  }
}
