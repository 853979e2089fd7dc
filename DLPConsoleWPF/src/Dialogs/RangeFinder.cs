/*
 * Both ends become 32-bit numbers held in a long, so counting and stepping are plain integer
 * arithmetic. Both public methods go through TryGetBounds, so a null, IPv6 or reversed end gives a
 * count of 0 and no addresses. Addresses are yielded lazily, one new IPAddress at a time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// The IPv4 addresses from a first to a last address, both included. A range that runs
    /// backwards, or that is not IPv4 at both ends, holds no address.
    /// </summary>
    public class RangeFinder
    {
        public uint CountIPRange(IPAddress start, IPAddress end)
        {
            long first, last;
            if (!TryGetBounds(start, end, out first, out last))
                return 0;
            // With first 5 and last 14 the count is 10. The whole IPv4 space, 2^32 addresses, is
            // the only range clamped, to uint.MaxValue.
            return (uint)Math.Min(last - first + 1, uint.MaxValue);
        }

        public IEnumerable<IPAddress> GetIPRangeAddr(IPAddress start, IPAddress end)
        {
            long first, last;
            if (!TryGetBounds(start, end, out first, out last))
                yield break;
            // The counter is a long, so stepping past 4294967295 cannot wrap around.
            for (long i = first; i <= last; i++)
            {
                // The octets are extracted most significant first, the network order the
                // byte-array constructor expects.
                yield return new IPAddress(new[] { (byte)(i >> 24), (byte)(i >> 16), (byte)(i >> 8), (byte)i });
            }
        }

        private static bool TryGetBounds(IPAddress start, IPAddress end, out long first, out long last)
        {
            first = last = 0;
            if (start == null || end == null ||
                start.AddressFamily != AddressFamily.InterNetwork || end.AddressFamily != AddressFamily.InterNetwork)
                return false;
            first = ToNumber(start);
            last = ToNumber(end);
            return first <= last;
        }

        private static long ToNumber(IPAddress address)
        {
            var b = address.GetAddressBytes();
            // Each byte is widened before shifting, so a first octet of 128 or more does not turn
            // the value negative as an int would.
            return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
        }
    }
}
