/*
 * Tracks which controller is connected and runs the toolbar's operations against it and against
 * the XM card programmer: reading and writing configurations, passwords, network settings, logs,
 * diagnostics and live monitoring. Serial-port controllers come from the listener service as
 * XS26Device objects and are filtered to those with model information. Network controllers are
 * added to that same filtered list, and its bulk-change handler makes Device the single entry only
 * when exactly one is present. Most operations start a progress object, show a CommProgressVM for
 * it and react in its Completed handler, showing CommFailureVM on failure. Two BackgroundWorkers
 * hand finished reads back to the dispatcher to replace the model, and the FunctionalMonitor
 * setter validates the controller before subscribing to live-state events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ICSharpCode.SharpZipLib.Zip;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.Common.Collections;
using CALVAVO.Common;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.XM;
using static CALVAVO.XM.ScConfigH;
using Property = CALVAVO.Model.Property;
using CALVAVO.Language;
using log4net;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Discovery;
using CALVAVO.ViewModel.Text;
using CALVAVO.ViewModel.WiringDiagram;
using Newtonsoft.Json;
using System.Windows;

namespace CALVAVO.ViewModel.Communication
{
	/// <summary>
	/// ---------------------------------------------
	/// DeviceManagerVM (the toolbar's controller and XM card commands, ToolbarView.xaml)
	/// ---------------------------------------------
	/// </summary>
	public class DeviceManagerVM : ViewModelBase, IDisposable
	{
		#region Constructor

		/// <summary>
		/// Builds the device pipeline in order: the XM monitor, the serial listener, a transform of
		/// its port instances into XS26Device objects, then a filtered copy holding only devices
		/// whose ModelInfo is not null. The bulk-change handler is attached before StartService, so
		/// devices found once the listener runs reach it. Only UnauthorizedAccessException is
		/// caught; it is logged and reported in an alert, and every step after the failing one is
		/// left undone.
		/// </summary>
		public DeviceManagerVM ()
		{
			try
			{
				_xmMonitor = new XMMonitor();

				_xs26ListenerService = new XS26ListenerService();

				// Each SerialPortInstance becomes an XS26Device through XS26Device.Create with no
				// progress reporter; the second lambda returns its second argument unchanged.
				IBulkObservableCollection<XS26Device> baseCollection = _xs26ListenerService.Instances.CreateTransform<SerialPortInstance, XS26Device>(spi => XS26Device.Create(spi, MessengerInstance, null), (spi, e) => e);

				// _devicesWithModelInfo is the list every connection decision below reads;
				// CreateNetworkDeviceInstance and DisconnectDeviceInstance add and remove TCP
				// devices in it directly.
				_devicesWithModelInfo = baseCollection.CreateFilteredCopy(d => d.ModelInfo != null);
				_devicesWithModelInfo.CollectionChangedBulk += devicesWithModelInfo_CollectionChangedBulk;

				_xs26ListenerService.StartService();

				// We need to call this the frist time.  We have 
				//  code where we count on it being called after
				//  creation if the list is empty.
				devicesWithModelInfo_CollectionChangedBulk(null, null);

				_xmMonitor.PropertyChanged += xmMonitor_PropertyChanged;
				// Called once by hand so XMProgrammer picks up a programmer that already exists
				// before any change event fires; the handler ignores both arguments.
				xmMonitor_PropertyChanged(null, null);

				// Both workers live as long as this object; Dispose detaches these handlers and
				// disposes the workers.
				_readCompletionWorkerThread.DoWork += readCompletionWorker_DoWork;
				_setModelWorkerThread.DoWork += SetModelWorkerThread_DoWork;
				
			}
			catch (System.UnauthorizedAccessException userEx)
			{
				_log.Error(userEx.Message);
				_log.Error(userEx.StackTrace);
				try
				{
					// Showing the alert has its own try block; any exception from it is swallowed,
					// so the constructor still returns after logging.
					ShowDialog(new AlertVM(new FormatTextVM(new StringTextVM("{0}\n{1}"), new StringTextVM("Error initializing device communications"), new StringTextVM(userEx.Message)) ));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Ignores its arguments and copies the monitor's current programmer, so it serves both as
		/// the event handler and as the initial sync in the constructor.
		/// </summary>
		private void xmMonitor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			XMProgrammer = _xmMonitor.Programmer;
		}

		private XMProgrammer _xmProgrammer;

		public XMProgrammer XMProgrammer
		{
			get { return _xmProgrammer; }
			// Moves the CardPluggedInChanged subscription from the old programmer to the new one,
			// so only the current programmer can refresh the card commands, then refreshes them at
			// once because the new programmer's card state may differ. Assigning the same
			// programmer again does nothing.
			private set
			{
				if (!Equals(_xmProgrammer, value))
				{
					if (_xmProgrammer != null)
					{
						_xmProgrammer.CardPluggedInChanged -= XMProgrammer_PropertyChanged;
					}

					_xmProgrammer = value;
					RaisePropertyChanged(() => XMProgrammer);

					if (_xmProgrammer != null)
					{
						_xmProgrammer.CardPluggedInChanged += XMProgrammer_PropertyChanged;
					}

					XMProgrammer_PropertyChanged(null, null);
				}
			}
		}

		private void XMProgrammer_PropertyChanged(object sender, EventArgs e)
		{
			// Re-evaluates the card-dependent commands through ViewModelBase.Invoke; XMDumpCommand
			// and XMWriteImageCommand are not in this list.
			ViewModelBase.Invoke(() =>
					{
						XMReadCommand.RaiseCanExecuteChanged();
						XMWriteCommand.RaiseCanExecuteChanged();
						XMLockCommand.RaiseCanExecuteChanged();
						XMUnLockCommand.RaiseCanExecuteChanged();
						XMAnyCommand.RaiseCanExecuteChanged();
					});
		}

		public XMPDevice XMPDevice
		{
			get
			{
				return _xmpDevice;
			}
		}

		/// <summary>
		/// Chooses the active Device from the filtered list: with none the current device is closed
		/// and cleared, with exactly one it becomes Device and is checked against the loaded model,
		/// and with two or more Device keeps its old value while any TCP connection is dropped and
		/// the too-many-devices alert is shown. In each case UsbAdjustFeatures then switches off
		/// the Ethernet-only toolbar options and system reset.
		/// </summary>
		private void devicesWithModelInfo_CollectionChangedBulk(object sender, NotifyCollectionChangedEventArgs e)
		{
			ViewModelBase.Invoke(() =>
			{
				if (_devicesWithModelInfo.Count == 0)
				{
					if (Device != null)
					{
						Device.Close();
					}

					Device = null;
				}
				else if (_devicesWithModelInfo.Count == 1)
				{
					Device = _devicesWithModelInfo[0];

					// The check runs only when a model is loaded; a MasterID mismatch shows
					// DeviceNotCompatibleError with the module's TextID but the device stays
					// connected as Device.
					if ((RootVM.Model != null) && (!IsDeviceCompatible()))
					{
						var alert = new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.DeviceNotCompatibleError), new StringTextVM(_device.ModelInfo.BaseModuleInformation.ModuleDescriptor.TextID)));
						MessengerInstance.Send(new ShowDialogMessage(alert));
					}
				}
				else
                {
					// A second device appearing while a TCP device is tracked drops the network
					// connection through RootVM before the alert.
					if(IsEthernetConnection())
                    {
						RootVM.DisconnectCurrentEthernetConnection();
                    }

					var alert = new AlertVM(TextVM.FromTextKey(TextKey.TooManyDevicesError));
					alert.Show();
				}

				UsbAdjustFeatures();
			});
		}

		/// <summary>
		/// Clears both flags on every device-list change, including when a TCP device is added;
		/// OnSendNetwork turns system reset back on after a successful send over Ethernet.
		/// </summary>
		private void UsbAdjustFeatures()
        {
			RootVM.AllowToolBarEthernetOnlyOptions = false;
			RootVM.AllowSystemReset = false;
		}

		#endregion

		#region Properties

		private XS26Device _device;

		public XS26Device Device
		{
			get { return _device; }
			// Set is called with broadcast on, and each command that subscribed to PropertyChanged
			// requeries on the notification; AllowFactoryDefaultTransfer is raised too because it
			// depends on Device.
			set
			{
				Set(() => Device, ref _device, value, true);

				RefreshAllowFactoryDefaultTransfer();
			}
		}

		public void RefreshAllowFactoryDefaultTransfer()
		{
			RaisePropertyChanged(() => AllowFactoryDefaultTransfer);
		}

		// assumption is each expansion module will be the same, so we will just look at the base model?
		public bool AllowFactoryDefaultTransfer
		{
			// Blocks factory-default transfer only for a non-SC10 project with a connected device
			// whose base module reports MaximumFormatID of 2 or less; for example 2 gives false, 3
			// gives true, and no device gives true.
			get
			{
				bool retVal = true;
				
				if ((!RootVM.IsSC10) 
					&& (Device != null)
					&& (Device.ModelInfo.BaseModuleInformation.MaximumFormatID <= 2))
                {
					retVal = false;
				}

				return retVal;
			}
		}

		/// <summary>
		/// Returns false when there is no device or no ModelInfo, so false means either
		/// incompatible or unknown; with a device and ModelInfo present, RootVM.Model must not be
		/// null because its MasterId is read.
		/// </summary>
		public bool IsDeviceCompatible()
		{
			if (Device == null)
				return false;
			else if (Device.ModelInfo == null)
				return false;
			else if (Device.ModelInfo.MasterID != RootVM.Model.MasterId)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Returns a new command with an empty action on each read; only its CanExecute, true while
		/// a programmer exists with a card plugged in, carries meaning.
		/// </summary>
		public StandardCommand XMAnyCommand
		{
			get
			{
				return new StandardCommand(() =>
				{
				}, () =>
				{
					return (_xmMonitor != null)
					       && (_xmMonitor.Programmer != null)
					       && (_xmMonitor.Programmer.CardPluggedIn);
				});
			}
		}

		private StandardCommand _xmWriteCommand;

		/// <summary>
		/// Created once and cached, so RaiseCanExecuteChanged reaches the same instance callers
		/// already hold; the read, lock, unlock, dump and image commands follow the same pattern.
		/// </summary>
		public StandardCommand XMWriteCommand
		{
			get
			{
				if (_xmWriteCommand == null)
				{
					_xmWriteCommand = new StandardCommand(OnXMWrite, CanXMWrite);
				}

				return _xmWriteCommand;
			}
		}

		/// <summary>
		/// Holds the most recent XM write progress dialog so OnSaveBinary can close it after the
		/// file is written.
		/// </summary>
		CommProgressVM xmTransferProgressDialog;

		/// <summary>
		/// Non-SC10 projects without a password must get one before the card is written; the
		/// password dialog chosen depends on whether the current device connects over TCP. Continue
		/// writes and later offers a save, any other close clears the dialogs and shows a cancel
		/// alert.
		/// </summary>
		public void OnXMWrite ()
		{

			// ModelConfirmed is used without a null check; CanXMWrite only enables the command
			// when it is set.
			var binProj = RootVM.ModelConfirmed;
			var needToSavePassword = (!binProj.IsSc10) && (!binProj.HasPassword);  // If SC10, do not demand a password be created.
			if(needToSavePassword)
			{
				DialogBase addPassword;
				if (Device != null && Device.GaldeNoClient.Type == ClientType.TCPClient)
				{
					addPassword = new NetworkPasswordManagerVM(binProj);
				}
				else
				{
					addPassword = new PasswordManagerVM(binProj);
				}
				MessengerInstance.Send(new ShowDialogMessage(addPassword));
				addPassword.RequestClose += delegate (object s1, EventArgs e1)
				{
					if (addPassword.Continue)
                    {
						WriteToXM(true);
					}
                    else
                    {
						AbortXMTransfer();
                    }
				};							
			}
			else
            {
				WriteToXM(false);
            }
		}

		/// <summary>
		/// Clears the whole dialog stack, not just the password dialog, before showing the cancel
		/// alert.
		/// </summary>
		public void AbortXMTransfer()
        {
			// We might have prompted for a password to prepare for transfer
			//  If so, we need to close out of some dialogs.
			RootVM.DialogStack.Clear();

			var cancelAlert = new AlertVM(new KeyTextVM(TextKey.TransferConfigurationCanceled));
			ShowDialog(cancelAlert);
		}

		/// <summary>
		/// The parameter says a password was just created in OnXMWrite; only then does a successful
		/// write offer Save Config in the progress dialog. A failed write shows CommFailureVM on
		/// top of the progress dialog.
		/// </summary>
		private void WriteToXM(bool needToSavePassword)
		{
			var progress = XMPDevice.Write(XMProgrammer, RootVM);

			xmTransferProgressDialog = new CommProgressVM(progress, false);
			xmTransferProgressDialog.HeaderText = TextVM.FromTextKey(TextKey.TransferConfigurationHeader);

			ShowDialog(xmTransferProgressDialog);

			progress.Completed += (object s, CommProgressCompletedEventArgs<object> e) =>
			{
				if(e.Success)
                {
					if(needToSavePassword)
                    {
						// We need to be able to Save out the Binary.  This can be done through the Shell.  HOWEVER,
						//  if the user has 2 dialogs up, this snapshot is what will be saved.  It will not reflect
						//  any changes (such as Passwords, SecuritySettings, FaultLog, ConfigLog) so instead, we are
						//  just going to SaveAs immediately.

						StandardCommand saveConfig = new StandardCommand(OnSaveBinary);
						saveConfig.Label = new KeyTextVM(TextKey.SaveConfig);

						// The progress dialog's first command is taken as the close button and
						// moved behind Save Config; with one command to start with, the final
						// order is Save Config, then close.
						var closeButton = xmTransferProgressDialog.Commands[0];
						xmTransferProgressDialog.Commands.Remove(closeButton);
						xmTransferProgressDialog.Commands.Add(saveConfig);
						xmTransferProgressDialog.Commands.Add(closeButton);
					}
				}
				else
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}
		/// <summary>
		/// Asks for a target file, deletes any existing file there and writes ModelConfirmed to it,
		/// then closes the write progress dialog. Cancelling the file prompt leaves the progress
		/// dialog open, and no confirmed model means nothing is asked.
		/// </summary>
		private void OnSaveBinary()
        {
			if (RootVM.ModelConfirmed == null)
			{
				// No need to save, we don't have a model to save
				return;
			}

			string suggestedName = RootVM.GetFileName();
			FileInfo saveFileInfo = RootVM.DialogProvider.GetSaveFileConfirmed(RootVM.RecentFileProvider.LastDirectory, suggestedName);
			if (saveFileInfo != null)
			{
				if (saveFileInfo.Exists)
				{
					saveFileInfo.Delete();
				}
				
				// Read time network and password write don't work for SC10 case.
				//  The purpose of this is make the config debounce saved to the XM
				//  correct.
				if ((Device != null) && (Device.CveLveSupported))
                {
					// Runs only for devices with CVE/LVE support, refreshing the network and
					// password payload in ModelConfirmed before it is written.
					RootVM.UpdateBinaryProjectNetworkAndPasswordPayload(RootVM.ModelConfirmed);
				}
				
				RootVM.WriteConfirmedConfig(RootVM.ModelConfirmed, saveFileInfo);
				
				// dismiss the dialog
				if(xmTransferProgressDialog != null)
                {
					xmTransferProgressDialog.Close();
                }

			}
		}
		
		/// <summary>
		/// Needs a confirmed model, no build errors in the current model, and a plugged-in,
		/// unlocked card; the build errors come from RootVM.Model while OnXMWrite sends
		/// ModelConfirmed.
		/// </summary>
		public bool CanXMWrite ()
		{
			return (RootVM.ModelConfirmed != null) && (RootVM.Model.BuildErrors.Count == 0)
			                                       && (_xmMonitor != null)
			                                       && (_xmMonitor.Programmer != null)
			                                       && _xmMonitor.Programmer.CardPluggedIn
			                                       && (!_xmMonitor.Programmer.IsLocked);
		}

		private StandardCommand _xmReadCommand;

		public StandardCommand XMReadCommand
		{
			get
			{
				if (_xmReadCommand == null)
				{
					_xmReadCommand = new StandardCommand(OnXMRead, CanXMRead);
				}

				return _xmReadCommand;
			}
		}

		public void OnXMRead ()
		{
			// A SAVE answer saves before continuing and stops when nothing was written; CANCEL stops. The same pattern is used
			// before every operation that replaces the model.
			if (!RootVM.ModelIsSaved)
			{
				var result = RootVM.DialogProvider.AskSaveDontCancel();
				if (result == SaveCancelResult.SAVE)
				{
					if (!RootVM.OnSave())
					{
						return;
					}
				}
				else if (result == SaveCancelResult.CANCEL)
				{
					return;
				}
			}

			// The read yields a pair: the binary project and an optional network configuration
			// from the card.
			var progress = XMPDevice.Read(XMProgrammer);
			CommProgressVM commProgressVM = new CommProgressVM(progress, false);
			commProgressVM.HeaderText = TextVM.FromTextKey(TextKey.ImportFromConfigurationHeader);
			ShowDialog(commProgressVM);

			progress.Completed += (object s, CommProgressCompletedEventArgs<Tuple<BinaryProject, SC_Network_Configuration_t?>> e) =>
			{
				if (e.Success)
				{
					RootVM root = RootVM.Find(MessengerInstance);

					var bProject = e.Result.Item1;
					SC_Network_Configuration_t? networkConfig = e.Result.Item2;

					
					// Starts from a copy of the current model's Ethernet properties, so a card
					// without network configuration leaves the imported model with the current
					// network settings; otherwise the card's settings and the project's controller
					// name overwrite the copy.
					Property.Owner owner = root.Model.EthernetProperties.CreateCopy();
					if(networkConfig != null)
                    {
						XMPDevice.ApplyXMPNetworkSettings(owner, networkConfig.Value);
						owner.EthernetSettings.ControllerName = bProject.controllerName;
                    }

					// The third argument is true only for this card read; the controller read and
					// the post-send model update pass false.
					root.ModelSetFromBinary(bProject, owner, true);
				}
				else
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}

		/// <summary>
		/// Reading needs a plugged-in card that holds a supported configuration with a valid CRC; a
		/// locked card is not excluded.
		/// </summary>
		public bool CanXMRead ()
		{
			return (_xmMonitor != null)
			       && (_xmMonitor.Programmer != null)
			       && _xmMonitor.Programmer.CardPluggedIn
			       && _xmMonitor.Programmer.HasConfig
			       && _xmMonitor.Programmer.IsSupported
			       && !_xmMonitor.Programmer.IsNotValidCrc;
		}


		private StandardCommand _xmLockCommand;

		public StandardCommand XMLockCommand
		{
			get
			{
				if (_xmLockCommand == null)
				{
					_xmLockCommand = new StandardCommand(() => OnXMLock(), CanXMLock);
				}

				return _xmLockCommand;
			}
		}

		/// <summary>
		/// Runs twice: first with false to show the confirmation dialog, whose accept callback
		/// calls back with true to start locking. A failure shows CommFailureVM; success shows
		/// nothing beyond the progress dialog.
		/// </summary>
		public void OnXMLock (bool alreadyConfirmed = false)
		{
			if (!alreadyConfirmed)
			{
				XMPLockConfirmVM xMPLockConfirmVM = new XMPLockConfirmVM(() =>
				{
					OnXMLock(true);
				});

				ShowDialog(xMPLockConfirmVM);
			}
			else
			{
				var progress = XMPDevice.SetLockedState(XMProgrammer, true);
				CommProgressVM commProgressVM = new CommProgressVM(progress, false);
				commProgressVM.HeaderText = new KeyTextVM(TextKey.LockCardHeader);
				ShowDialog(commProgressVM);

				progress.Completed += (object s, CommProgressCompletedEventArgs<object> e) =>
				{
					if (!e.Success)
					{
						ShowDialog(new CommFailureVM(e));
					}
				};
			}
		}

		/// <summary>
		/// Locking needs a supported, configured, unlocked card; unlike read and write it does not
		/// test CardPluggedIn.
		/// </summary>
		public bool CanXMLock ()
		{
			return (_xmMonitor != null)
				   && (_xmMonitor.Programmer != null)
				   && !_xmMonitor.Programmer.IsLocked
				   && _xmMonitor.Programmer.HasConfig
				   && _xmMonitor.Programmer.IsSupported;
		}

		private StandardCommand _xmUnLockCommand;

		public StandardCommand XMUnLockCommand
		{
			get
			{
				if (_xmUnLockCommand == null)
				{
					_xmUnLockCommand = new StandardCommand(OnXMUnLock, CanXMUnLock);
				}

				return _xmUnLockCommand;
			}
		}

		/// <summary>
		/// Unlocks with no confirmation step and reuses the lock header text for its progress
		/// dialog.
		/// </summary>
		public void OnXMUnLock ()
		{
			var progress = XMPDevice.SetLockedState(XMProgrammer, false);
			CommProgressVM xmProgrammerCommProgressVM = new CommProgressVM(progress, false);
			xmProgrammerCommProgressVM.HeaderText = new KeyTextVM(TextKey.LockCardHeader);
			ShowDialog(xmProgrammerCommProgressVM);

			progress.Completed += (object s, CommProgressCompletedEventArgs<object> e) =>
			{
				if (!e.Success)
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}

		/// <summary>
		/// Unlocking is offered only when the session settings allow it and the card is locked.
		/// </summary>
		public bool CanXMUnLock ()
		{
			return SessionSettings.CanXMPUnlock 
				   && (_xmMonitor != null)
				   && (_xmMonitor.Programmer != null)
				   && _xmMonitor.Programmer.IsLocked;
		}

		private StandardCommand _xmDumpCommand;

		public StandardCommand XMDumpCommand
		{
			get
			{
				if (_xmDumpCommand == null)
				{
					_xmDumpCommand = new StandardCommand(OnXMDump, CanXMDump);
				}

				return _xmDumpCommand;
			}
		}

		public void OnXMDump()
		{
			// Reads the entire card into a byte array; on success the user picks a file,
			// xmcontents.bin suggested, which is deleted and rewritten from progress.BatchResult
			// rather than from e.Result.
			var progress = XMPDevice.ReadAllData(XMProgrammer);

			var commProgressVM = new CommProgressVM(progress, false);
			commProgressVM.HeaderText = new StringTextVM("Reading all XM data");
			ShowDialog(commProgressVM);

			progress.Completed += (object s, CommProgressCompletedEventArgs<byte[]> e) =>
			{
				if (e.Success)
				{
					var fileInfo = RootVM.DialogProvider.GetSaveFile(null, "xmcontents.bin",  "Bin Files (*.bin)|*.bin|All files (*.*)|*.*");
					
					if (fileInfo != null)
					{
						if (fileInfo.Exists)
						{
							fileInfo.Delete();
						}
						
						using (var file = fileInfo.OpenWrite())
						{
							// GetLength(0) of a one-dimensional array is its length, so the whole
							// buffer is written.
							file.Write(progress.BatchResult, 0, progress.BatchResult.GetLength(0));
						}
					}
				}
				else
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}

		/// <summary>
		/// Dump and image write are offered only when the session settings enable raw card access.
		/// </summary>
		public bool CanXMDump()
		{
			return SessionSettings.DumpRawXMP
				   && (_xmMonitor.Programmer != null)
				   && _xmMonitor.Programmer.CardPluggedIn;
		}

		private StandardCommand _xmWriteImageCommand;

		public StandardCommand XMWriteImageCommand
		{
			get
			{
				if (_xmWriteImageCommand == null)
				{
					_xmWriteImageCommand = new StandardCommand(OnXMWriteImage, CanXMWriteImage);
				}

				return _xmWriteImageCommand;
			}
		}

		/// <summary>
		/// Reads the whole chosen file into memory and writes it to the card unchanged; cancelling
		/// the file prompt does nothing.
		/// </summary>
		public void OnXMWriteImage()
		{
			var fileInfo = RootVM.DialogProvider.GetOpenFile(null, "Bin Files (*.bin)|*.bin|All files (*.*)|*.*");

			if (fileInfo == null)
			{
				return;
			}

			byte[] imageBytes = File.ReadAllBytes(fileInfo.FullName);
			var progress = XMPDevice.WriteAllData(XMProgrammer, imageBytes);

			CommProgressVM commProgressVM = new CommProgressVM(progress, false);
			commProgressVM.HeaderText = new StringTextVM("writing image to XM ");
			ShowDialog(commProgressVM);


			progress.Completed += (object s, CommProgressCompletedEventArgs<object> e) =>
			{
				if (!e.Success)
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}

		public bool CanXMWriteImage()
		{
			return SessionSettings.DumpRawXMP
				   && (_xmMonitor.Programmer != null)
				   && _xmMonitor.Programmer.CardPluggedIn;
		}

		private StandardCommand _showReadFromControllerDialogCommand;

		public StandardCommand ShowReadFromControllerDialogCommand
		{
			get
			{
				if (_showReadFromControllerDialogCommand == null)
				{
					// Reads module information synchronously when executed and opens
					// ReceiveConfigurationVM with it; the command is disabled whenever any monitor
					// is set.
					_showReadFromControllerDialogCommand = new StandardCommand(() =>
					{
						ServiceResult<ReadModelInformationService> readModuleInformationResponse = Device.ReadDeviceInformation();

						if (readModuleInformationResponse.Success)
						{
							ShowDialog(new ReceiveConfigurationVM(this, readModuleInformationResponse.ReturnValue));
						}
						else
						{
							ShowDialog(new CommFailureVM(readModuleInformationResponse));
						}
					}, () =>
					{
						return (Device != null) && (FunctionalMonitor == null) && (!IsSimulationMode);
					});
				}

				return _showReadFromControllerDialogCommand;
			}
		}

		private EditModeCommand _readCommand;

		public ICommand ReadCommand
		{
			get
			{
				if (_readCommand == null)
				{
					// Executes a read with no follow-up action, so OnRead only replaces the model.
					_readCommand = new EditModeCommand(MessengerInstance, () =>
					{
						OnRead(null);
					}, () =>
					{
						return (Device != null) && (!IsSimulationMode);
					});

					// Subscribed once, when the command is first created, so each property change
					// on this object re-evaluates the command.
					PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
							{
								_readCommand.RaiseCanExecuteChanged();
							};
				}

				return _readCommand;
			}
		}

		/// <summary>
		/// Runs after the password prompt; the entered password is not used here. For
		/// Ethernet-capable models the network settings are read first, the result is discarded,
		/// and a failure stops before the configuration read. A successful read goes to the
		/// completion worker with onSuccess.
		/// </summary>
		private void OnReadPostPassword(string enteredPassword, Action onSuccess)
        {
			ServiceResult<Property.Owner> readNetworkPropertiesResponse = null;
			if (Device.ModelInfo.HasEthernet)
			{
				readNetworkPropertiesResponse = Device.NetworkSettingsReadProperties();
			
				if (!readNetworkPropertiesResponse.Success)
				{
					ShowDialog(new CommFailureVM(readNetworkPropertiesResponse));
					return;
				}
			}

			var progress = Device.ReadConfig();
			var progressDialog = new CommProgressVM(progress, true);
			progressDialog.HeaderText = TextVM.FromTextKey(TextKey.ImportFromControllerHeader);

			ShowDialog(progressDialog);

			progress.Completed += (object s, CommProgressCompletedEventArgs<BinaryProject> e) =>
			{
				if (e.Success)
				{
					var readCompletedSender = new ReadCompletedSender();
					readCompletedSender.Project = e.Result;
					readCompletedSender.OnSuccessAction = onSuccess;
					// A BackgroundWorker runs one job at a time; calling RunWorkerAsync while it
					// is busy throws InvalidOperationException.
					_readCompletionWorkerThread.RunWorkerAsync(readCompletedSender);
				}
				else
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}
		private BackgroundWorker _readCompletionWorkerThread = new BackgroundWorker();
		/// <summary>
		/// Carries the read project and the optional follow-up action from OnReadPostPassword to
		/// the completion worker.
		/// </summary>
		public class ReadCompletedSender
        {
			public Action OnSuccessAction { get; set; }
			public BinaryProject Project { get; set; }
        }
		/// <summary>
		/// Runs on a worker thread but does all its work inside Dispatcher.Invoke, so the device
		/// reads and model replacement happen on the UI thread while the worker waits. It reads
		/// network settings, adds the controller name for CVE/LVE-capable devices, closes any open
		/// ReceiveConfigurationVM, replaces the model, then runs onSuccess.
		/// </summary>
		private void readCompletionWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			if (worker.CancellationPending)
			{
				e.Cancel = true;
				return;
			}
			ReadCompletedSender readSender = e.Argument as ReadCompletedSender;
			if(readSender != null)
            {
				System.Windows.Application.Current.Dispatcher.Invoke(delegate
				{
					BinaryProject bProj = readSender.Project;
					Action onSuccess = readSender.OnSuccessAction;
					ServiceResult<Property.Owner> readNetworkPropertiesResponse = Device.NetworkSettingsReadProperties();
					if (Device != null && Device.CveLveSupported)
					{
						ServiceResult<string> readControllerNameResponse = Device.ReadControllerName();
						if (readNetworkPropertiesResponse.Success && readControllerNameResponse.Success)
						{
							readNetworkPropertiesResponse.ReturnValue.EthernetSettings.ControllerName = readControllerNameResponse.ReturnValue;
						}
					}
					RootVM root = RootVM.Find(MessengerInstance);
					// SecondDialog in case user navigated back to read options
					var rcVM = root.DialogStack.OfType<ReceiveConfigurationVM>().FirstOrDefault();
					if (rcVM != null)
					{
						rcVM.CancelCloseCommand.Execute(null);
					}
					// Ethernet-capable devices take the freshly read network settings; others keep
					// a copy of the current model's settings.
					if (Device.ModelInfo.HasEthernet)
					{
						root.ModelSetFromBinary(bProj, readNetworkPropertiesResponse.ReturnValue, false);
					}
					else
					{
						Property.Owner owner = root.Model.EthernetProperties.CreateCopy();
						root.ModelSetFromBinary(bProj, owner, false);
					}
					// When the read was started by OnToggleLiveMode, onSuccess is the passthrough
					// that enters live mode.
					if(onSuccess != null)
                    {
						onSuccess();
					}
				});
			}
		}

		/// <summary>
		/// Demands the view-configuration password first; the callback receives the password and
		/// auth data but only the password is passed on.
		/// </summary>
		public void OnRead (Action onSuccess)
		{
			Action<string, AuthData> readPostPassword = (pwd, lData) =>
			{
				OnReadPostPassword(pwd, onSuccess);
			};

			UserPasswordVM.PromptForPassword(PasswordDemandType.VIEW_CONFIG, readPostPassword, _device, MessengerInstance);
		}

		private StandardCommand _resetFactoryDefaultCommand;
		public StandardCommand ResetFactoryDefaultCommand
		{
			get
			{
				if (_resetFactoryDefaultCommand == null)
				{
					_resetFactoryDefaultCommand = new StandardCommand(OnResetFactoryDefault);
				}

				return _resetFactoryDefaultCommand;
			}
		}

		private void OnResetFactoryDefault()
		{
			ResetFactoryDefaultVM vm = new ResetFactoryDefaultVM();
			MessengerInstance.Send(new ShowDialogMessage(vm));
			vm.RequestClose += delegate (object s, EventArgs e)
			{

			};
		}
		private EditModeCommand _factoryDefaultCommand;

		public ICommand FactoryDefaultCommand
		{
			get
			{
				if (_factoryDefaultCommand == null)
				{
					// Enabled only with a device, a model that is not a WiringDiagramProject, no
					// simulation, and AllowFactoryDefaultTransfer.
					_factoryDefaultCommand = new EditModeCommand(MessengerInstance, onFactoryDefault, () =>
						{
							return (Device != null) && !(RootVM.Model is WiringDiagramProject) && (!IsSimulationMode) && (AllowFactoryDefaultTransfer);
						});

					PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
						{
							_factoryDefaultCommand.RaiseCanExecuteChanged();
						};
				}

				return _factoryDefaultCommand;
			}
		}

		/// <summary>
		/// Returns an empty string when there is no device or it holds no network properties.
		/// </summary>
		public string GetConnectedControllerName()
		{
			if(_device != null && _device.NetworkProperties != null)
            {
				return _device.NetworkProperties.EthernetSettings.ControllerName;
            }
			else
            {
				return "";
            }
		}

		/// <summary>
		/// Returns a new command on each read; only its CanExecute carries meaning, true with a
		/// device, a non-wiring-diagram model and no monitor running.
		/// </summary>
		public ICommand WriteAnyCommand
		{
			get
			{
				return new StandardCommand(() =>
				{
				}, () =>
				{
					return (Device != null) && (!(RootVM.Model is WiringDiagramProject)) && (!IsSimulationMode) && (!IsLiveMode);
				});
			}
		}

		/// <summary>
		/// Checks in order that a TCP connection has CVE enabled and that the base module's
		/// MasterID matches the model, then offers to save unsaved work. It loads the
		/// factory-default project file chosen by GetFacDefault and starts sending it only when
		/// ResetFactoryDefaultVM closes with Continue.
		/// </summary>
		private void onFactoryDefault()
		{
			if (CheckBlockedByCveEnabled())
			{
				return;
			}

			if (_device.ModelInfo.BaseModuleInformation.MasterID != RootVM.Model.MasterId)
			{
				var alert = new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.DeviceNotCompatibleError), new StringTextVM(_device.ModelInfo.BaseModuleInformation.ModuleDescriptor.TextID)));
				MessengerInstance.Send(new ShowDialogMessage(alert));
			}
			else
            {
				if (!RootVM.ModelIsSaved)
				{
					var result = RootVM.DialogProvider.AskSaveDontCancel();

					if (result == SaveCancelResult.SAVE)
					{
						if (!RootVM.OnSave())
						{
							return;
						}
					}
					else if (result == SaveCancelResult.CANCEL)
					{
						return;
					}
				}

				BinaryProject binProj = null;
				// ReadFactoryDefault fills binProj through its out parameter; the lambda below
				// captures that instance.
				BinaryProject.ReadFactoryDefault(out binProj, GetFacDefault());

				Action actionLaunch = new Action(() => new SendConfigurationVM(binProj, Device).OnFactoryDefault(null));
				ResetFactoryDefaultVM resetDialog = new ResetFactoryDefaultVM();
				MessengerInstance.Send(new ShowDialogMessage(resetDialog));
				resetDialog.RequestClose += delegate (object s1, EventArgs e1)
				{
					if (resetDialog.Continue)
					{
						actionLaunch();
					}
				};
			}
		}

		/// <summary>
		/// Chooses between the two file names by IsSC10 read through the device's RootVM, so
		/// _device must not be null.
		/// </summary>
		private string GetFacDefault()
        {
			if(!_device.RootVM.IsSC10)
            {
				return @"xs26isdfactorydefault.xcc";
            }
			else
            {			
				return @"sc10factorydefault.xcc";
			}
		}

		private EditModeCommand _writeCommand;

		public ICommand WriteCommand
		{
			get
			{
				if (_writeCommand == null)
				{
					// Enabled with a device, a model that is not a WiringDiagramProject, and no
					// simulation; a live monitor does not disable it.
					_writeCommand = new EditModeCommand(MessengerInstance, OnWrite, () =>
					{
						return (Device != null) && (!(RootVM.Model is WiringDiagramProject)) && (!IsSimulationMode);
					});

					PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
					{
						_writeCommand.RaiseCanExecuteChanged();
					};
				}

				return _writeCommand;
			}
		}
		/// <summary>
		/// Only TCP connections are checked; when the device reports CVE disabled, a warning is
		/// shown and true tells the caller to stop. USB connections pass.
		/// </summary>
		public bool CheckBlockedByCveEnabled()
        {
			//Block if Cve disabled
			if (_device.GaldeNoClient != null && _device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient
				&& !_device.NetworkProperties.EthernetSettings.CveEnabled)
			{
				new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.BlockedByCveEnabled)))
				{
					HeaderText = new KeyTextVM(TextKey.AlertWarningTitle),
					ShowWarningIcon = true
				}.Show();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Devices without CVE/LVE support pass at once; otherwise a TCP connection whose device
		/// reports LVE disabled is blocked with a warning and true.
		/// </summary>
		public bool CheckBlockedByLveEnabled()
		{
			//Block if LVE disabled
			if (Device != null && !Device.CveLveSupported) // SC10
            {
				return false;
			}
			if (_device.GaldeNoClient != null && _device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient
				&& !_device.NetworkProperties.EthernetSettings.LveEnabled)
			{
				new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.BlockedByLveEnabled)))
				{
					HeaderText = new KeyTextVM(TextKey.AlertWarningTitle),
					ShowWarningIcon = true
				}.Show();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when the operation must stop because the card status reports one of the two
		/// XMState values checked below. srGss carries the status read so
		/// CheckNetworkInsecurityDisablingCveLve can reuse it; only TCP connections to
		/// CVE/LVE-capable devices read it, elsewhere it stays null. A failed status read shows an
		/// error box but returns false, so the caller goes on.
		/// </summary>
		public bool CheckBlockedLockedXM(out ServiceResult<GaldeNo.DataCmdGSS> srGss)
        {
			if(Device != null && !Device.CveLveSupported) // SC10
			{
				srGss = null;
				return false;
			}

			srGss = null;

			//Block if XM locked
			if (_device.GaldeNoClient != null && _device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient)
			{
				srGss = _device.ReadSystemStatus();
				if (srGss.Success)
				{
					if (srGss.ReturnValue.XMState == 3 || srGss.ReturnValue.XMState == 5)
					{
						new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.BlockedByLockedXM)))
						{
							HeaderText = new KeyTextVM(TextKey.AlertWarningTitle),
							ShowWarningIcon = true
						}.Show();
						return true;
					}
				}
				else
				{
					MessageBox.Show(GetTranslatedString(TextKey.ErrorCommunicatingWithDevice, RootVM.CurrentLanguage) + "(GSS)");
				}
			}
			return false;
		}
		/// <summary>
		/// Result of the network-security check before a write: go on, stop, or divert to the
		/// password-securing flow.
		/// </summary>
		enum NIDCveLveState : int
		{
			CONTINUE,
			CANCEL,
			SECURE_PASSWORD,
		}
		/// <summary>
		/// Asks the user only when three things hold: passwordSecured is not 2, bit 0 of
		/// ProfileFlags is set, and the device has CVE or LVE enabled. Unreadable network settings
		/// count as both disabled, so no question is asked. A status read that fails here cancels
		/// the write, and devices without CVE/LVE support continue at once.
		/// </summary>
		private NIDCveLveState CheckNetworkInsecurityDisablingCveLve(ServiceResult<GaldeNo.DataCmdGSS> srGss)
        {
			if (Device != null && !Device.CveLveSupported) // SC10
			{
				return NIDCveLveState.CONTINUE;
			}
			bool isNetworkPasswordSecured = false;
			bool isCveOrLveEnabled = false;
			var srNetworkSettingsReadProperties = _device.NetworkSettingsReadProperties();
			if (srNetworkSettingsReadProperties.Success)
			{
				var networkSettings = srNetworkSettingsReadProperties.ReturnValue;
				if (networkSettings.EthernetSettings.CveEnabled || networkSettings.EthernetSettings.LveEnabled)
				{
					isCveOrLveEnabled = true;
				}
			}

			bool iscno = false;
			// Reuses the status from CheckBlockedLockedXM when it succeeded; a null or failed one,
			// as on USB paths, is read again here.
			if (srGss == null || !srGss.Success )
			{
				srGss = _device.ReadSystemStatus();
			}
			if (srGss.Success)
			{
				isNetworkPasswordSecured = srGss.ReturnValue.passwordSecured == 2;
				iscno = (srGss.ReturnValue.ProfileFlags & 1) != 0;
			}
			else
			{
				MessageBox.Show(GetTranslatedString(TextKey.ErrorCommunicatingWithDevice, RootVM.CurrentLanguage) + "(GSS)");
				return NIDCveLveState.CANCEL;
			}

			if(!isNetworkPasswordSecured && iscno && isCveOrLveEnabled)
            {
				// CONTINUE goes on, the answer mapped to SECURE_PASSWORD sends the caller to
				// OnSecuringNetworkPassword, and any other answer cancels.
				var opt = RootVM.DialogProvider.AskSecureNetworkPasswordWriteConfigAttempt();
				switch(opt)
                {
					case ContinueFixCancelResult.CONTINUE:
						return NIDCveLveState.CONTINUE;

					case ContinueFixCancelResult.FIX:
						return NIDCveLveState.SECURE_PASSWORD;

					default:
						return NIDCveLveState.CANCEL;
                }
            }

			return NIDCveLveState.CONTINUE;
		}

		/// <summary>
		/// Prompts for the user-1 password with the prompt that matches the connection type, then
		/// opens NetworkPasswordManagerVM for either type.
		/// </summary>
		public void OnSecuringNetworkPassword()
		{
			XS26Device device = Device;
			bool isEthernetConnection = device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient;

			Action<string, AuthData> fixPasswordPost = (enteredPassword, lData) =>
			{
				NetworkPasswordManagerVM passwordManager = new NetworkPasswordManagerVM(device, enteredPassword, false);
				ShowDialog(passwordManager);
			};
			
			if (isEthernetConnection)
			{
				UserPasswordVM.PromptForNetworkPassword(PasswordDemandType.DEMAND_USER1, fixPasswordPost, device, MessengerInstance);
			}
			else
			{
				UserPasswordVM.PromptForPassword(PasswordDemandType.DEMAND_USER1, fixPasswordPost, device, MessengerInstance);
			}
		}

		/// <summary>
		/// Reads the flex blocks after a user-1 password prompt and stores them in bProj, or in
		/// ModelConfirmed when bProj is null, writing the project to fileInfo when one is given.
		/// Nothing is stored when both projects are null, and a failed read shows an error box.
		/// </summary>
		public void OnFetchingFlexBlock1(BinaryProject bProj, FileInfo fileInfo = null)
		{
			// SC10 does not have flexblock1 concept.
			if (!_device.CveLveSupported)
				return;
			XS26Device device = Device;
			bool isEthernetConnection = device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient;
			BinaryProject bProject = bProj;
			Action<string, AuthData> readFlexBlock1Action = (enteredPassword, lData) =>
			{
				var sr = Device.FlexBlocksRead();
				if (sr.Success)
				{
					if (bProject == null)
					{
						bProject = RootVM.ModelConfirmed;
					}

					if (bProject != null)
					{
						// The buffer is set, parsed and then given its block info, in that order.
						bProject.flexBlock1.SetBlock1Buffer(sr.ReturnValue.FlexBlock, (uint)FlexBlock1.FLEX_BLOCK_1_SIZE);
						bProject.flexBlock1.ParseBuffer();
						bProject.flexBlock1.SetBlockInfo(sr.ReturnValue.FBlockInfo);
						if (fileInfo != null)
						{
							bProject.WriteToFile(fileInfo);
						}
					}
				}
				else
				{
					MessageBox.Show(GetTranslatedString(TextKey.ErrorReadingFromDevice, RootVM.CurrentLanguage) + " (FLEX)");
				}
			};
			if (isEthernetConnection)
			{
				UserPasswordVM.PromptForNetworkPassword(PasswordDemandType.DEMAND_USER1, readFlexBlock1Action, device, MessengerInstance);
			}
			else
			{
				UserPasswordVM.PromptForPassword(PasswordDemandType.DEMAND_USER1, readFlexBlock1Action, device, MessengerInstance);
			}
		}
		/// <summary>
		/// Runs the pre-write gates in order: CVE check, locked-card check whose status is reused,
		/// the network-security question, the format downgrade offer, MasterID match, build errors,
		/// format support, and unsaved changes. The ISD and response-time dialogs come last before
		/// SendConfigurationVM sends; any failed gate returns or shows an alert without sending.
		/// </summary>
		private void OnWrite()
		{
			if (CheckBlockedByCveEnabled())
			{
				return;
			}
			if (CheckBlockedLockedXM(out ServiceResult<GaldeNo.DataCmdGSS> srGss))
			{
				return;
			}

			var nidCveLveState = CheckNetworkInsecurityDisablingCveLve(srGss);
			if (nidCveLveState == NIDCveLveState.CANCEL)
			{
				return;
			}
			else if (nidCveLveState == NIDCveLveState.SECURE_PASSWORD)
			{
				OnSecuringNetworkPassword();
				return;
			}

			RootVM root = RootVM;
			Project project = root.Model;
			// A FeatureID 7 project going to a controller whose MaximumFormatID is below 7 can be
			// sent only after the user agrees to switch CVE and LVE off; FeatureID is then
			// recalculated, and the format check below runs against the new value.
			if (project.FeatureID == 7 && _device.ModelInfo.BaseModuleInformation.MaximumFormatID < 7)
			{
				if(this.RootVM.DialogProvider.AskChangeCveLve() == SaveCancelResult.CANCEL)
                {
					return;
                }
				//Force disable CVE & LVE for SC versions having MaximumFormatID < reqd.VersionID
				project.EthernetProperties.EthernetSettings.CveEnabled =
				project.EthernetProperties.EthernetSettings.LveEnabled = false;
				project.FeatureIDRecalculate();
			}

			if (_device.ModelInfo.BaseModuleInformation.MasterID != project.MasterId)
			{
				var alert = new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.DeviceNotCompatibleError), new StringTextVM(_device.ModelInfo.BaseModuleInformation.ModuleDescriptor.TextID)));
				MessengerInstance.Send(new ShowDialogMessage(alert));
			}
			else if (project.BuildErrors.Count > 0)
			{
				var alert = new AlertVM(new KeyTextVM(TextKey.ImportConfigErrors));
				MessengerInstance.Send(new ShowDialogMessage(alert));
			}
			else
			{
				// A project needing a newer format than the controller supports is refused with a
				// reason chosen by FeatureID; for example FeatureID 6 on a controller with maximum
				// 5 shows the bidirectional Ethernet message, and values outside 4 to 7 get the
				// general message.
				if (project.FeatureID > _device.ModelInfo.BaseModuleInformation.MaximumFormatID)
				{
					AlertVM alert;

					switch (project.FeatureID)
					{
						case 7: alert = new AlertVM(new KeyTextVM(TextKey.SendIncompatibleConfigCveLve)); break;
						case 6: alert = new AlertVM(new KeyTextVM(TextKey.SendIncompatibleConfigEthernetBidirectional)); break;
						case 5: alert = new AlertVM(new KeyTextVM(TextKey.SendIncompatibleConfigEthernetReadinputs)); break;
						case 4: alert = new AlertVM(new KeyTextVM(TextKey.SendIncompatibleConfigEthernet)); break;
						default: alert = new AlertVM(new KeyTextVM(TextKey.SendIncompatibleConfigGeneral)); break; // contains new FeatureID not yet described in popup.
					}

					MessengerInstance.Send(new ShowDialogMessage(alert));
				}
				else
				{
					if (!root.ModelIsSaved)
					{
						var result = root.DialogProvider.AskSaveDontCancel();

						if (result == SaveCancelResult.SAVE)
						{
							if (!root.OnSave())
							{
								return;
							}
						}
						else if (result == SaveCancelResult.CANCEL)
						{
							return;
						}
					}
					// Sends through SendConfigurationVM, passing the shared worker whose DoWork
					// handler is SetModelWorkerThread_DoWork.
					Action actionLaunch = new Action(() =>
					{
						SendConfigurationVM sendVM = new SendConfigurationVM(project, Device);
						sendVM.OnSendConfiguration(false, null, _setModelWorkerThread);
					});
					// When the stored setting asks for it, the response-time confirmation is shown
					// and the send starts when it closes, whatever the answer.
					Action launchAfterResponseTimeAlert = new Action(() =>
					{
						if (RootVM.RecentFileProvider.ShowResponseTimeDifferenceAlert)
						{
							ConfirmResponseTimeChangeVM confirmResponseTimeDifference = new ConfirmResponseTimeChangeVM();
							MessengerInstance.Send(new ShowDialogMessage(confirmResponseTimeDifference));
							confirmResponseTimeDifference.RequestClose += delegate (object s, EventArgs e)
							{
								actionLaunch();
							};
						}
						else
						{
							actionLaunch();
						}
					});
					// SC10 projects skip both the ISD module check and the response-time
					// confirmation.
					if (RootVM.IsSC10)
					{
						actionLaunch();
					}
					else
					{
						// An ISD-input project may still go to a base module that is not CALVAVO_ISD
						// or CALVAVO_EDM4C_M, but only after the user chooses Continue.
						if (project.HasISDInput() && _device.ModelInfo.BaseModuleInformation.ModuleDescriptor.ModuleType != ModuleType.CALVAVO_ISD && _device.ModelInfo.BaseModuleInformation.ModuleDescriptor.ModuleType != ModuleType.CALVAVO_EDM4C_M)
						{
							IncompatibleConfigVM myalert = new IncompatibleConfigVM();
							MessengerInstance.Send(new ShowDialogMessage(myalert));
							myalert.RequestClose += delegate (object s1, EventArgs e1)
							{
								if (myalert.Continue)
								{
									launchAfterResponseTimeAlert();
								}
							};
						}
						else
						{
							launchAfterResponseTimeAlert();
						}
					}
				}
			}
		}
		/// <summary>
		/// Shared with SendConfigurationVM through OnWrite; its DoWork handler replaces the model
		/// on the UI thread.
		/// </summary>
		BackgroundWorker _setModelWorkerThread = new BackgroundWorker();

		/// <summary>
		/// Replaces the model from the worker's project on the dispatcher while keeping the current
		/// Ethernet properties; ModelFile is saved first and restored afterwards so the model stays
		/// tied to its file. NeedSetPassword is raised on DeviceVM only when the argument asks for
		/// it.
		/// </summary>
		private void SetModelWorkerThread_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			if (worker.CancellationPending)
			{
				e.Cancel = true;
				return;
			}
			SetModelWorkerThreadArgument workerThreadArgument = e.Argument as SetModelWorkerThreadArgument;
			if (workerThreadArgument != null)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(delegate
				{
					FileInfo currentFileInfo = RootVM.ModelFile;
					Property.Owner owner = RootVM.Model.EthernetProperties;
					RootVM.ModelSetFromBinary(workerThreadArgument.Project, owner, false);
					RootVM.ModelFile = currentFileInfo;
					if (workerThreadArgument.NeedSetPassword)
					{
						RootVM.DeviceVM.NeedSetPassword = true;
					}
				});
			}
		}
		private StandardCommand _passwordCommand;

		public ICommand PasswordCommand
		{
			get
			{
				if (_passwordCommand == null)
				{
					// Enabled with a device and no monitor running, live or simulation.
					_passwordCommand = new StandardCommand(OnPassword, () =>
					{
						return (Device != null) && (FunctionalMonitor == null);
					});

					PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
					{
						_passwordCommand.RaiseCanExecuteChanged();
					};
				}

				return _passwordCommand;
			}
		}

		/// <summary>
		/// After the CVE and locked-card gates, the password manager is picked by connection type,
		/// and USB devices without CVE/LVE support get UsbOnly. Right after a factory default on
		/// USB, the prompt is skipped and the manager opens with the literal password string below;
		/// on TCP the flag is only cleared.
		/// </summary>
		public void OnPassword()
		{
			if (CheckBlockedByCveEnabled())
			{
				return;
			}
			if (CheckBlockedLockedXM(out ServiceResult<GaldeNo.DataCmdGSS> srGss))
			{
				return;
			}

			XS26Device device = Device;
			bool isEthernetConnection = device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient;

			Action<string, AuthData> setInitialLocalPassword = (enteredPassword, lData) =>
			{
				if (device.GaldeNoClient.Type == GaldeNo.ClientType.TCPClient)
				{
					var networkPasswordManager = new NetworkPasswordManagerVM(device, enteredPassword, false);
					ShowDialog(networkPasswordManager);
				}
				else
				{
					var passwordManager = new PasswordManagerVM(device, enteredPassword, false);
					if (device != null && !device.CveLveSupported)
                    {
						passwordManager.UsbOnly = true;
                    }
					ShowDialog(passwordManager);
				}
			};
			if (isEthernetConnection)
			{
				if (WasFactoryDefault)
				{
					_WasFactoryDefault = false;
				}

				UserPasswordVM.PromptForNetworkPassword(PasswordDemandType.DEMAND_USER1, setInitialLocalPassword, device, MessengerInstance);
			}
			else
			{
				if (WasFactoryDefault)
				{
					_WasFactoryDefault = false;
					setInitialLocalPassword("1901", null);
				}
				else
				{
					UserPasswordVM.PromptForPassword(PasswordDemandType.DEMAND_USER1, setInitialLocalPassword, device, MessengerInstance);
				}
			}
		}

		/// <summary>
		/// Runs the blocking NetworkLogin on a thread-pool thread so the caller can await it.
		/// </summary>
		public async Task<ServiceResult<NetworkLoginService>> RunAsyncNetworkLogin(NetworkLoginMode modeFlag, Byte[] hash)
		{
			return await (Task.Run<ServiceResult<NetworkLoginService>>
				(() => { return Device.NetworkLogin(modeFlag, hash); }));
		}


		private bool _needSetPassword = false;

		public bool NeedSetPassword
		{
			set { _needSetPassword = value; }
			get { return _needSetPassword; }
		}

		private bool _defaultPin = false;

		public bool DefaultPin
		{
			set { _defaultPin = value; }
			get { return _defaultPin; }
		}

		/// <summary>
		/// Read and cleared by OnPassword, so only the first password command after it is set skips
		/// the USB prompt.
		/// </summary>
		private bool _WasFactoryDefault = false;

		public bool WasFactoryDefault
		{
			set { _WasFactoryDefault = value; }
			get { return _WasFactoryDefault; }
		}

		private EditModeCommand _deviceInfoCommand;

		public ICommand DeviceInfoCommand
		{
			get
			{
				if (_deviceInfoCommand == null)
				{
					_deviceInfoCommand = new EditModeCommand(MessengerInstance, OnDeviceInfo, () =>
					{
						return Device != null;
					});

					PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
					{
						_deviceInfoCommand.RaiseCanExecuteChanged();
					};
				}

				return _deviceInfoCommand;
			}
		}

		/// <summary>
		/// Builds a key/value grid from one synchronous module-information read: base-module rows
		/// first, then four rows per expansion module prefixed with M and its ModuleIndex, as in
		/// M2: Format ID. Master and format IDs are shown in hexadecimal, so a format ID of 10
		/// appears as A.
		/// </summary>
		private void OnDeviceInfo()
		{
			ServiceResult<ReadModelInformationService> readDeviceInformationResponse = Device.ReadDeviceInformation();

			if (readDeviceInformationResponse.Success)
			{
				ReadModelInformationService modelInformation = readDeviceInformationResponse.ReturnValue;

				var infoItems = new BulkObservableCollection<KVPInfo>();
				var commands = new BulkObservableCollection<ICommand>();

				var infoVM = new KVPGridDialogVM(infoItems, commands);

				infoItems.Add(new KVPInfo(new StringTextVM("Model Number"), new StringTextVM(modelInformation.BaseModuleInformation.ModuleDescriptor.TextID), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Micro A Version"), new StringTextVM(modelInformation.BaseModuleInformation.MicroAVersion.AsText), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Micro B Version"), new StringTextVM(modelInformation.BaseModuleInformation.MicroBVersion.AsText), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Micro C Version"), new StringTextVM(modelInformation.MicroCVersion.AsText), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Micro D Version"), new StringTextVM(modelInformation.MicroDVersion.AsText), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Master ID"), new StringTextVM(modelInformation.MasterID.ToString("X")), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Format ID"), new StringTextVM(modelInformation.BaseModuleInformation.FormatID.ToString("X")), null));
				infoItems.Add(new KVPInfo(new StringTextVM("Firmware Part Number"), new StringTextVM(modelInformation.FirmwarePartNumber.ToString()), null));

				foreach (ModuleInformation info in modelInformation.ExpansionModules)
				{
					infoItems.Add(new KVPInfo(new StringTextVM("M" + info.ModuleIndex.ToString() + ": Model Number"), new StringTextVM(info.ModuleDescriptor.TextID), null));
					infoItems.Add(new KVPInfo(new StringTextVM("M" + info.ModuleIndex.ToString() + ": Micro A Version"), new StringTextVM(info.MicroAVersion.AsText), null));
					infoItems.Add(new KVPInfo(new StringTextVM("M" + info.ModuleIndex.ToString() + ": Micro B Version"), new StringTextVM(info.MicroBVersion.AsText), null));
					infoItems.Add(new KVPInfo(new StringTextVM("M" + info.ModuleIndex.ToString() + ": Format ID"), new StringTextVM(info.FormatID.ToString("X")), null));
				}

				commands.Add(new StandardCommand(infoVM.Close) { Label = TextVM.FromTextKey(TextKey.OkayButton) });

				infoVM.Header = TextVM.FromTextKey(TextKey.XS26DeviceInfoHeader);

				MessengerInstance.Send(new ShowDialogMessage(infoVM));
			}
			else
			{
				ShowDialog(new CommFailureVM(readDeviceInformationResponse));
			}
		}

		private StandardCommand _importNetworkCommand;

		public StandardCommand ImportNetworkCommand
		{
			get
			{
				if (_importNetworkCommand == null)
				{
					_importNetworkCommand = new StandardCommand(OnImportNetwork, () =>
					{
						return (Device != null) && Device.ModelInfo.HasEthernet;
					});
				}

				return _importNetworkCommand;
			}
		}

		/// <summary>
		/// Set just before RootVM.networkVM.ExternalUpdateNetworkSettings runs; it stays set until
		/// a successful OnImportNetwork consumes it, suppressing one completion alert.
		/// </summary>
		private bool _skipImportNetworkSuccessDialog = false;

		/// <summary>
		/// Copies the controller's network settings into the current project and, for
		/// CVE/LVE-capable devices, its controller name. Each failed read shows its own
		/// CommFailureVM, and the name read still runs when the settings read failed. The
		/// completion alert appears only when both reads succeeded and it was not suppressed.
		/// </summary>
		public void OnImportNetwork()
		{
			XS26Device device = Device;

			if (device == null)
			{
				return;
			}

			bool success = true;
			Project project = RootVM.Find(MessengerInstance).Model;

			var readProperitesResponse = device.NetworkSettingsReadProperties();
			if (readProperitesResponse.Success)
			{
				var deviceProperties = readProperitesResponse.ReturnValue;

				// For an SC10 project CVE and LVE are switched off in the settings read from the
				// device before they are copied into the project; other projects take them as
				// read.
				if(project.MasterId == ReadModelInformationService.SC10_MASTER_ID)
                {
					if(deviceProperties.EthernetSettings.CveEnabled || deviceProperties.EthernetSettings.LveEnabled)
                    {
						deviceProperties.EthernetSettings.CveEnabled = false;
						deviceProperties.EthernetSettings.LveEnabled = false;
					}
				}

				project.UpdateEthernetProperties(deviceProperties);
			}
			else
			{
				success = false;
				ShowDialog(new CommFailureVM(readProperitesResponse));
			}

			if (Device != null && Device.CveLveSupported)
			{
				ServiceResult<string> readControllerNameResponse = device.ReadControllerName();
				if (readControllerNameResponse.Success)
				{
					project.EthernetProperties.EthernetSettings.ControllerName = readControllerNameResponse.ReturnValue;
				}
				else
				{
					success = false;
					ShowDialog(new CommFailureVM(readControllerNameResponse));
				}
			}

			if (success)
			{
				if (!_skipImportNetworkSuccessDialog)
				{
					AlertVM dialog = new AlertVM(TextVM.FromTextKey(TextKey.ImportNetworkComplete));
					MessengerInstance.Send(new ShowDialogMessage(dialog));
				}
				if (_skipImportNetworkSuccessDialog)
					_skipImportNetworkSuccessDialog = false;
			}
		}


		private StandardCommand _sendNetworkCommand;

		public StandardCommand SendNetworkCommand
		{
			get
			{
				if (_sendNetworkCommand == null)
				{
					_sendNetworkCommand = new StandardCommand(OnSendNetwork, () =>
					{
						return (Device != null) && Device.ModelInfo.HasEthernet;
					});
				}

				return _sendNetworkCommand;
			}
		}

		/// <summary>
		/// After the CVE and locked-card gates, prompts for the change-network-settings password
		/// and sends the current model's network settings with it. On success system reset is
		/// allowed for Ethernet connections, and when CVE/LVE enabling is tracked the network view
		/// refreshes its settings.
		/// </summary>
		public void OnSendNetwork()
		{
			if (CheckBlockedByCveEnabled())
			{
				return;
			}
			if (CheckBlockedLockedXM(out ServiceResult<GaldeNo.DataCmdGSS> srGss))
			{
				return;
			}

			Action<string, AuthData> addInitialLocalPassword = (enteredPassword, lData) =>
			{
				var progress = _device.SendNetwork(RootVM.Model, enteredPassword);

				CommProgressVM progressDialog = new CommProgressVM(progress, false);
				progressDialog.HeaderText = TextVM.FromTextKey(TextKey.SendNetworkHeader);

				ShowDialog(progressDialog);

				// A communication failure reported by the monitor-mode-resume service is skipped
				// entirely, so such a completion shows neither the success text nor a failure
				// dialog.
				progress.Completed += (object s, CommProgressCompletedEventArgs<object> e) =>
				{
					if (!(e.CompletionInfo.ServiceType == ServiceType.CommandMonitorModeResume && e.CompletionInfo.CompletionType == ServiceCompletionType.COMMUNICATION_FAILURE))//SRX00005300:SRS00071143 Setup:Unable to Send Network Settings to the SC
					{
						if (e.Success)
						{
							progressDialog.MessageAreaText = TextVM.FromTextKey(TextKey.SendNetworkSuccessful);

							if (RootVM.DeviceVM.IsEthernetConnection())
							{
								RootVM.AllowSystemReset = true;
							}
							//EnableCVE
							if (RootVM.networkVM != null && RootVM.networkVM.trackCveLveEnabling)
							{
								// Task.Run only posts to BeginInvoke, so the refresh runs later on
								// the dispatcher after this handler returns, with the skip flag
								// set just before it.
								Task.Run(() =>
								{
									BeginInvoke(new Action(() =>
									{
										_skipImportNetworkSuccessDialog = true;
										RootVM.networkVM.ExternalUpdateNetworkSettings();
									}));
								});
							}
						}
						else
						{
							var failureDialog = new CommFailureVM(e);
							ShowDialog(failureDialog);
						}
					}
					
				};
			};
			if (_device.GaldeNoClient.Type == ClientType.TCPClient)
			{
				UserPasswordVM.PromptForNetworkPassword(PasswordDemandType.CHANGE_NETWORK_SETTINGS, addInitialLocalPassword, _device, MessengerInstance);
			}
			else
			{
				UserPasswordVM.PromptForPassword(PasswordDemandType.CHANGE_NETWORK_SETTINGS, addInitialLocalPassword, _device, MessengerInstance);
			}
		}

		private IFunctionalMonitor _functionalMonitor;

		public IFunctionalMonitor FunctionalMonitor
		{
			get { return _functionalMonitor; }
			// Serialised by _functionalMonitorLock. Replacing a monitor ends live mode on the
			// device, unsubscribes all eleven state events and sends a cleared
			// DeviceStateChangedMessage. A new monitor of type FunctionalMonitor with a device
			// present is then validated; simulation monitors skip that. Any failed check leaves
			// the field null and returns early, without subscribing and without raising
			// PropertyChanged.
			set
			{
				lock (_functionalMonitorLock)
				{
					if (value != _functionalMonitor)
					{
						if (_functionalMonitor != null)
						{
							Device?.LiveModeEnd();

							_functionalMonitor.StateChangedConnections -=  liveModeMonitor_StateChangedConnections;
							_functionalMonitor.StateChangedElement -= liveModeMonitor_StateChangedElement;
							_functionalMonitor.StateChangedControlMode -= liveModeMonitor_StateChangedControlMode;
							_functionalMonitor.StateChangedUpTime -= liveModeMonitor_StateChangedUpTime;
							_functionalMonitor.StateChangedLockoutLogRecords -= liveModeMonitor_StateChangedLockoutLogRecords;
							_functionalMonitor.StateChangedTerminals -= liveModeMonitor_StateChangedTerminals;
							_functionalMonitor.StateChangedTimer -= liveModeMonitor_StateChangedTimer;
							_functionalMonitor.StateChangedIsdChannels -= liveMonitor_StateChangedIsdChannels;
							_functionalMonitor.StateChangedIsdChannels4 -= liveMonitor_StateChangedIsdChannels4;
							_functionalMonitor.StateChangedIsdChainInfo -= liveMonitor_StateChangedIsdChainInfo;
							_functionalMonitor.StateChangedIsdDevice -= liveMonitor_StateChangedIsdDevice;
							// wipe out current state of any DisplayChangeIndicator
							MessengerInstance.Send(new DeviceStateChangedMessage(false, OperatingStateType.NORMAL, null, null, _functionalMonitor, false, false, false, false, false, false));
						}

						_functionalMonitor = value;

						if (_functionalMonitor != null)
						{
							XS26Device d = Device;
							if (d != null)
							{
								if (_functionalMonitor is FunctionalMonitor)
								{
									bool isInConfigurationMode;
									var readControlModeResponse = d.ReadControllerStatus(out isInConfigurationMode);
									if(!readControlModeResponse.Success)
									{
										ShowDialog(new CommFailureVM(readControlModeResponse));
										// Clearing the field before returning lets the caller see
										// FunctionalMonitor as null; the passthrough in
										// OnToggleLiveMode tests that to stop.
										_functionalMonitor = null;
										return;
									}
									
									if (isInConfigurationMode)
									{
										ShowDialog(new AlertVM(new KeyTextVM(TextKey.LiveConfigControlMode)));
										_functionalMonitor = null;
										return;
									}

									bool isConfirmed = false;
									bool isReadable = false;

									var rcrResponse = d.ReadConfigInfo();
									if(!rcrResponse.Success)
									{
										// Unlike the reads around it, a failure here shows no dialog.
										_functionalMonitor = null;
										return;
									}
									
									isConfirmed = rcrResponse.ReturnValue.Confirmed;
									isReadable = rcrResponse.ReturnValue.Readable;

									if (!isReadable)
									{
										ShowDialog(new AlertVM(new KeyTextVM(TextKey.LiveModeNotReadable)));
										_functionalMonitor = null;
										return;
									}
									else if (!isConfirmed)
									{
										ShowDialog(new AlertVM(new KeyTextVM(TextKey.LiveModeNotConfirmed)));
										_functionalMonitor = null;
										return;
									}
								
									Project activeProject = RootVM.Model;
									if (activeProject.BuildErrors.Count == 0)
									{
										try
										{
											// Converts only to surface parse or rule-check errors
											// as dialogs; the result is discarded, and projects
											// with build errors skip this step.
											BinaryProject.CreateFromProject(RootVM.Model);
                                        }
                                        catch (BinaryProject.ParseProjectException parseException)
										{
											ExceptionDialogVM parseDialog = new ExceptionDialogVM(parseException, new KeyTextVM(TextKey.BinaryException), true, false, true);
											ShowDialog(parseDialog);
											_functionalMonitor = null;
											return;
										}
										catch (BinaryProject.BinaryRuleCheckException vrException)
										{
											ExceptionDialogVM vrDialog = new ExceptionDialogVM(vrException, new KeyTextVM(TextKey.ValidationColorMessage), true, false, true);
											ShowDialog(vrDialog);
											_functionalMonitor = null;
											return;
										}

									}

									// The project's modules are compared with those of the connected controller.

									var readModelInformationResponse =  d.ReadDeviceInformation();
									if(!readModelInformationResponse.Success)		
                                    {
										ShowDialog(new CommFailureVM(readModelInformationResponse));
										_functionalMonitor = null;
										return;
									}
									// The controller lists only expansion modules, so the project
									// list drops its first module, or its first two when
									// IsEthercatAdded is set; for example project modules [base,
									// X, Y] compare as [X, Y]. Order matters to SequenceEqual, and
									// a mismatch only warns.
									ModuleType[] connectedModuleTypes = readModelInformationResponse.ReturnValue.ExpansionModules.Select(s => s.ModuleDescriptor.ModuleType).ToArray();

									ModuleType[] projectModuleTypes = null;
									if(activeProject.IsEthercatAdded)
                                    {
										projectModuleTypes = activeProject.Modules.Skip(2).Select(s => s.Descriptor.ModuleType ).ToArray();
									}
									else
                                    {
										projectModuleTypes = activeProject.Modules.Skip(1).Select(s =>s.Descriptor.ModuleType ).ToArray();
									}

									if (!connectedModuleTypes.SequenceEqual(projectModuleTypes))
									{
										ShowDialog(new AlertVM(new KeyTextVM(TextKey.LiveModeMismatchedModules)));
									}
								}
							}

							_functionalMonitor.StateChangedConnections += liveModeMonitor_StateChangedConnections;
							_functionalMonitor.StateChangedElement += liveModeMonitor_StateChangedElement;
							_functionalMonitor.StateChangedControlMode += liveModeMonitor_StateChangedControlMode;
							_functionalMonitor.StateChangedUpTime += liveModeMonitor_StateChangedUpTime;
							_functionalMonitor.StateChangedLockoutLogRecords += liveModeMonitor_StateChangedLockoutLogRecords;
							_functionalMonitor.StateChangedTerminals += liveModeMonitor_StateChangedTerminals;
							_functionalMonitor.StateChangedTimer += liveModeMonitor_StateChangedTimer;

							_functionalMonitor.StateChangedIsdChannels += liveMonitor_StateChangedIsdChannels;
							_functionalMonitor.StateChangedIsdChannels4 += liveMonitor_StateChangedIsdChannels4;
							_functionalMonitor.StateChangedIsdChainInfo += liveMonitor_StateChangedIsdChainInfo;
							_functionalMonitor.StateChangedIsdDevice += liveMonitor_StateChangedIsdDevice;
							
							// initialize scene
							MessengerInstance.Send(new DeviceStateChangedMessage(true, OperatingStateType.NORMAL, null, null, _functionalMonitor));
						}

						RaisePropertyChanged(() => FunctionalMonitor);
						RaisePropertyChanged(() => IsLiveMode);
					}
				}
			}
		}

		/// <summary>
		/// The getter stops the ISD listener each time it is read with no monitor or with
		/// simulation running, so reading it has that side effect.
		/// </summary>
		public bool IsLiveMode
		{
			get
			{
				if (_functionalMonitor == null || IsSimulationMode)
				{
					// kick off scrambler stop
					RootVM root = RootVM.Find(MessengerInstance);
					if (root != null)
					{
						if (root.Isd != null)
						{
							root.Isd.StopListen();
						}
					}
				}
				return _functionalMonitor != null && !this.IsSimulationMode;
			}
		}

		private StandardCommand _toggleLiveModeCommand;

		public ICommand ToggleLiveModeCommand
		{
			get
			{
				if (_toggleLiveModeCommand == null)
				{
					_toggleLiveModeCommand = new StandardCommand(OnToggleLiveMode, () =>
					{
						// Also disabled while ModelInfo reports the controller still holds its
						// factory-default configuration.
						return (Device != null) && (!IsSimulationMode) && IsDeviceCompatible()
						       // Factory default check
						       && (!Device.ModelInfo.IsfactoryDefaultConfig);
					});

					PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
					{
						_toggleLiveModeCommand.RaiseCanExecuteChanged();
					};
				}

				return _toggleLiveModeCommand;
			}
		}

		/// <summary>
		/// Toggles only when live mode is on; OnToggleLiveMode is async void and is not awaited
		/// here.
		/// </summary>
		public async Task CloseActiveLiveMonitor()
		{
			if (IsLiveMode)
			{
				OnToggleLiveMode();
			}
		}
		/// <summary>
		/// Entering needs the LVE gate and a background config-info read that is readable and
		/// confirmed; the local model's CRC then decides whether to enter straight away or read the
		/// controller first. Leaving clears the monitor, saves an optional timing log and stops the
		/// ISD listener. Early returns skip RootVM.ToggleLiveMode at the end.
		/// </summary>
		private async void OnToggleLiveMode()
		{
			if (CheckBlockedByLveEnabled())
			{
				return;
			}

			if(!IsLiveMode)
			{
				RootVM root = RootVM.Find(MessengerInstance);

				ServiceResult<ReadConfigCRCService> readConfigResponse = await Task.Run<ServiceResult<ReadConfigCRCService>>(() => { return Device.ReadConfigInfo(); });

				if (!readConfigResponse.Success)
				{
					ShowDialog(new CommFailureVM(readConfigResponse));
					return;
				}
				else if (!readConfigResponse.ReturnValue.Readable)
				{
					ShowDialog(new AlertVM(new KeyTextVM(TextKey.LiveModeNotReadable)));
					return;
				}
				else if (!readConfigResponse.ReturnValue.Confirmed)
				{
					ShowDialog(new AlertVM(new KeyTextVM(TextKey.LiveModeNotConfirmed)));
					return;
				}

				// If the ModelConfirmed doesn't exist, or ...
				// If ModelConfirmed.ConfigurationCRC != CRC on device
				//   then need to by-pass prompting to save (e.ModelConfirmed !=null, but model != modelCOnfirmed, or 
				//   e.ModelConfirmed == null, but there are no errors with the hard config, the CreayeFromModel b4 ReadConfigInfo() didn't throw an error)
				bool isCommMode = false;
				// isCommMode means the controller's configuration is not the local one: with no
				// confirmed model, build errors or a freshly built binary whose CRC differs from
				// the controller's; with a confirmed model, a CRC mismatch. A confirmed CRC equal
				// to the controller's enters live mode directly.
				if(root.ModelConfirmed == null)
                {
					if(root.Model.BuildErrors.Count > 0)
                    {
						isCommMode = true;
                    }
					else
                    {
						try
						{
							isCommMode = !(BinaryProject.CreateFromProject(RootVM.Model).ConfigurationCRC == readConfigResponse.ReturnValue.CRC);
						}

						catch (BinaryProject.ParseProjectException parseException)
						{
							ExceptionDialogVM parseDialog = new ExceptionDialogVM(parseException, new KeyTextVM(TextKey.BinaryException), true, false, true);
							ShowDialog(parseDialog);
							return;
						}
						catch (BinaryProject.BinaryRuleCheckException vrException)
						{
							ExceptionDialogVM vrDialog = new ExceptionDialogVM(vrException, new KeyTextVM(TextKey.ValidationColorMessage), true, false, true);
							ShowDialog(vrDialog);
							return;
						}
					}
				}
                else if(root.ModelConfirmed.ConfigurationCRC != readConfigResponse.ReturnValue.CRC)
                {
					isCommMode = true;
				}

				// We need to return to Operate Mode if we are going out of monitor
				//  so we assume a passthrough that runs on both branches out
				//  We need it to run after sending the up to the controller, and after 
				//  the possible errors above (the return will skip passthrough)
				Action passthrough = new Action(async () =>
				{
					// Assigned through the property so its validation runs; a failed check leaves
					// FunctionalMonitor null and the rest is skipped.
					var monitor = new FunctionalMonitor(root.Model) { LogTimingData = LiveModeLoggingEnabled };
					FunctionalMonitor = monitor;
					// only start the monitor if our setting above has not been interupted
					if (FunctionalMonitor != null)
					{
                        // StartLiveModeAsync runs LiveModeStart on a thread-pool thread;
                        // FunctionalMonitor is tested again afterwards because the failure
                        // callback clears it.
                        await StartLiveModeAsync(monitor);

                        // There should only be 1 "LiveMode" set of message since we are entering LiveMode
						//  So, we will issue a change to select the tab now.
						if (FunctionalMonitor != null)
						{
                            root.CurrentTabSetToLive();
							// scrambler subsystem
							if (root.Model.HasISDInput())
							{
								// null check is a belts and suspenders meassure.
								// if we are going into LiveMode, a device.Close should have initialized it,
								// but we express the check anyway to avoid null object exception.
								if (root.Isd != null)
								{
									// The device's live monitor service is told about ISD input
									// and the required channel before the ISD subsystem is
									// attached to it.
									Device.LiveMonitorService.HasIsd = true; 
									Device.LiveMonitorService.IsdChannelRequired = root.Model.IsdChannelRequired();
									root.Isd.SetLiveModeService(Device.LiveMonitorService);
								}
							}
						}
					}
				});

				if (isCommMode)
				{
					if (!root.ModelIsSaved)
					{
						var result = root.DialogProvider.AskSaveDontCancel();

						if (result == SaveCancelResult.SAVE)
						{
							if (!root.OnSave())
							{
								return;
							}
						}
						else if (result == SaveCancelResult.CANCEL)
						{
							return;
						}
					}
					//Do Read before LiveMode
					bool isEmulationResetEnabled = true;
					// Whether to ask depends on the controller's user-1 setting for requiring a
					// password to view the configuration; if the read fails the question is asked
					// anyway.
					ServiceResult<ReadPasswordSettingsService> srRps = Device.PasswordsRead();
					if(srRps.Success)
                    {
						isEmulationResetEnabled = srRps.ReturnValue.User1.RequirePasswordToViewConfiguration;
                    }

					bool doLiveReadAfterEmulation = false;
					if (isEmulationResetEnabled)
                    {
						TextVM question = new KeyTextVM(TextKey.EnterLiveModeResetWarning);
						TextVM btn_doNotReadContinue = new KeyTextVM(TextKey.EnterLiveModeResetNoReadbutton);
						TextVM btn_readContinue = new KeyTextVM(TextKey.EnterLiveModeResetReadbutton);

						// A null result means cancel (the question's own Cancel button). The button
						// stored as btn_doNotReadContinue leads to the wiring-import path, and the
						// other choice leads to a full OnRead.
						TextVM result = root.DialogProvider.AskGenericQuestion(new TextVM[] { btn_doNotReadContinue, btn_readContinue }, question, null);
						if (result == null)
						{
							return;
						}
						else
						{
							if (result == btn_doNotReadContinue)
							{
								doLiveReadAfterEmulation = true;
							}
						}
					}
					
					// The wiring-import path runs only for the first button; otherwise, including
					// when no question was asked, a full OnRead runs and calls passthrough after
					// its read completes.
					if(doLiveReadAfterEmulation)
                    {
						var sr =  Device.ReadDeviceInformation();
						if (!sr.Success)
						{
							ShowDialog(new CommFailureVM(sr));
							return;
						}
						var receiveConfiguration = new ReceiveConfigurationVM(this, sr.ReturnValue);
						receiveConfiguration.OnImportWiring(passthrough);
					}
					else
                    {
						OnRead(passthrough);
					}
					
				}
				else
				{
					// We appear to be running the valid config on the device already
					passthrough();
				}
			}
			else
			{
				// Captured before clearing the property because the timing log is generated from
				// this instance afterwards.
				var monitor = FunctionalMonitor as FunctionalMonitor;
				// Put here so that cancel does not leave there in a state
				//   where they stay failed.  (some things might not have been
				//   retrieved if the device was pulled or some other failure
				//   came during live monitor)
				FunctionalMonitor = null;

				if (LiveModeLoggingEnabled)
				{
					// If enabled we want to turn ourselves off
					monitor.LogTimingData = false;

					// The chosen extension picks the format: .bsf writes the capture stream,
					// anything else the timing-analyzer file; cancelling the prompt discards the
					// log.
					FileInfo fileInfo = RootVM.DialogProvider.GetSaveFile(null, null, "Banner Scope File (*.bsf)|*.bsf|TimingAnalyzer File (*.tim)|*.tim|All files (*.*)|*.*");

					if (fileInfo != null)
					{
						if (fileInfo.Extension.EndsWith(".bsf"))
						{
							using (MemoryStream ms = monitor.GenerateBannerScopeCapture())
							{
								if (fileInfo.Exists)
								{
									fileInfo.Delete();
								}

								using (FileStream file = fileInfo.Create())
								{
									ms.WriteTo(file);
									file.Close();
								}
							}
						}
						else
						{
							using (MemoryStream ms = monitor.GenerateTimingAnalyzerFile())
							{
								if (fileInfo.Exists)
								{
									fileInfo.Delete();
								}

								using (FileStream file = fileInfo.Create())
								{
									ms.WriteTo(file);
									file.Close();
								}
							}
						}
					}
				}

				// null check is a belts and suspenders meassure.
				// if we are going into LiveMode, a device.Close should have initialized it,
				// but we express the check anyway to avoid null object exception.
				RootVM rootVM = RootVM.Find(MessengerInstance);
				if (rootVM != null)
                {
					if(rootVM.Isd != null)
                    {
						rootVM.Isd.StopListen();
					}
				}

				AllowUIToUpdate();
			}

			RootVM.ToggleLiveMode();
		}

		/// <summary>
		/// Runs LiveModeStart off the UI thread; its failure callback is marshalled back to clear
		/// the monitor, show the failure and clear Device, which re-raises PropertyChanged for all
		/// subscribed commands.
		/// </summary>
		private async Task StartLiveModeAsync(FunctionalMonitor monitor)
		{
			await Task.Run(
			  () => {
				  Device.LiveModeStart(
				  monitor,
				  (info) =>
				  {
					  ViewModelBase.Invoke(() =>
					  {
                          FunctionalMonitor = null;

                          ShowDialog(new CommFailureVM(info));

                          Device = null;
					  });
				  });
			  }
			);
		}

		public bool LiveModeLoggingEnabled { get { return SessionSettings.LiveModeLoggingEnabled; } }

		/// <summary>
		/// Separate loggers per live-state stream allow each to be enabled by logger name in the
		/// log4net configuration.
		/// </summary>
		static ILog _liveLog_LockoutLogRecords = LogManager.GetLogger("LiveLog.LockoutLogRecords");
		static ILog _liveLog_ControlMode = LogManager.GetLogger("LiveLog.ControlMode");
		static ILog _liveLog_UpTime = LogManager.GetLogger("LiveLog.UpTime");
		static ILog _liveLog_Element = LogManager.GetLogger("LiveLog.Element");
		static ILog _liveLog_Connections = LogManager.GetLogger("LiveLog.Connections");
		static ILog _liveLog_Terminals = LogManager.GetLogger("LiveLog.Terminals");
		static ILog _liveLog_Timer = LogManager.GetLogger("LiveLog.Timer");

		/// <summary>
		/// Each live-state handler logs at debug level and forwards its data through
		/// MessengerInstance; some send the event itself, others a value or a
		/// DeviceStateChangedMessage.
		/// </summary>
		private void liveModeMonitor_StateChangedLockoutLogRecords(object sender, StateChangedLockoutLogRecordsEventArgs e)
		{
			_liveLog_LockoutLogRecords.DebugFormat("LockoutLogRecords:{0}", e.LockoutLogRecords.Count);
			MessengerInstance.Send(e);
		}

		private void liveModeMonitor_StateChangedControlMode(object sender, StateChangedControlModeEventArgs e)
		{
			_liveLog_ControlMode.DebugFormat("ControlMode={0}", e.ControlMode);
			MessengerInstance.Send(e.ControlMode);
		}

		private void liveModeMonitor_StateChangedUpTime(object sender, StateChangedUpTimeEventArgs e)
		{
			_liveLog_UpTime.DebugFormat("UpTime:{0}", e.UpTime);
			MessengerInstance.Send(e.UpTime);
		}

		private void liveModeMonitor_StateChangedElement(object sender, StateChangedElementEventArgs e)
		{
			// Logs five bit states as a run of 0s and 1s, so control and live set with the rest
			// clear gives 11000; Alternate3 is sent in the message but not logged.
			_liveLog_Element.DebugFormat("{0}.{1} => {2}{3}{4}{5}{6}", e.TargetElement.FullName, e.TargetState, (e.BitStateControl ? "1" : "0"), (e.BitStateLive ? "1" : "0"), (e.BitStateFault ? "1" : "0"), (e.BitStateAlternate1 ? "1" : "0"), (e.BitStateAlternate2 ? "1" : "0"));

			XS26Device d = this.RootVM.DeviceVM.Device;
			// The latest element event is kept on the device as StateChangedMessageArgs.
			d.StateChangedMessageArgs = e;

			DeviceStateChangedMessage message = new DeviceStateChangedMessage(true, e.TargetState, e.TargetElement, null, _functionalMonitor, e.BitStateControl, e.BitStateLive, e.BitStateFault, e.BitStateAlternate1, e.BitStateAlternate2, e.BitStateAlternate3);
			MessengerInstance.Send(message);
		}

		private void liveModeMonitor_StateChangedConnections(object sender, StateChangedConnectionsEventArgs e)
		{
			_liveLog_Connections.DebugFormat("TargetConnections:{0}", e.TargetConnections.Count);
			DeviceStateChangedMessage message = new DeviceStateChangedMessage(true, e.TargetState, null, e.TargetConnections.AsEnumerable(), _functionalMonitor);
			MessengerInstance.Send(message);
		}

		private void liveModeMonitor_StateChangedTerminals(object sender, StateChangedTerminalsEventArgs e)
		{
			_liveLog_Terminals.DebugFormat("Terminals:{0}", e.TerminalStates.Count);
			MessengerInstance.Send(e);
		}

		private void liveModeMonitor_StateChangedTimer(object sender, StateChangedTimerEventArgs e)
		{
			_liveLog_Timer.DebugFormat("{0}.{1}.{2}", e.ElementTimer.TimerType, e.ElementTimer.Element.FullName, e.ElementTimer.Time);
			UpdateTimerProgressMessage message = new UpdateTimerProgressMessage(e.ElementTimer);
			MessengerInstance.Send(message);
		}

		/// <summary>
		/// ISD events are forwarded as they arrive, without logging.
		/// </summary>
		private void liveMonitor_StateChangedIsdChannels(object sender, StateChangedIsdChannelsEventArgs e)
		{	
			MessengerInstance.Send(e);
		}

		private void liveMonitor_StateChangedIsdChannels4(object sender, StateChangedIsdChannels4EventArgs e)
		{	
			MessengerInstance.Send(e);
		}

		private void liveMonitor_StateChangedIsdChainInfo(object sender, StateChangedIsdChainInfoEventArgs e)
		{
			MessengerInstance.Send(e);
		}

		private void liveMonitor_StateChangedIsdDevice(object sender, StateChangedIsdDeviceEventArgs e)
		{
			MessengerInstance.Send(e);
		}

		private StandardCommand _packageDiagnosticsCommand;

		public StandardCommand PackageDiagnosticsCommand
		{
			get
			{
				if (_packageDiagnosticsCommand == null)
				{
					// Requires only a device; like the log commands it re-evaluates on each
					// property change of this object.
					_packageDiagnosticsCommand = new StandardCommand(OnPackageDiagnostics, CanPackageDiagnostics);
					_packageDiagnosticsCommand.Label = TextVM.FromTextKey(TextKey.PackageDiagnosticsMenu);

					PropertyChanged += (s, e) => _packageDiagnosticsCommand.RaiseCanExecuteChanged();
				}

				return _packageDiagnosticsCommand;
			}
		}
		private StandardCommand _supportDialogCommand;

		/// <summary>
		/// Gets the command for opening the Support Dialog.
		/// </summary>
		public StandardCommand SupportDialogCommand
		{
			get
			{
				if (_supportDialogCommand == null)
				{
					_supportDialogCommand = new StandardCommand(() =>
					{
						// Always enabled and opens a fresh SupportDialogVM each time.
						ShowDialog(new SupportDialogVM());
					}, () =>
					{
						return true;
					});
				}
				return _supportDialogCommand;
			}
		}

		private StandardCommand _faultLogCommand;
		private StandardCommand _configLogCommand;

		/// <summary>Reads the controller's fault log and shows it.</summary>
		public StandardCommand FaultLogCommand
		{
			get
			{
				if (_faultLogCommand == null)
				{
					// Reads the fault log synchronously when executed and shows FaultLogVM or a
					// CommFailureVM; the configuration log command below works the same way.
					_faultLogCommand = new StandardCommand(() => ShowLog(Device.FaultLogRead(), r => new FaultLogVM(r)), CanPackageDiagnostics);
					_faultLogCommand.Label = TextVM.FromTextKey(TextKey.BUTTON_FAULT_LOG);
					PropertyChanged += (s, e) => _faultLogCommand.RaiseCanExecuteChanged();
				}
				return _faultLogCommand;
			}
		}

		/// <summary>Reads the controller's configuration log and shows it.</summary>
		public StandardCommand ConfigLogCommand
		{
			get
			{
				if (_configLogCommand == null)
				{
					_configLogCommand = new StandardCommand(() => ShowLog(Device.ConfigurationLogRead(), r => new ConfigLogVM(r)), CanPackageDiagnostics);
					_configLogCommand.Label = TextVM.FromTextKey(TextKey.BUTTON_CONFIG_LOG);
					PropertyChanged += (s, e) => _configLogCommand.RaiseCanExecuteChanged();
				}
				return _configLogCommand;
			}
		}

		/// <summary>
		/// Picks between the success dialog factory and CommFailureVM from one ServiceResult; the
		/// factory is called only on success.
		/// </summary>
		private void ShowLog<T>(ServiceResult<T> result, Func<T, DialogBase> dialog)
		{
			ShowDialog(result.Success ? dialog(result.ReturnValue) : new CommFailureVM(result));
		}
		/// <summary>
		/// After the view-configuration password, gathers diagnostics and writes each entry as a
		/// separate file in a zip chosen by the user, such as ModuleInformation.txt, FaultLog.txt,
		/// ConfigLog.txt and Config.xcc. Cancelling the file prompt writes nothing.
		/// </summary>
		private void OnPackageDiagnostics()
		{
			Action<string, AuthData> packagePost = (pwd, lData) =>
			{
				OnPackageDiagnosticsInvoke((kvps) =>
				{
					// Get target zip file from user
					var fileInfo = RootVM.DialogProvider.GetSaveFile(null, "SafetyController-diagnostics", "Zip File (*.zip)|*.zip|All files (*.*)|*.*");

					if (fileInfo == null)
					{
						return;
					}

					//Write Zip File

					ZipOutputStream zip = new ZipOutputStream(System.IO.File.Create(fileInfo.FullName));

					foreach (var kvp in kvps)
					{
						var entry = new ZipEntry(kvp.Key);
						zip.PutNextEntry(entry);
						zip.Write(kvp.Value, 0, kvp.Value.Length);
					}

					zip.Finish();
					zip.Close();
				});
			};

			UserPasswordVM.PromptForPassword(PasswordDemandType.VIEW_CONFIG, packagePost, Device, MessengerInstance);
		}

		/// <summary>
		/// Collects module information, fault log and configuration log as indented UTF-8 JSON,
		/// then reads the configuration asynchronously as binary. A failed synchronous read shows
		/// its failure and is left out while collection continues; the callback runs only when the
		/// configuration read succeeds, so without it nothing is packaged.
		/// </summary>
		private void OnPackageDiagnosticsInvoke(Action<System.Collections.Generic.KeyValuePair<string, byte[]>[]> callback)
		{
			// Get the diagnostics

			List<KeyValuePair<string, byte[]>> diagnostics = new List<KeyValuePair<string, byte[]>>();

			// ModelInfo

			ServiceResult<ReadModelInformationService> modelInformationResponse = Device.ReadDeviceInformation();
			
			if (modelInformationResponse.Success)
			{
				string modelInformationJson = JsonConvert.SerializeObject(modelInformationResponse.ReturnValue, Newtonsoft.Json.Formatting.Indented);
				byte[] modelInformationBytes = System.Text.Encoding.UTF8.GetBytes(modelInformationJson);
				diagnostics.Add(new KeyValuePair<string, byte[]>("ModuleInformation.txt", modelInformationBytes));
			}
			else
			{
				ShowDialog(new CommFailureVM(modelInformationResponse));
			}
			

			// Fault Log

			ServiceResult<IEnumerable<FaultLogRecord>> faultLogResponse = Device.FaultLogRead();

			if (faultLogResponse.Success)
			{
				string faultLogJson = JsonConvert.SerializeObject(faultLogResponse.ReturnValue.ToArray(), Newtonsoft.Json.Formatting.Indented);
				byte[] faultLogBytes = System.Text.Encoding.UTF8.GetBytes(faultLogJson);
				diagnostics.Add(new KeyValuePair<string, byte[]>("FaultLog.txt", faultLogBytes));
			}
			else
			{
				ShowDialog(new CommFailureVM(faultLogResponse));
			}
			
			// Config Log

			ServiceResult<IEnumerable<ConfigurationLogRecord>> configLogResponse = Device.ConfigurationLogRead();

			if (configLogResponse.Success)
			{
				string configLogJson = JsonConvert.SerializeObject(configLogResponse.ReturnValue.ToArray(), Newtonsoft.Json.Formatting.Indented);
				byte[] configLogBytes = System.Text.Encoding.UTF8.GetBytes(configLogJson);
				diagnostics.Add(new KeyValuePair<string, byte[]>("ConfigLog.txt", configLogBytes));
			}
			else
			{
				ShowDialog(new CommFailureVM(configLogResponse));
			}
			

			// Configuration
			var progress = Device.ReadConfig();
			var progressDialog = new CommProgressVM(progress, true);
			progressDialog.HeaderText = TextVM.FromTextKey(TextKey.ImportFromControllerHeader);

			ShowDialog(progressDialog);

			progress.Completed += (object s, CommProgressCompletedEventArgs<BinaryProject> e) =>
			{
				if (e.Success)
				{
					MemoryStream bin = new MemoryStream();
					e.Result.WriteToStream(bin);
					
					// The binary configuration is added last, after the three JSON entries
					// gathered before the read started.
					diagnostics.Add(new KeyValuePair<string, byte[]>("Config.xcc", bin.ToArray()));


					// Provide diagnostics in callback

					callback(diagnostics.ToArray());
				}
				else
				{
					ShowDialog(new CommFailureVM(e));
				}
			};
		}

		public bool CanPackageDiagnostics()
		{
			return Device != null;
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
          	GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Detaches and disposes both workers, stops listening to the device list, closes each
		/// listed device, clears Device and FunctionalMonitor, then stops the listener and disposes
		/// the XM monitor.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_readCompletionWorkerThread.DoWork -= readCompletionWorker_DoWork;
				_setModelWorkerThread.DoWork -= SetModelWorkerThread_DoWork;
				_setModelWorkerThread.Dispose();
				_setModelWorkerThread = null;
				_readCompletionWorkerThread.Dispose();
				_readCompletionWorkerThread = null;
				_devicesWithModelInfo.CollectionChangedBulk -= devicesWithModelInfo_CollectionChangedBulk;

				// close all devices
				foreach (var d in _devicesWithModelInfo)
				{
					d.Close();
				}

				Device = null;

				FunctionalMonitor = null;

				if (_xs26ListenerService != null)
				{
					_xs26ListenerService.StopService();
				}

				if (_xmMonitor != null)
				{
					_xmMonitor.Dispose();
				}
			}
		}

		#endregion

		#region "BannerScope & Timing Analyzer Workarounds"

		/// <summary>
		/// True only while the current monitor is a SimulationMonitor; assigning any value clears
		/// the monitor when a simulation is running and otherwise does nothing.
		/// </summary>
		public bool IsSimulationMode
		{
			get { return _functionalMonitor != null && _functionalMonitor is SimulationMonitor; }
			set
			{
				if (_functionalMonitor != null && _functionalMonitor is SimulationMonitor)
				{
					FunctionalMonitor = null;

					RaisePropertyChanged(() => IsSimulationMode);
				}
			}
		}
		#endregion

		/// <summary>
		/// True while CreateNetworkDeviceInstance runs; both of its return paths set it back to
		/// false.
		/// </summary>
		public bool NetworkConnectionInProgress {
			get { return _NetworkConnectionInProgress; }
			private set { _NetworkConnectionInProgress = value; }
		}

		public enum NetworkConnectionResult
        {
			CONNECT_SUCCESS,
			CONNECT_BLOCKED_CVE_LVE_DISABLED,
			CONNECT_TIMEOUT
		}
		
		/// <summary>
		/// Adds the new TCP device to the same filtered collection that USB devices feed, so the
		/// bulk-change handler picks it as the active Device when it is the only one. Progress goes
		/// 10, 20, XS26Device.Create's own steps and then 100 on success. A null result from
		/// XS26Device.Create is reported as CONNECT_TIMEOUT.
		/// </summary>
		public XS26Device CreateNetworkDeviceInstance(ControllerInformation controllerInformation, TCPStreamType tcpStreamTypeValue, IProgress<ProgressReportArg> progress, out NetworkConnectionResult retVal)
		{
			NetworkConnectionInProgress = true;

			progress.Report(new ProgressReportArg(10, "Creating Device Instance."));

			//Create TCPClient Instance.
			TCPClientInstance tcpClientInstance = new TCPClientInstance(controllerInformation.IPAddress, GetConnectPortNumberByStreamType(tcpStreamTypeValue), tcpStreamTypeValue);

			progress.Report(new ProgressReportArg(20, "Create Device Connection Object."));

			_tcpConnectedDevice = XS26Device.Create(tcpClientInstance, MessengerInstance, progress);

			if (_tcpConnectedDevice != null)
			{
				retVal = NetworkConnectionResult.CONNECT_SUCCESS;

				progress.Report(new ProgressReportArg(100, "Connection Ready."));

				// Adding to the filtered list fires the bulk-change handler, which makes this the
				// active Device when it is the only entry and otherwise drops the Ethernet
				// connection and shows the too-many-devices alert.
				_devicesWithModelInfo.Add(_tcpConnectedDevice);
				// An aborted connection sends the user back to the controller list through
				// GaldeNoClient_ConnectionAborted.
				_tcpConnectedDevice.GaldeNoClient.ConnectionAborted += GaldeNoClient_ConnectionAborted;
			}
			else
				retVal = NetworkConnectionResult.CONNECT_TIMEOUT;

			// If the new network device has both CVE and LVE disabled, the caller gets null and
			// CONNECT_BLOCKED_CVE_LVE_DISABLED. The disconnect is queued with BeginInvoke so it
			// runs after this method returns.
			if (_tcpConnectedDevice != null && !_tcpConnectedDevice.NetworkProperties.EthernetSettings.CveEnabled && !_tcpConnectedDevice.NetworkProperties.EthernetSettings.LveEnabled)
			{
                // Disconnect after we return.
				BeginInvoke(new Action(DisconnectDeviceInstance));
				retVal = NetworkConnectionResult.CONNECT_BLOCKED_CVE_LVE_DISABLED;
				NetworkConnectionInProgress = false;
				return null;
			}

			NetworkConnectionInProgress = false;
			return _tcpConnectedDevice;
		}
		/// <summary>
		/// Acts only while a TCP device is tracked; the disconnect, the return to the controller
		/// list and the alert are all queued with BeginInvoke.
		/// </summary>
		private void GaldeNoClient_ConnectionAborted(object sender, ResultEventArgs e)
		{
			if (_tcpConnectedDevice != null)
			{
				BeginInvoke(new Action(() => {
					RootVM.DisconnectCurrentEthernetConnection();
					RootVM.InvokeAvailableControllersView();
					var abortedAlert = new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.NetworkConnectionAbortedHint)));
					abortedAlert.HeaderText = new KeyTextVM(TextKey.NetworkConnectionAbortedHeader);
					ShowDialog(abortedAlert);
				}));
			}
		}
		private static int TCP_CONNECTION_PORT_ID = 63752;
		private static int TLS_CONNECTION_PORT_ID = 63753;
		/// <summary>
		/// TLS stream types, preferred or required, secured or not, connect on
		/// TLS_CONNECTION_PORT_ID; unsecured and any other type use TCP_CONNECTION_PORT_ID.
		/// </summary>
		private static int GetConnectPortNumberByStreamType(TCPStreamType stype) {
			switch (stype)
            {
				case TCPStreamType.TLS_Secured:
				case TCPStreamType.TLS_unSecured:
				case TCPStreamType.PreferTLS_Secured:
				case TCPStreamType.PreferTLS_unSecured:
					return TLS_CONNECTION_PORT_ID;
				case TCPStreamType.UnSecured:
					return TCP_CONNECTION_PORT_ID;
				default:
					return TCP_CONNECTION_PORT_ID;
            }
		}
		
		/// <summary>
		/// Removing the device from the filtered list makes the bulk-change handler choose Device
		/// again, clearing it when no other device remains; the device is then closed and
		/// forgotten.
		/// </summary>
		public void DisconnectDeviceInstance()
		{
			if (_tcpConnectedDevice != null)
			{
				_devicesWithModelInfo.Remove(_tcpConnectedDevice);
				_tcpConnectedDevice.Close();
				_tcpConnectedDevice = null;
			}
		}

		/// <summary>
		/// True whenever a TCP device is tracked, whether or not it is the active Device.
		/// </summary>
		public bool IsEthernetConnection()
		{
			if (_tcpConnectedDevice == null)
			{
				return false;
			}
			return true;
		}
		#region Data Members

		private static readonly ILog _log = LogManager.GetLogger(typeof(DeviceManagerVM));
		private readonly XS26ListenerService _xs26ListenerService;
		private IBulkObservableCollection<XS26Device> _devicesWithModelInfo;
		private readonly XMMonitor _xmMonitor;
		/// <summary>
		/// The single XMPDevice used for all card operations and exposed through the XMPDevice
		/// property.
		/// </summary>
		private readonly XMPDevice _xmpDevice = new XMPDevice();
		/// <summary>
		/// Set only by CreateNetworkDeviceInstance and cleared by DisconnectDeviceInstance;
		/// IsEthernetConnection and the connection-aborted handler read it.
		/// </summary>
		private XS26Device _tcpConnectedDevice;
		private bool _NetworkConnectionInProgress = false;
		/// <summary>
		/// Guards only the FunctionalMonitor setter; the getter, IsLiveMode and IsSimulationMode
		/// read the field without it.
		/// </summary>
		private object _functionalMonitorLock = new object();
		#endregion
	}
}
