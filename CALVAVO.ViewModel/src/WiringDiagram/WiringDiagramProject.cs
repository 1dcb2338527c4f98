namespace CALVAVO.ViewModel.WiringDiagram
{
  using CALVAVO.Model;
  using CALVAVO.Model.Property;

  /// <summary>
  /// Project dedicated for Wiring diagram. Because the WiringDiagramTerminalVM is derived from TerminalVM which is a connection node.
  /// It will then create a  nodeList and then the wiringTerminal will also occurs in the drag drop screen which isn't necessary.
  /// </summary>
  public class WiringDiagramProject : Project
  {
    public WiringDiagramProject(Owner initialProjectProperties, Owner initialControllerProperties, Owner initialEthernetProperties, bool autoCreateSafetyOutputs, int masterId) : base(initialProjectProperties, initialControllerProperties, initialEthernetProperties, autoCreateSafetyOutputs, masterId)
    {
    }
  }
}
