/*
 * Opens the byte stream to a controller over TCP, either plain or wrapped in a TLS 1.2 SslStream,
 * as the stream type given at construction decides. OpenStream chooses the path, Connect makes a
 * connection bounded by Timeout, and the TcpClient under the open stream is kept in _TcpClient,
 * which CloseStream closes and clears. For the Prefer kinds a failed TLS attempt falls back to
 * plain TCP on PLAIN_PORT, not on the configured port.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace CALVAVO.GaldeNo
{
  ///<summary>
  /// A network link to a controller at an address and port, plain TCP or TLS (SslStream) as its
  /// TCPStreamType says. A Prefer kind whose TLS link cannot be opened (refused, or the handshake
  /// or certificate check fails) opens plain TCP on PLAIN_PORT instead.
  ///</summary>
  public class TCPClientInstance : GaldeNoClient
  {
    ///<summary>The controller's plain TCP port</summary>
    private const int PLAIN_PORT = 63752;

    private readonly IPAddress _Address;
    private readonly int _Port;
    private readonly TCPStreamType _StreamType;
    private TcpClient _TcpClient;

    public TCPClientInstance(IPAddress address, int port, TCPStreamType streamType) {
      if (address == null) {
        throw (new ArgumentNullException("address"));
      }
      _Address = address;
      _Port = port;
      _StreamType = streamType;
    }

    public override ClientType Type {
      get {
        return ClientType.TCPClient;
      }
    }

    public override string Name {
      get {
        return _Address + ":" + _Port;
      }
    }

    protected override Stream OpenStream() {
      switch (_StreamType) {
        case TCPStreamType.TLS_Secured:
          return OpenTls(true);
        case TCPStreamType.TLS_unSecured:
          return OpenTls(false);
        case TCPStreamType.PreferTLS_Secured:
        case TCPStreamType.PreferTLS_unSecured:
          try {
            return OpenTls(_StreamType == TCPStreamType.PreferTLS_Secured);
          }
          catch (Exception e) when (e is IOException || e is SocketException || e is AuthenticationException) {
            return OpenPlain(PLAIN_PORT);
          }
        default:
          return OpenPlain(_Port);
      }
    }

    protected override void CloseStream() {
      if (_TcpClient != null) {
        _TcpClient.Close();
        _TcpClient = null;
      }
    }

    private TcpClient Connect(int port) {
      var client = new TcpClient(_Address.AddressFamily);
      try {
        // Connect has no time-out of its own, so the wait is bounded by Timeout.
        if (!client.ConnectAsync(_Address, port).Wait(Timeout)) {
          throw (new IOException("No connection to " + _Address + ":" + port + " within " + Timeout + " ms"));
        }
      }
      catch (AggregateException e) {
        client.Close();
        // Wait wraps the connect error: a SocketException is passed on unwrapped and anything else
        // becomes an IOException, the types the fallback in OpenStream catches. The IOException
        // thrown on time-out falls into the catch below, which also closes the client.
        throw (e.InnerException is SocketException ? (Exception)e.InnerException : new IOException(e.InnerException.Message, e.InnerException));
      }
      catch (Exception) {
        client.Close();
        throw;
      }
      // Turns off Nagle's algorithm so short writes are sent at once.
      client.NoDelay = true;
      return client;
    }

    private Stream OpenPlain(int port) {
      _TcpClient = Connect(port);
      return _TcpClient.GetStream();
    }

    private Stream OpenTls(bool checkCertificate) {
      TcpClient client = Connect(_Port);
      try {
        // These also bound the reads and writes of the handshake below.
        client.ReceiveTimeout = Timeout;
        client.SendTimeout = Timeout;
        RemoteCertificateValidationCallback validation = null;
        if (!checkCertificate) {
          validation = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => true;
        }
        var ssl = new SslStream(client.GetStream(), false, validation);
        // Authenticates with the address text as target host, no client certificates, TLS 1.2 only
        // and no revocation check.
        ssl.AuthenticateAsClient(_Address.ToString(), null, SslProtocols.Tls12, false);
        // Kept only after the handshake succeeds, so a failed attempt leaves nothing for
        // CloseStream; the catch closes that client instead.
        _TcpClient = client;
        return ssl;
      }
      catch (Exception) {
        client.Close();
        throw;
      }
    }
  }
}
