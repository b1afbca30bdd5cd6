using System;
using System.Threading;

namespace CALVINO.Core.Helpers
{
    /// <summary>
    /// Unique Guids that also grow with the time they were made.
    /// </summary>
    public static class SequentialGuid
    {
        private static long _lastTicks;

        public static Guid NewSequentialGuid()
        {
            // Random bytes first, then the time in the last 6 bytes; two calls in the same tick get
            // successive tick values.
            long ticks = DateTime.UtcNow.Ticks;
            long last;
            do
            {
                last = Interlocked.Read(ref _lastTicks);
                if (ticks <= last)
                    ticks = last + 1;
            }
            while (Interlocked.CompareExchange(ref _lastTicks, ticks, last) != last);

            byte[] bytes = Guid.NewGuid().ToByteArray();
            byte[] time = BitConverter.GetBytes(ticks);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(time);

            // The lowest 6 bytes of the tick count, most significant first.
            Array.Copy(time, 2, bytes, 10, 6);

            return new Guid(bytes);
        }
    }
}
