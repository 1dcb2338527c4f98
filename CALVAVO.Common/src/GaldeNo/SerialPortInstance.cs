using System;
using System.IO;
using System.IO.Ports;

namespace CALVAVO.GaldeNo
{
  ///<summary>
  /// A serial link to a controller (its USB port shows as a serial port): 115200 baud, 8 data
  /// bits, no parity, one stop bit, no handshake.
  ///</summary>
  public class SerialPortInstance : GaldeNoClient
  {
    public const int BAUD_RATE = 115200;

    private readonly string _PortName;
    private SerialPort _Port;
    private UnixTerminalStream _Terminal;

    ///<summary>Linux's speed code for 115200 baud (B115200)</summary>
    public const uint LINUX_B115200 = 0x1002;

    public SerialPortInstance(string portName) {
      _PortName = portName;
    }

    public override ClientType Type {
      get {
        return ClientType.SerialPort;
      }
    }

    public override string Name {
      get {
        return _PortName;
      }
    }

    ///<summary>The port's name (COM3, /dev/ttyACM0)</summary>
    public string PortName {
      get {
        return _PortName;
      }
    }

    protected override Stream OpenStream() {
      // Mono's SerialPort sets the DTR and RTS lines as it opens a port, which a Linux
      // pseudo-terminal refuses; such a port is opened as a raw terminal instead.
      if (Environment.OSVersion.Platform == PlatformID.Unix && UnixTerminalStream.IsPseudoTerminal(_PortName)) {
        _Terminal = UnixTerminalStream.Open(_PortName, LINUX_B115200);
        return _Terminal;
      }
      SerialPort port = OpenPort();
      port.DiscardInBuffer();
      _Port = port;
      return port.BaseStream;
    }

    private SerialPort OpenPort() {
      var port = new SerialPort(_PortName, BAUD_RATE, Parity.None, 8, StopBits.One);
      port.Handshake = Handshake.None;
      port.ReadTimeout = Timeout;
      port.WriteTimeout = Timeout;
      port.Open();
      return port;
    }

    protected override void CloseStream() {
      if (_Port != null) {
        _Port.Close();
        _Port = null;
      }
      if (_Terminal != null) {
        _Terminal.Dispose();
        _Terminal = null;
      }
    }
  }
}
