// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CALVAVO.GaldeNo;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>
    /// The controller's serial (USB) port: a Linux pseudo-terminal whose master side the stand-in
    /// reads and writes, with a symbolic link to its slave side where the program's listener looks
    /// for serial ports (e.g. /dev/ttyACM90). The slave is set raw, so bytes pass unchanged.
    /// Reading returns 0 while no program has the slave open (the link is lost).
    /// </summary>
    internal sealed class PseudoTerminal : Stream
    {
        #region Native

        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const int TCIFLUSH = 0;
        private const int EINTR = 4;
        private const int EIO = 5;

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buffer, UIntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern int tcflush(int fd, int queue);

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlink(string path);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, UIntPtr size);

        #endregion

        #region Private Members

        private readonly int _master;
        private readonly string _linkPath;

        private static IOException Failure(string what)
        {
            return new IOException(what + " failed (errno " + Marshal.GetLastWin32Error() + ")");
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Opens a pseudo-terminal and links linkPath to its slave; an old symbolic link at that
        /// path is replaced, anything else there is left and refused.
        /// </summary>
        public PseudoTerminal(string linkPath)
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0)
            {
                throw Failure("posix_openpt");
            }
            if (grantpt(_master) != 0 || unlockpt(_master) != 0)
            {
                throw Failure("grantpt/unlockpt");
            }
            SlavePath = Marshal.PtrToStringAnsi(ptsname(_master));
            UnixTerminalStream.Open(SlavePath, SerialPortInstance.LINUX_B115200).Dispose();

            if ((long)readlink(linkPath, new byte[1], (UIntPtr)1) >= 0)
            {
                unlink(linkPath);
            }
            if (symlink(SlavePath, linkPath) != 0)
            {
                throw Failure("Linking " + linkPath + " to " + SlavePath);
            }
            _linkPath = linkPath;
        }

        #endregion

        #region Public Members

        /// <summary>The slave side, e.g. /dev/pts/3.</summary>
        public string SlavePath { get; private set; }

        /// <summary>Removes the link (the pseudo-terminal ends with the process).</summary>
        public void RemoveLink()
        {
            unlink(_linkPath);
        }

        /// <summary>Drops what was received and not read yet (the rest of a broken frame).</summary>
        public void DiscardInput()
        {
            Thread.Sleep(100);
            tcflush(_master, TCIFLUSH);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var chunk = new byte[count];
            while (true)
            {
                long read = (long)PseudoTerminal.read(_master, chunk, (UIntPtr)count);
                if (read >= 0)
                {
                    Array.Copy(chunk, 0, buffer, offset, (int)read);
                    return (int)read;
                }
                int error = Marshal.GetLastWin32Error();
                if (error == EIO)
                {
                    return 0;
                }
                if (error != EINTR)
                {
                    throw new IOException("read failed (errno " + error + ")");
                }
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var chunk = new byte[count];
                Array.Copy(buffer, offset, chunk, 0, count);
                long written = (long)PseudoTerminal.write(_master, chunk, (UIntPtr)count);
                if (written < 0)
                {
                    int error = Marshal.GetLastWin32Error();
                    if (error != EINTR)
                    {
                        throw new IOException("write failed (errno " + error + ")");
                    }
                    continue;
                }
                offset += (int)written;
                count -= (int)written;
            }
        }

        public override void Flush()
        {
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
