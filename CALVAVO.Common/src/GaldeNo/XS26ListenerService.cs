using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using CALVAVO.Common.Collections;
using CALVAVO.Device;

namespace CALVAVO.GaldeNo
{
  ///<summary>
  /// Finds controllers on the serial (USB) ports. Once started it looks at the port names every
  /// POLL_INTERVAL: a new port is opened and asked for its model information, and is added to
  /// Instances when it answers; a port that did not answer is asked again at the next look. A port
  /// whose name is gone, or whose link was ended, is closed and removed. Instances changes on the
  /// listener's own thread (a thread-pool thread).
  ///</summary>
  public class XS26ListenerService
  {
    ///<summary>Milliseconds between two looks at the ports</summary>
    public const int POLL_INTERVAL = 2000;

    ///<summary>Milliseconds a new port has to answer</summary>
    public const int PROBE_TIMEOUT = 1000;

    private readonly BulkObservableCollection<SerialPortInstance> _Instances = new BulkObservableCollection<SerialPortInstance>();
    private readonly object _Sync = new object();
    private Timer _Timer;
    private volatile bool _Running;

    public XS26ListenerService() {
    }

    ///<summary>The ports where a controller answered</summary>
    public IBulkObservableCollection<SerialPortInstance> Instances {
      get {
        return _Instances;
      }
    }

    ///<summary>Starts looking at the ports; the first look comes at once, on the listener's thread</summary>
    public void StartService() {
      lock (_Sync) {
        if (_Running) {
          return;
        }
        _Running = true;
        _Timer = new Timer(Poll, null, 0, Timeout.Infinite);
      }
    }

    ///<summary>Stops looking, then closes and removes every port</summary>
    public void StopService() {
      lock (_Sync) {
        if (!_Running) {
          return;
        }
        _Running = false;
        _Timer.Dispose();
        _Timer = null;
      }

      foreach (SerialPortInstance instance in _Instances.ToList()) {
        instance.Close();
      }
      _Instances.Clear();
    }

    ///<summary>
    /// The port names to look at: every name on Windows; elsewhere only USB serial devices
    /// (/dev/ttyUSB*, /dev/ttyACM*), since Mono lists every /dev/tty* entry there.
    ///</summary>
    public static IEnumerable<string> GetControllerPortNames() {
      string[] names = SerialPort.GetPortNames();
      if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
        return names.Distinct();
      }
      return names.Where(n => n.StartsWith("/dev/ttyUSB", StringComparison.Ordinal) || n.StartsWith("/dev/ttyACM", StringComparison.Ordinal)).Distinct();
    }

    // Instances is changed outside the lock: its handlers may wait for the UI thread, which may
    // be stopping the service.
    private void Poll(object state) {
      if (!_Running) {
        return;
      }
      try {
        List<string> names = GetControllerPortNames().ToList();

        foreach (SerialPortInstance instance in _Instances.Where(i => i.IsAborted || !names.Contains(i.PortName)).ToList()) {
          instance.Close();
          _Instances.Remove(instance);
        }

        foreach (string name in names.Where(n => !_Instances.Any(i => i.PortName == n)).ToList()) {
          SerialPortInstance instance = Probe(name);
          if (instance != null) {
            if (_Running) {
              _Instances.Add(instance);
            }
            else {
              instance.Close();
            }
          }
        }
      }
      catch (Exception) {
        // A port list that cannot be read now is read again at the next look.
      }
      finally {
        lock (_Sync) {
          if (_Running) {
            _Timer.Change(POLL_INTERVAL, Timeout.Infinite);
          }
        }
      }
    }

    ///<summary>The port, open, when a controller on it answers MODEL_INFORMATION_READ; else null</summary>
    private static SerialPortInstance Probe(string name) {
      var instance = new SerialPortInstance(name);
      instance.Timeout = PROBE_TIMEOUT;
      try {
        GaldeNoFrame answer = instance.Request(ServiceType.MODEL_INFORMATION_READ, null);
        if (answer.Result == ResultCode.Success) {
          instance.Timeout = GaldeNoClient.DEFAULT_TIMEOUT;
          return instance;
        }
      }
      catch (Exception) {
        // Not a controller, or not one that answers now.
      }
      instance.Close();
      return null;
    }
  }
}
