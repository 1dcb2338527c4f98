/*
 * Tracks the current selection and picks the info panel shown for it. SelectItemMessage and
 * UnselectItemMessage from the messenger change the selection collection. Each bulk change of that
 * collection rebuilds InfoView and then broadcasts a SelectionChangedMessage carrying the
 * collection. An empty selection gives no panel, several items give the shared multi-item panel,
 * and a single item gets a panel chosen by its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.Common.Collections;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Functional;
using CALVAVO.Model.InputTracking;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel.Info
{
    public partial class SelectedItemsVM : ViewModelBase
    {
        /// <summary>
        /// One multi-item panel over the live selection collection, reused for every selection of
        /// more than one item rather than rebuilt.
        /// </summary>
        private readonly InfoMultiItemVM _multiItem;
        private IInfoView _infoView;
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SelectedItemsVM));
        private readonly RootVM _rootVM;
        private readonly BulkObservableCollection<object> _selectedItems = new BulkObservableCollection<object>();

        public SelectedItemsVM(RootVM rootVM)
        {
            _rootVM = rootVM;

            _multiItem = new InfoMultiItemVM(_selectedItems);

            MessengerInstance.Register<SelectItemMessage>(this, SelectItem);
            MessengerInstance.Register<UnselectItemMessage>(this, UnselectItem);

            _selectedItems.CollectionChangedBulk += SelectedItems_CollectionChangedBulk;
        }

        private void SelectedItems_CollectionChangedBulk(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The joined item strings are built only when info logging is on, since building them
            // walks every added and removed item.
            if (_log.IsInfoEnabled)
            {
                string added = e.NewItems == null ? "" : String.Join(",", e.NewItems.OfType<object>().Select(o => o.ToString()));
                string removed = e.OldItems == null ? "" : String.Join(",", e.OldItems.OfType<object>().Select(o => o.ToString()));

                _log.InfoFormat("SelectedItemsChanged Added:{0}, Removed:{1}, Count{2}", added, removed, SelectedItems.Count);
            }

            // InfoView is set before the message is sent, so receivers of SelectionChangedMessage
            // already find the new panel.
            InfoView = CreateInfoView(_selectedItems);
            MessengerInstance.Send(new SelectionChangedMessage(_selectedItems));
        }

        private void UnselectItem(UnselectItemMessage message)
        {
            if (_log.IsInfoEnabled)
            {
                _log.InfoFormat("Unselect({0})", message.Item);
            }

            // A null item is ignored, and so is an item not in the selection, so neither causes a
            // change event or a panel rebuild.
            if (message.Item == null)
            {
                return;
            }

            if (SelectedItems.Contains(message.Item))
            {
                SelectedItems.Remove(message.Item);
            }
        }

        public BulkObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        public IInfoView InfoView
        {
            get { return _infoView; }
            private set { Set(() => InfoView, ref _infoView, value); }
        }

        /// <summary>
        /// For example, two selected items give the multi-item panel, one Connection gives an
        /// InfoConnectionVM, and a single object of an unlisted type gives null.
        /// </summary>
        private IInfoView CreateInfoView(IEnumerable<object> selectedItems)
        {
            int selectedItemCount = selectedItems.Count();
            if (selectedItemCount == 0)
            {
                return null;
            }
            else if (selectedItemCount > 1)
            {
                return _multiItem;
            }

            object selectedItem = selectedItems.First();
            // The first type test that matches decides the panel, so an object matching several
            // tests gets the panel of the earliest one.
            if (selectedItem is SafetyOutput)
            {
                return new InfoSafetyOutputVM((SafetyOutput)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is Input)
            {
                return new InfoInputVM((Input)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is VirtualNonSafetyInput)
            {
                // A VirtualNonSafetyInput shares the InfoInputVM panel with Input.
                return new InfoInputVM((VirtualNonSafetyInput)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is Connection)
            {
                return new InfoConnectionVM((Connection)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is Block)
            {
                var block = ((Block)selectedItem);
                return new InfoFunctionBlockVM(block, _rootVM.Model);
            }
            else if (selectedItem is Module)
            {
                return new InfoModuleVM((Module)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is VirtualStatusOutput)
            {
                return new InfoVirtualStatusOutputVM((VirtualStatusOutput)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is ElementReference)
            {
                return new InfoElementReferenceVM((ElementReference)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is StatusOutput)
            {
                return new InfoStatusOutputVM((StatusOutput)selectedItem, _rootVM.Model);
            }
            else if (selectedItem is GroupEntry)
            {
                GroupEntry groupEntry = (GroupEntry)selectedItem;
                // A group entry shows the panel of its status output by recursing with a one-item
                // array. If StatusOutput is null, the array still counts one item, no type test
                // matches, and the result is null.
                return CreateInfoView(new object[]{groupEntry.StatusOutput});
            }
            else if (selectedItem is Project)
            {
                // Unlike the other panels, the project panel is given only the project, not the
                // root model.
                return new InfoProjectVM((Project)selectedItem);
            }

            // Any other single item shows no panel.
            return null;
        }
    }
}
