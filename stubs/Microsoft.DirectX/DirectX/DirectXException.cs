// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the base of its exceptions; written from
// this project's callers (see README, stubs/).
using System;

namespace Microsoft.DirectX
{
    public class DirectXException : Exception
    {
        public DirectXException()
        {
        }

        public DirectXException(string message)
            : base(message)
        {
        }
    }
}
