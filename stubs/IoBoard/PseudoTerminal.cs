// Device stand-in for the VRI I/O board and its radio mesh (see README, stubs/): the pseudo-terminal
// pair the board stand-in answers on, written from this project's callers (IoBoardController,
// SerialPortManager). Not the board's own code.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace IoBoard
{
    /// <summary>
    /// A pseudo-terminal pair made through libc. The controller opens the slave (by its /dev/pts
    /// path or by a link to it, which SerialPortManager opens raw); the stand-in reads and writes
    /// the master. The slave is also held open here, in raw mode, so the master never reads a
    /// hang-up while the controller has the port closed.
    /// </summary>
    public class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);
        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)]
        private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)]
        private static extern int poll(ref PollFd fds, uint count, int timeout);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);
        [DllImport("libc", SetLastError = true)]
        private static extern int unlink(string path);

        private int master = -1;
        private int slave = -1;
        private string linkPath = null;
        private object writeLock = new object();

        public PseudoTerminal()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw Error("posix_openpt");
            }
            SlavePath = Marshal.PtrToStringAnsi(ptsname(master));

            slave = open(SlavePath, O_RDWR | O_NOCTTY);
            if (slave < 0)
            {
                throw Error("open " + SlavePath);
            }
            byte[] termios = new byte[256];
            if (tcgetattr(slave, termios) == 0)
            {
                cfmakeraw(termios);
                tcsetattr(slave, 0 /*TCSANOW*/, termios);
            }
        }

        /// <summary>
        /// /dev/pts/N.
        /// </summary>
        public string SlavePath { get; private set; }

        /// <summary>
        /// Makes path a symbolic link to the slave. A link already there (left by an earlier run) is
        /// replaced; anything else (a real device, a file) is left alone and refused.
        /// </summary>
        public void Link(string path)
        {
            if (readlink(path, new byte[4096], (IntPtr)4096).ToInt64() >= 0)
            {
                unlink(path);
            }
            else if (File.Exists(path) || Directory.Exists(path))
            {
                throw new IOException(path + " exists and is not a link: choose another port");
            }

            string dir = Path.GetDirectoryName(path);
            if (dir != "" && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (symlink(SlavePath, path) != 0)
            {
                throw Error("symlink " + path);
            }
            linkPath = path;
        }

        /// <summary>
        /// Bytes the controller wrote, waiting up to timeout ms; 0 when none came.
        /// </summary>
        public int Read(byte[] buffer, int timeout)
        {
            PollFd p = new PollFd();
            p.fd = master;
            p.events = POLLIN;
            int ready = poll(ref p, 1, timeout);
            // EINTR: a signal (Mono's garbage collector) ended the wait early.
            if (ready < 0 && Marshal.GetLastWin32Error() != 4)
            {
                throw Error("poll");
            }
            if (ready <= 0)
            {
                return 0;
            }

            long n = (long)read(master, buffer, (IntPtr)buffer.Length);
            if (n < 0)
            {
                throw Error("read");
            }
            return (int)n;
        }

        public void Write(byte[] data)
        {
            lock (writeLock)
            {
                int done = 0;
                while (done < data.Length)
                {
                    byte[] part = new byte[data.Length - done];
                    Array.Copy(data, done, part, 0, part.Length);
                    long n = (long)write(master, part, (IntPtr)part.Length);
                    if (n < 0)
                    {
                        throw Error("write");
                    }
                    done += (int)n;
                }
            }
        }

        public void Dispose()
        {
            if (linkPath != null)
            {
                unlink(linkPath);
                linkPath = null;
            }
            if (slave >= 0)
            {
                close(slave);
                slave = -1;
            }
            if (master >= 0)
            {
                close(master);
                master = -1;
            }
        }

        private static IOException Error(string call)
        {
            return new IOException(call + " failed, errno " + Marshal.GetLastWin32Error());
        }
    }
}
