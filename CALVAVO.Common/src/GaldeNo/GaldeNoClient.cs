using System;
using System.IO;
using CALVAVO.Device;

namespace CALVAVO.GaldeNo
{
  ///<summary>
  /// The program's end of a link to one controller: it sends a request frame and waits for the
  /// answer, one request at a time, over the stream its transport opens (TCPClientInstance,
  /// SerialPortInstance). A request that gets no usable answer (time-out, broken link, damaged
  /// frame) closes the link, raises ConnectionAborted and throws a GaldeNoException; later
  /// requests then throw at once until the link is opened again.
  ///</summary>
  public abstract class GaldeNoClient
  {
    ///<summary>Milliseconds a request waits for its answer unless Timeout is set</summary>
    public const int DEFAULT_TIMEOUT = 5000;

    private readonly object _Sync = new object();
    private Stream _Stream;
    private ushort _Sequence;
    private bool _Aborted;

    protected GaldeNoClient() {
      Timeout = DEFAULT_TIMEOUT;
    }

    ///<summary>The kind of link</summary>
    public abstract ClientType Type { get; }

    ///<summary>A name for the link (a port name or an address)</summary>
    public abstract string Name { get; }

    ///<summary>Milliseconds a request waits for its answer</summary>
    public int Timeout { get; set; }

    ///<summary>Raised, on the requesting thread, when a request ended the link</summary>
    public event EventHandler<ResultEventArgs> ConnectionAborted;

    ///<summary>True from the moment a request ended the link until it is opened again</summary>
    public bool IsAborted {
      get {
        return _Aborted;
      }
    }

    ///<summary>True while the link is open</summary>
    public bool IsOpen {
      get {
        return _Stream != null;
      }
    }

    ///<summary>Opens the link's stream; throws when it cannot be opened</summary>
    protected abstract Stream OpenStream();

    ///<summary>Closes what OpenStream opened</summary>
    protected abstract void CloseStream();

    ///<summary>Opens the link if it is not open; throws when it cannot be opened</summary>
    public void Open() {
      lock (_Sync) {
        if (_Stream == null) {
          _Stream = OpenStream();
          _Aborted = false;
        }
      }
    }

    ///<summary>Closes the link; a closed link is left as it is</summary>
    public void Close() {
      lock (_Sync) {
        CloseLink();
      }
    }

    private void CloseLink() {
      if (_Stream != null) {
        _Stream = null;
        try {
          CloseStream();
        }
        catch (Exception) {
          // The link is being dropped; a failure to close it changes nothing.
        }
      }
    }

    ///<summary>
    /// Gets the frames the controller sends of itself: live mode's state frames (answers of
    /// service LIVE_MODE that carry the sequence of the request that started it, see
    /// CALVAVO.Model.Services.LiveMonitorService). Set while live mode runs; null drops them.
    ///</summary>
    public Action<GaldeNoFrame> Streamed { get; set; }

    ///<summary>
    /// Sends the request and returns the controller's answer, whatever its Result. Opens the link
    /// first if needed. Streamed frames that come before the answer go to Streamed. Throws
    /// GaldeNoException when no usable answer comes.
    ///</summary>
    public GaldeNoFrame Request(ServiceType serviceType, byte[] payload) {
      return Exchange(serviceType, payload, true);
    }

    ///<summary>
    /// Waits for the next streamed frame and hands it to Streamed; returns at once while Streamed
    /// is null. Throws GaldeNoException as Request does (ConnectionAborted on a closed link).
    ///</summary>
    public void Receive() {
      Exchange(ServiceType.LIVE_MODE, null, false);
    }

    private static bool IsStreamed(GaldeNoFrame frame, GaldeNoFrame request) {
      return frame.Kind == FrameKind.Answer && frame.ServiceType == ServiceType.LIVE_MODE && (request == null || frame.Sequence != request.Sequence);
    }

    ///<summary>A request and its answer, or (request false) one streamed frame</summary>
    private GaldeNoFrame Exchange(ServiceType serviceType, byte[] payload, bool isRequest) {
      GaldeNoException failure = null;
      GaldeNoFrame answer = null;

      lock (_Sync) {
        if (_Aborted || (!isRequest && _Stream == null)) {
          throw (new GaldeNoException(ResultCode.ConnectionAborted, "The link to " + Name + " was ended", null));
        }
        if (!isRequest && Streamed == null) {
          return null;
        }
        try {
          if (_Stream == null) {
            _Stream = OpenStream();
          }
          _Stream.ReadTimeout = Timeout;
          _Stream.WriteTimeout = Timeout;

          GaldeNoFrame request = null;
          if (isRequest) {
            _Sequence++;
            request = GaldeNoFrame.CreateRequest(serviceType, _Sequence, payload);
            GaldeNoFrame.Write(_Stream, request);
          }
          answer = GaldeNoFrame.Read(_Stream);
          while (IsStreamed(answer, request)) {
            Action<GaldeNoFrame> streamed = Streamed;
            if (streamed != null) {
              streamed(answer);
            }
            if (request == null) {
              return answer;
            }
            answer = GaldeNoFrame.Read(_Stream);
          }

          if (request == null || answer.Kind != FrameKind.Answer || answer.Sequence != request.Sequence || answer.ServiceType != serviceType) {
            failure = new GaldeNoException(ResultCode.FrameError, "The answer does not belong to the request", null);
          }
        }
        catch (InvalidDataException e) {
          failure = new GaldeNoException(ResultCode.FrameError, e.Message, e);
        }
        catch (TimeoutException e) {
          failure = new GaldeNoException(ResultCode.Timeout, e.Message, e);
        }
        catch (IOException e) {
          // A socket time-out comes as an IOException over a SocketException.
          bool timedOut = e.InnerException is System.Net.Sockets.SocketException
                          && ((System.Net.Sockets.SocketException)e.InnerException).SocketErrorCode == System.Net.Sockets.SocketError.TimedOut;
          failure = new GaldeNoException(timedOut ? ResultCode.Timeout : ResultCode.ConnectionAborted, e.Message, e);
        }
        catch (Exception e) when (e is ObjectDisposedException || e is UnauthorizedAccessException || e is InvalidOperationException || e is System.Net.Sockets.SocketException || e is System.Security.Authentication.AuthenticationException) {
          failure = new GaldeNoException(ResultCode.ConnectionAborted, e.Message, e);
        }

        if (failure != null) {
          CloseLink();
          _Aborted = true;
        }
      }

      if (failure != null) {
        EventHandler<ResultEventArgs> handler = ConnectionAborted;
        if (handler != null) {
          handler(this, new ResultEventArgs(failure.Result));
        }
        throw failure;
      }
      return answer;
    }
  }
}
