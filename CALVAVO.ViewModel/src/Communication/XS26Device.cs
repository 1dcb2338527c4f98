using System;
using System.Collections.Generic;
using System.Threading;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.XM;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace CALVAVO.ViewModel.Communication
{
	/// <summary>
	/// ---------------------------------------------
	/// XS26Device: one controller, over USB (serial) or the network
	/// ---------------------------------------------
	/// It talks to the controller through its GaldeNo client. The calls run on the calling thread
	/// and return a ServiceResult; the jobs (ReadConfig, Send…) run on a worker and report through
	/// a CommProgress. A failure never throws: it comes back in the result.
	/// <para>
	/// Writes go through configuration mode: CONFIGURATION_MODE_ENTER with the PIN, the writes,
	/// then CONFIGURATION_MODE_EXIT (also tried when a write fails, so the controller does not stay
	/// in configuration mode).
	/// </para>
	/// </summary>
	public class XS26Device : ViewModelBase
	{
		#region Constructor

		private XS26Device(GaldeNoClient client, IMessenger messenger)
		{
			_client = client;
			if (messenger != null)
			{
				MessengerInstance = messenger;
			}
		}

		/// <summary>
		/// The controller on a serial port. The model information is read at once; when it cannot
		/// be read, ModelInfo stays null (the device manager only takes devices with it), so this
		/// never returns null.
		/// </summary>
		public static XS26Device Create(SerialPortInstance serialPortInstance, IMessenger messenger, IProgress<ProgressReportArg> progress)
		{
			var device = new XS26Device(serialPortInstance, messenger);
			device.Connect(progress);
			return device;
		}

		/// <summary>
		/// The controller at a network address: opens the link, reads the model information, the
		/// network settings and the controller name. Null when any of that fails (the link is
		/// closed then): the caller reports it as a time-out.
		/// </summary>
		public static XS26Device Create(TCPClientInstance tcpClientInstance, IMessenger messenger, IProgress<ProgressReportArg> progress)
		{
			var device = new XS26Device(tcpClientInstance, messenger);
			if (!device.Connect(progress))
			{
				device.Close();
				return null;
			}
			return device;
		}

		private bool Connect(IProgress<ProgressReportArg> progress)
		{
			Report(progress, 30, TextKey.NETWORK_CONNECTING_STATE_OPENING);
			try
			{
				_client.Open();
			}
			catch (Exception e)
			{
				_log.ErrorFormat("Cannot open {0}: {1}", _client.Name, e.Message);
				return false;
			}
			Report(progress, 40, TextKey.NETWORK_CONNECTING_STATE_OPENED);

			Report(progress, 50, TextKey.NETWORK_CONNECTING_STATE_QUERY_MODEL_INFO);
			if (!ReadDeviceInformation().Success)
			{
				return false;
			}

			// A network link always has network settings; a USB controller only with Ethernet.
			bool isNetwork = _client.Type == ClientType.TCPClient;
			if (isNetwork || ModelInfo.HasEthernet)
			{
				Report(progress, 70, TextKey.NETWORK_CONNECTING_STATE_READ_NETWORK_SETTINGS);
				if (!NetworkSettingsReadProperties().Success && isNetwork)
				{
					return false;
				}
				if (CveLveSupported && NetworkProperties != null)
				{
					Report(progress, 80, TextKey.NETWORK_CONNECTING_STATE_QUERY_DEVICE_INFO);
					if (!ReadControllerName().Success && isNetwork)
					{
						return false;
					}
				}
			}
			return true;
		}

		private static void Report(IProgress<ProgressReportArg> progress, int percent, TextKey text)
		{
			if (progress != null)
			{
				progress.Report(new ProgressReportArg(percent, GetTranslatedString(text)));
			}
		}

		#endregion

		#region Properties

		/// <summary>The link to the controller.</summary>
		public GaldeNoClient GaldeNoClient
		{
			get { return _client; }
		}

		/// <summary>The model information last read; null until it was read.</summary>
		public ReadModelInformationService ModelInfo
		{
			get { return _modelInfo; }
			private set { Set(() => ModelInfo, ref _modelInfo, value); }
		}

		/// <summary>
		/// The network settings and controller name last read or sent; null until then. A copy:
		/// the reads hand out their own.
		/// </summary>
		public Owner NetworkProperties
		{
			get { return _networkProperties; }
			private set { Set(() => NetworkProperties, ref _networkProperties, value); }
		}

		/// <summary>
		/// Whether the controller knows CVE, LVE, the controller name and flex block 1: every one
		/// but the SC10 (base module master ID 4).
		/// </summary>
		public bool CveLveSupported
		{
			get
			{
				return (_modelInfo != null) && (_modelInfo.BaseModuleInformation != null)
				       && (_modelInfo.BaseModuleInformation.MasterID != ReadModelInformationService.SC10_MASTER_ID);
			}
		}

		#endregion

		#region Calls

		/// <summary>Closes the link.</summary>
		public void Close()
		{
			_client.Close();
		}

		/// <summary>Reads the model information; a successful read also becomes ModelInfo.</summary>
		public ServiceResult<ReadModelInformationService> ReadDeviceInformation()
		{
			var service = new ReadModelInformationService();
			var result = Call(service, () => service);
			if (result.Success)
			{
				ModelInfo = service;
			}
			return result;
		}

		public ServiceResult<ReadConfigCRCService> ReadConfigInfo()
		{
			var service = new ReadConfigCRCService();
			return Call(service, () => service);
		}

		/// <summary>
		/// Reads the controller's operating mode; isInConfigurationMode is true when it is
		/// CONFIGURATION_MODE (false when the read failed).
		/// </summary>
		public ServiceResult<ControlModeType> ReadControllerStatus(out bool isInConfigurationMode)
		{
			var result = Read(ServiceType.CONTROLLER_STATUS_READ, r => (ControlModeType)r.Byte());
			isInConfigurationMode = result.Success && result.ReturnValue == ControlModeType.CONFIGURATION_MODE;
			return result;
		}

		/// <summary>The system status: XM card state, network password state, profile flags.</summary>
		public ServiceResult<DataCmdGSS> ReadSystemStatus()
		{
			return Read(ServiceType.READ_CONTROLLER_STATUS, DataCmdGSS.Read);
		}

		public ServiceResult<ReadPasswordSettingsService> PasswordsRead()
		{
			return Read(ServiceType.PASSWORD_SETTINGS_READ, Payloads.ReadPasswordSettings);
		}

		/// <summary>
		/// Reads the network settings into new network properties (with the controller name last
		/// read); a copy becomes NetworkProperties.
		/// </summary>
		public ServiceResult<Owner> NetworkSettingsReadProperties()
		{
			var result = Read(ServiceType.NETWORK_SETTINGS_READ, Payloads.ReadNetworkSettings);
			if (result.Success)
			{
				if (_networkProperties != null)
				{
					result.ReturnValue.EthernetSettings.ControllerName = _networkProperties.EthernetSettings.ControllerName;
				}
				NetworkProperties = result.ReturnValue.CreateCopy();
			}
			return result;
		}

		/// <summary>Reads the controller name; it also goes into NetworkProperties when they were read.</summary>
		public ServiceResult<string> ReadControllerName()
		{
			var result = Read(ServiceType.READ_CONTROLLER_NAME, r => r.Ascii());
			if (result.Success && _networkProperties != null)
			{
				Owner properties = _networkProperties.CreateCopy();
				properties.EthernetSettings.ControllerName = result.ReturnValue;
				NetworkProperties = properties;
			}
			return result;
		}

		/// <summary>Reads flex block 1: its bytes (FlexBlock) and what the controller tells about it (FBlockInfo).</summary>
		public ServiceResult<ReadFlexBlocksService> FlexBlocksRead()
		{
			var service = new ReadFlexBlocksService();
			return Call(service, () => service);
		}

		/// <summary>The fault log, newest first.</summary>
		public ServiceResult<IEnumerable<FaultLogRecord>> FaultLogRead()
		{
			return Read<IEnumerable<FaultLogRecord>>(ServiceType.FAULT_LOG_READ, r => ReadList(r, FaultLogRecord.Read));
		}

		/// <summary>The configuration log, newest first.</summary>
		public ServiceResult<IEnumerable<ConfigurationLogRecord>> ConfigurationLogRead()
		{
			return Read<IEnumerable<ConfigurationLogRecord>>(ServiceType.CONFIGURATION_LOG_READ, r => ReadList(r, ConfigurationLogRecord.Read));
		}

		/// <summary>
		/// Logs in over the network with the hash of a user's password
		/// (NetworkLoginService.ComputeHash), or logs out; the answer tells the user and its rights.
		/// </summary>
		public ServiceResult<NetworkLoginService> NetworkLogin(NetworkLoginMode mode, byte[] hash)
		{
			var service = new NetworkLoginService(mode, hash);
			return Call(service, () => service);
		}

		/// <summary>Checks a user's password without changing anything; the answer tells the user and its rights.</summary>
		public ServiceResult<UserConfirmService> ConfirmUser(string password)
		{
			var service = new UserConfirmService(password);
			return Call(service, () => service);
		}

		/// <summary>Writes the passwords and rights of users 1 to 3 (user 1's PIN needed).</summary>
		public ServiceResult<object> PasswordsWrite(ReadPasswordSettingsService passwords, string pin)
		{
			return Call(() =>
			{
				ConfigurationSession(null, pin, () =>
				{
					Run(null, new RequestService(ServiceType.PASSWORD_SETTINGS_WRITE, Payloads.PasswordSettings(passwords)), 0);
				}, ServiceType.CONFIGURATION_MODE_EXIT, 0);
				return (object)null;
			}, ServiceType.PASSWORD_SETTINGS_WRITE);
		}

		/// <summary>Writes flex block 1 (64 bytes; user 1's PIN needed).</summary>
		public ServiceResult<object> FlexBlockWrite(byte[] flexBlock, string pin)
		{
			return Call(() =>
			{
				ConfigurationSession(null, pin, () =>
				{
					Run(null, new RequestService(ServiceType.WRITE_FLEX_BLOCK, Payloads.FlexBlock1(flexBlock)), 0);
				}, ServiceType.CONFIGURATION_MODE_EXIT, 0);
				return (object)null;
			}, ServiceType.WRITE_FLEX_BLOCK);
		}

		/// <summary>Restarts the controller; a network link ends with it.</summary>
		public ServiceResult<object> SystemReset()
		{
			return Call(new RequestService(ServiceType.SYSTEM_RESET), () => (object)null);
		}

		#endregion

		#region Jobs

		/// <summary>
		/// Reads the configuration with what goes with it: the passwords, flex block 1 (CVE/LVE
		/// controllers), the network settings (Ethernet controllers) and the controller name.
		/// </summary>
		public CommProgress<BinaryProject> ReadConfig()
		{
			return CommProgress<BinaryProject>.Start(p => ReadBinaryProject(p, 10));
		}

		/// <summary>
		/// Sends a configuration binary as it is (a confirmed one stays confirmed), with its network
		/// settings and name and its passwords and flex block when asked; then reads the
		/// configuration back, which is the job's result.
		/// </summary>
		public CommProgress<BinaryProject> SendBinaryConfig(BinaryProject binaryProject, string pin, bool sendNetwork, bool sendPassword)
		{
			return CommProgress<BinaryProject>.Start(p =>
			{
				ConfigurationSession(p, pin, () =>
				{
					Run(p, new RequestService(ServiceType.CONFIGURATION_TO_CONTROLLER, Payloads.Configuration(binaryProject, false)), 20);
					if (sendNetwork)
					{
						Run(p, new RequestService(ServiceType.NETWORK_SETTINGS_WRITE, Payloads.NetworkSettings(binaryProject.EthernetProperties)), 35);
						if (CveLveSupported)
						{
							Run(p, new RequestService(ServiceType.WRITE_CONTROLLER_NAME, new GaldeNoWriter().Ascii(binaryProject.controllerName).ToArray()), 40);
						}
					}
					if (sendPassword)
					{
						Run(p, new RequestService(ServiceType.PASSWORD_SETTINGS_WRITE, Payloads.PasswordSettings(binaryProject.User1, binaryProject.User2, binaryProject.User3)), 45);
						if (CveLveSupported)
						{
							Run(p, new RequestService(ServiceType.WRITE_FLEX_BLOCK, Payloads.FlexBlock1(binaryProject.flexBlock1.Block1Buffer)), 50);
						}
					}
				}, ServiceType.CONFIGURATION_MODE_EXIT, 55);

				BinaryProject readBack = ReadBinaryProject(p, 60);
				RefreshModelInfo(p, 95);
				return readBack;
			});
		}

		/// <summary>
		/// Sends the project's configuration, with its network settings and name when asked, and
		/// has it confirmed. The binary is made first, so a project that does not convert throws
		/// ParseProjectException or BinaryRuleCheckException here, before the job starts. In one
		/// configuration-mode session the job writes it, reads it back, shows the confirm dialog
		/// (made by getConfirmDialog from what was read back) and waits for it to close; when the
		/// user confirmed, it confirms that binary's CRC. Then it reads the configuration back,
		/// which is the job's result (unconfirmed when the user did not confirm).
		/// </summary>
		public CommProgress<BinaryProject> SendConfig(Project project, bool sendNetwork, Func<BinaryProject, ConfirmVM> getConfirmDialog, string pin)
		{
			BinaryProject binaryProject = BinaryProject.CreateFromProject(project);
			uint ruleCheck = binaryProject.RunBinaryRuleCheck();
			if (ruleCheck != (uint)ScConfigH.RULE_RETCODES_t.SC_RULEOK)
			{
				throw new BinaryProject.BinaryRuleCheckException(ruleCheck);
			}
			Owner network = project.EthernetProperties.CreateCopy();

			return CommProgress<BinaryProject>.Start(p =>
			{
				ConfigurationSession(p, pin, () =>
				{
					Run(p, new RequestService(ServiceType.CONFIGURATION_TO_CONTROLLER, Payloads.Configuration(binaryProject, false)), 15);
					if (sendNetwork)
					{
						Run(p, new RequestService(ServiceType.NETWORK_SETTINGS_WRITE, Payloads.NetworkSettings(network)), 25);
						if (CveLveSupported)
						{
							Run(p, new RequestService(ServiceType.WRITE_CONTROLLER_NAME, new GaldeNoWriter().Ascii(network.EthernetSettings.ControllerName).ToArray()), 30);
						}
					}
					var written = new ConfigurationFromControllerService();
					Run(p, written, 35);
					BinaryProject sent = BinaryProject.CreateFromService(written.Configuration);

					p.Step(ServiceType.USER_CONFIRM, 45);
					ConfirmVM confirm = getConfirmDialog(sent);
					using (var closed = new ManualResetEventSlim())
					{
						confirm.RequestClose += (s, e) => closed.Set();
						ShowDialog(confirm);
						closed.Wait();
					}
					if (confirm.DidConfirm)
					{
						Run(p, new RequestService(ServiceType.CONFIGURATION_CONFIRM, new GaldeNoWriter().UInt32(sent.ConfigurationCRC).ToArray()), 50);
					}
				}, ServiceType.CONFIGURATION_MODE_EXIT, 55);

				BinaryProject readBack = ReadBinaryProject(p, 60);
				RefreshModelInfo(p, 95);
				return readBack;
			});
		}

		/// <summary>
		/// Resets the controller to its factory default: sends the factory configuration marked as
		/// such (the controller resets its passwords, network settings, name and flex block with
		/// it), then reads the configuration back, which is the job's result.
		/// </summary>
		public CommProgress<BinaryProject> SendFactoryConfig(BinaryProject binaryProject, string pin)
		{
			return CommProgress<BinaryProject>.Start(p =>
			{
				ConfigurationSession(p, pin, () =>
				{
					Run(p, new RequestService(ServiceType.CONFIGURATION_TO_CONTROLLER, Payloads.Configuration(binaryProject, true)), 20);
				}, ServiceType.CONFIGURATION_MODE_EXIT, 50);

				BinaryProject readBack = ReadBinaryProject(p, 60);
				RefreshModelInfo(p, 95);
				return readBack;
			});
		}

		/// <summary>
		/// Sends the project's network settings and controller name. The last step, leaving
		/// configuration mode, is reported as CommandMonitorModeResume: new settings may end the
		/// link right there, which the caller does not count as a failure of the send.
		/// </summary>
		public CommProgress<object> SendNetwork(Project project, string pin)
		{
			Owner properties = project.EthernetProperties.CreateCopy();
			return CommProgress<object>.Start(p =>
			{
				ConfigurationSession(p, pin, () =>
				{
					Run(p, new RequestService(ServiceType.NETWORK_SETTINGS_WRITE, Payloads.NetworkSettings(properties)), 30);
					if (CveLveSupported)
					{
						Run(p, new RequestService(ServiceType.WRITE_CONTROLLER_NAME, new GaldeNoWriter().Ascii(properties.EthernetSettings.ControllerName).ToArray()), 60);
					}
				}, ServiceType.CommandMonitorModeResume, 90);

				NetworkProperties = properties;
				return null;
			});
		}

		#endregion

		#region Live mode

		/// <summary>What the live connection asks the controller for besides the states.</summary>
		public LiveMonitorService LiveMonitorService
		{
			get { return _liveMonitorService; }
		}

		/// <summary>The last element state live mode reported.</summary>
		public StateChangedElementEventArgs StateChangedMessageArgs { get; set; }

		/// <summary>
		/// Starts live mode for the monitor (LiveMonitorService.Start, which lays out the live
		/// frames); onFailure is called when the start fails or, on the live thread, when the live link
		/// fails.
		/// </summary>
		public void LiveModeStart(FunctionalMonitor monitor, Action<ServiceCompletionInfo> onFailure)
		{
			_liveMonitorService.Start(_client, monitor, (result, e) =>
			{
				_log.ErrorFormat("Live mode on {0}: {1}", _client.Name, result);
				onFailure(new ServiceCompletionInfo(ServiceType.LIVE_MODE, e == null ? ServiceCompletionType.DEVICE_FAILURE : ServiceCompletionType.COMMUNICATION_FAILURE, result, e));
			});
		}

		/// <summary>Ends live mode; the monitor gets no further state.</summary>
		public void LiveModeEnd()
		{
			_liveMonitorService.Stop(_client);
		}

		#endregion

		#region Steps

		private BinaryProject ReadBinaryProject(CommProgress progress, int percent)
		{
			var configuration = new ConfigurationFromControllerService();
			Run(progress, configuration, percent);

			var passwords = new ReadService<ReadPasswordSettingsService>(ServiceType.PASSWORD_SETTINGS_READ, Payloads.ReadPasswordSettings);
			Run(progress, passwords, percent + 10);

			FlexBlock1 flexBlock1 = null;
			if (CveLveSupported)
			{
				var flexBlock = new ReadFlexBlocksService();
				Run(progress, flexBlock, percent + 15);
				flexBlock1 = new FlexBlock1();
				flexBlock1.SetBlock1Buffer(flexBlock.FlexBlock, (uint)Math.Min(flexBlock.FlexBlock.Length, FlexBlock1.FLEX_BLOCK_1_SIZE));
				flexBlock1.ParseBuffer();
				flexBlock1.SetBlockInfo(flexBlock.FBlockInfo);
			}

			Owner network = null;
			if (_client.Type == ClientType.TCPClient || (_modelInfo != null && _modelInfo.HasEthernet))
			{
				var settings = new ReadService<Owner>(ServiceType.NETWORK_SETTINGS_READ, Payloads.ReadNetworkSettings);
				Run(progress, settings, percent + 20);
				network = settings.Value;
				if (CveLveSupported)
				{
					var name = new ReadService<string>(ServiceType.READ_CONTROLLER_NAME, r => r.Ascii());
					Run(progress, name, percent + 25);
					network.EthernetSettings.ControllerName = name.Value;
				}
				else if (_networkProperties != null)
				{
					network.EthernetSettings.ControllerName = _networkProperties.EthernetSettings.ControllerName;
				}
				NetworkProperties = network.CreateCopy();
			}

			BinaryProject binaryProject = BinaryProject.CreateFromService(configuration.Configuration, flexBlock1);
			binaryProject.SetPassword(passwords.Value);
			if (network != null)
			{
				binaryProject.EthernetProperties = network;
				binaryProject.controllerName = network.EthernetSettings.ControllerName;
			}
			return binaryProject;
		}

		private void RefreshModelInfo(CommProgress progress, int percent)
		{
			var service = new ReadModelInformationService();
			Run(progress, service, percent);
			ModelInfo = service;
		}

		/// <summary>
		/// Enters configuration mode with the PIN, runs the writes and leaves configuration mode,
		/// reporting that last step as exitStep. When a write fails, leaving is still tried (its
		/// own failure is dropped) and the write's failure goes on.
		/// </summary>
		private void ConfigurationSession(CommProgress progress, string pin, Action writes, ServiceType exitStep, int exitPercent)
		{
			Run(progress, new RequestService(ServiceType.CONFIGURATION_MODE_ENTER, new GaldeNoWriter().Pin(pin).ToArray()), 5);
			try
			{
				writes();
			}
			catch (Exception)
			{
				if (!_client.IsAborted)
				{
					try
					{
						new RequestService(ServiceType.CONFIGURATION_MODE_EXIT).Execute(_client);
					}
					catch (ServiceFailureException e)
					{
						_log.Error("Leaving configuration mode after a failed write: " + e.Message);
					}
				}
				throw;
			}

			if (progress != null)
			{
				progress.Step(exitStep, exitPercent);
			}
			try
			{
				new RequestService(ServiceType.CONFIGURATION_MODE_EXIT).Execute(_client);
			}
			catch (ServiceFailureException e)
			{
				if (exitStep == ServiceType.CONFIGURATION_MODE_EXIT)
				{
					throw;
				}
				throw new ServiceFailureException(new ServiceCompletionInfo(exitStep, e.Info.CompletionType, e.Info.ResultCode, e.Info.Exception));
			}
		}

		private void Run(CommProgress progress, BaseService service, int percent)
		{
			if (progress != null)
			{
				progress.Step(service.ServiceType, percent);
			}
			service.Execute(_client);
		}

		private static List<T> ReadList<T>(GaldeNoReader reader, Func<GaldeNoReader, T> read)
		{
			int count = reader.UInt16();
			var list = new List<T>(count);
			for (int index = 0; index < count; index++)
			{
				list.Add(read(reader));
			}
			return list;
		}

		private ServiceResult<T> Read<T>(ServiceType serviceType, Func<GaldeNoReader, T> read)
		{
			var service = new ReadService<T>(serviceType, read);
			return Call(service, () => service.Value);
		}

		private ServiceResult<T> Call<T>(BaseService service, Func<T> value)
		{
			return Call(() =>
			{
				service.Execute(_client);
				return value();
			}, service.ServiceType);
		}

		/// <summary>Runs the steps on this thread; a failure comes back as a failed result.</summary>
		private ServiceResult<T> Call<T>(Func<T> steps, ServiceType serviceType = ServiceType.SERVICE_UNKNOWN)
		{
			try
			{
				T returnValue = steps();
				return ServiceResult<T>.Succeeded(serviceType, returnValue);
			}
			catch (ServiceFailureException e)
			{
				_log.ErrorFormat("{0} on {1}", e.Message, _client.Name);
				return ServiceResult<T>.Failed(e.Info);
			}
			catch (Exception e)
			{
				_log.Error("Controller call on " + _client.Name + " failed", e);
				return ServiceResult<T>.Failed(new ServiceCompletionInfo(serviceType, ServiceCompletionType.EXCEPTION, ResultCode.GeneralError, e));
			}
		}

		#endregion

		#region Data Members

		private static readonly ILog _log = LogManager.GetLogger(typeof(XS26Device));
		private readonly GaldeNoClient _client;
		private ReadModelInformationService _modelInfo;
		private Owner _networkProperties;
		private readonly LiveMonitorService _liveMonitorService = new LiveMonitorService();

		#endregion
	}
}
