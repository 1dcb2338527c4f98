/*
 * Gives a raw Linux terminal device as a Stream through direct libc calls. Open opens the path,
 * makes its settings raw at the given speed code, discards input already waiting and wraps the
 * descriptor. Read waits with poll for up to ReadTimeout before a single read, and Write loops
 * until every byte is written; both retry when a signal interrupts them. The descriptor lives in
 * _Fd until Dispose closes it and sets it to -1, which also makes CanRead and CanWrite false and
 * makes CheckOpen throw. IsPseudoTerminal resolves a path's links and tests whether the result
 * lies under /dev/pts/.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace CALVAVO.GaldeNo
{
  ///<summary>
  /// A Linux terminal device opened directly and set raw (no echo, no line editing), for the
  /// serial ports Mono's SerialPort cannot open: a pseudo-terminal refuses the modem-line ioctl
  /// that SerialPort makes on opening (ENOTTY since Linux 5.13, which Mono 6.8 does not pass
  /// over). Reads wait at most ReadTimeout and then throw TimeoutException, as SerialPort's
  /// stream does.
  ///</summary>
  public sealed class UnixTerminalStream : Stream
  {
    private const int O_RDWR = 0x2;
    private const int O_NOCTTY = 0x100;
    private const int TCSANOW = 0;
    private const int TCIFLUSH = 0;
    private const short POLLIN = 0x1;
    private const int EINTR = 4;
    /// <summary>
    /// The termios structure is handled only as an opaque byte buffer passed between tcgetattr,
    /// cfmakeraw, cfsetspeed and tcsetattr, so its layout never has to be declared here.
    /// </summary>
    private const int TERMIOS_BUFFER_SIZE = 256;

    /// <summary>
    /// Mirrors C's struct pollfd: the descriptor, the events asked for and the events returned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd
    {
      public int fd;
      public short events;
      public short revents;
    }

    [DllImport("libc", SetLastError = true)]
    private static extern int open(string path, int flags);

    [DllImport("libc", SetLastError = true)]
    private static extern IntPtr realpath(string path, IntPtr resolved);

    [DllImport("libc")]
    private static extern void free(IntPtr pointer);

    [DllImport("libc", SetLastError = true)]
    private static extern int close(int fd);

    [DllImport("libc", SetLastError = true)]
    private static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);

    [DllImport("libc", SetLastError = true)]
    private static extern IntPtr write(int fd, byte[] buffer, UIntPtr count);

    [DllImport("libc", SetLastError = true)]
    private static extern int poll(ref PollFd fds, uint nfds, int timeout);

    [DllImport("libc", SetLastError = true)]
    private static extern int tcgetattr(int fd, byte[] termios);

    [DllImport("libc", SetLastError = true)]
    private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);

    [DllImport("libc")]
    private static extern void cfmakeraw(byte[] termios);

    [DllImport("libc", SetLastError = true)]
    private static extern int cfsetspeed(byte[] termios, uint speed);

    [DllImport("libc", SetLastError = true)]
    private static extern int tcflush(int fd, int queueSelector);

    private int _Fd;

    private UnixTerminalStream(int fd) {
      _Fd = fd;
      // Both start as Timeout.Infinite (-1), which poll treats as waiting without limit.
      ReadTimeout = System.Threading.Timeout.Infinite;
      WriteTimeout = System.Threading.Timeout.Infinite;
    }

    ///<summary>Whether the path (after its links) is a Linux pseudo-terminal, /dev/pts/N</summary>
    public static bool IsPseudoTerminal(string path) {
      // With a null buffer realpath allocates the result, which is copied into a managed string
      // and then released with free. A path that cannot be resolved, such as one that does not
      // exist, gives false.
      IntPtr resolved = realpath(path, IntPtr.Zero);
      if (resolved == IntPtr.Zero) {
        return false;
      }
      string target = Marshal.PtrToStringAnsi(resolved);
      free(resolved);
      return target.StartsWith("/dev/pts/", StringComparison.Ordinal);
    }

    ///<summary>Opens the terminal, sets it raw at the speed (a Linux B… code) and drops pending input</summary>
    public static UnixTerminalStream Open(string path, uint speedCode) {
      int fd = open(path, O_RDWR | O_NOCTTY);
      if (fd < 0) {
        throw Error("open " + path);
      }
      var termios = new byte[TERMIOS_BUFFER_SIZE];
      if (tcgetattr(fd, termios) != 0) {
        // The error text is built before close, since close may replace the last error code.
        IOException e = Error("tcgetattr " + path);
        close(fd);
        throw e;
      }
      cfmakeraw(termios);
      cfsetspeed(termios, speedCode);
      if (tcsetattr(fd, TCSANOW, termios) != 0) {
        IOException e = Error("tcsetattr " + path);
        close(fd);
        throw e;
      }
      // Drops bytes received but not yet read, so the first Read sees only data that arrives after
      // opening.
      tcflush(fd, TCIFLUSH);
      return new UnixTerminalStream(fd);
    }

    private static IOException Error(string what) {
      // Turns the last native error code into its message text through Win32Exception.
      return new IOException(what + ": " + new Win32Exception(Marshal.GetLastWin32Error()).Message);
    }

    public override bool CanRead {
      get {
        return _Fd >= 0;
      }
    }

    public override bool CanWrite {
      get {
        return _Fd >= 0;
      }
    }

    public override bool CanSeek {
      get {
        return false;
      }
    }

    public override bool CanTimeout {
      get {
        return true;
      }
    }

    public override int ReadTimeout { get; set; }

    public override int WriteTimeout { get; set; }

    public override int Read(byte[] buffer, int offset, int count) {
      CheckOpen();
      var pollFd = new PollFd { fd = _Fd, events = POLLIN };
      int ready;
      // poll is called again while a signal interrupts it; any other failure is thrown below.
      while ((ready = poll(ref pollFd, 1, ReadTimeout)) < 0 && Marshal.GetLastWin32Error() == EINTR) {
      }
      if (ready < 0) {
        throw Error("poll");
      }
      // Zero ready descriptors means ReadTimeout ran out.
      if (ready == 0) {
        throw (new TimeoutException("No data within " + ReadTimeout + " ms"));
      }
      // read fills a temporary array from its start, and the bytes are then copied to offset,
      // because the native call gets the array's first element. It may return fewer than count
      // bytes, and a result of 0 is passed on as end of stream.
      var temp = new byte[count];
      long received = (long)read(_Fd, temp, (UIntPtr)count);
      if (received < 0) {
        throw Error("read");
      }
      Array.Copy(temp, 0, buffer, offset, (int)received);
      return (int)received;
    }

    public override void Write(byte[] buffer, int offset, int count) {
      CheckOpen();
      int done = 0;
      while (done < count) {
        // The remaining bytes are copied to a fresh array on each pass because write also starts
        // at the array's first element; a partial write only advances done.
        var rest = new byte[count - done];
        Array.Copy(buffer, offset + done, rest, 0, rest.Length);
        long written = (long)write(_Fd, rest, (UIntPtr)rest.Length);
        if (written < 0) {
          // An interrupted write is retried with the same bytes.
          if (Marshal.GetLastWin32Error() == EINTR) {
            continue;
          }
          throw Error("write");
        }
        done += (int)written;
      }
    }

    public override void Flush() {
    }

    private void CheckOpen() {
      if (_Fd < 0) {
        throw (new ObjectDisposedException("UnixTerminalStream"));
      }
    }

    protected override void Dispose(bool disposing) {
      if (_Fd >= 0) {
        close(_Fd);
        // Marking the descriptor closed makes a second Dispose skip close.
        _Fd = -1;
      }
      base.Dispose(disposing);
    }

    public override long Length {
      get {
        throw (new NotSupportedException());
      }
    }

    public override long Position {
      get {
        throw (new NotSupportedException());
      }
      set {
        throw (new NotSupportedException());
      }
    }

    public override long Seek(long offset, SeekOrigin origin) {
      throw (new NotSupportedException());
    }

    public override void SetLength(long value) {
      throw (new NotSupportedException());
    }
  }
}
