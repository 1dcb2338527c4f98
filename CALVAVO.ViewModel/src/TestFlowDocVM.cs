/*
 * Empty view model that adds nothing to ViewModelBase: no state, properties or commands.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace CALVAVO.ViewModel
{
  public class TestFlowDocVM : ViewModelBase  
  {
    public TestFlowDocVM()
    {
    }
  }
}
