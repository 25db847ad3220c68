// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): a stream over pinned memory (locked surface
// bits or a saved image) with its raw address; written from this project's callers (see README,
// stubs/).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
    /// <summary>
    /// Reads and writes a block of memory that stays put while the stream is open. A stream made
    /// over its own array releases the pin on Dispose; one over a locked surface leaves that to
    /// UnlockRectangle.
    /// </summary>
    public unsafe class GraphicsStream : Stream
    {
        private readonly UnmanagedMemoryStream memory;
        private GCHandle ownPin;
        private readonly byte* start;

        internal GraphicsStream(byte* data, long length, bool writable)
        {
            start = data;
            memory = new UnmanagedMemoryStream(data, length, length, writable ? FileAccess.ReadWrite : FileAccess.Read);
        }

        internal GraphicsStream(byte[] data)
        {
            ownPin = GCHandle.Alloc(data, GCHandleType.Pinned);
            start = (byte*)ownPin.AddrOfPinnedObject();
            memory = new UnmanagedMemoryStream(start, data.Length, data.Length, FileAccess.ReadWrite);
        }

        /// <summary>
        /// Address of the first byte of the block.
        /// </summary>
        public void* InternalDataPointer
        {
            get { return start; }
        }

        public override bool CanRead { get { return memory.CanRead; } }
        public override bool CanSeek { get { return memory.CanSeek; } }
        public override bool CanWrite { get { return memory.CanWrite; } }
        public override long Length { get { return memory.Length; } }

        public override long Position
        {
            get { return memory.Position; }
            set { memory.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return memory.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            memory.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return memory.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) memory.Dispose();
            if (ownPin.IsAllocated) ownPin.Free();
            base.Dispose(disposing);
        }
    }
}
