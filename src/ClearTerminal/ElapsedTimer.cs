using System;
using System.Runtime.InteropServices;

namespace ClearTerminal
{
    /// <summary>
    /// Measures elapsed time with the high-resolution performance counter.
    /// </summary>
    public class ElapsedTimer  
    {
        [DllImport("kernel32.dll")]
        private static extern int QueryPerformanceCounter(ref long val);
        [DllImport("kernel32.dll")]
        private static extern int QueryPerformanceFrequency(ref long freq);

        private long startTime;
        private long freq;
        private bool useCompatibleTimer = false;
        
        public ElapsedTimer()
        {
            freq = GetFrequency();
            Reset();
        }
            
        public void Reset() 
        {
            startTime = GetTicks();
        }

        public long ElapsedMicroseconds
        {
            // Ticks are converted through double. For example, 3,000,000 ticks at 10,000,000 per
            // second is 0.3 s, or 300,000 µs.
            get   { return (long) ( ( GetTicks() - startTime ) / (double) freq * 1000000.0); }
        }

        public long ElapsedMilliseconds
        {
            get   { return (long) ( ( GetTicks() - startTime ) / (double) freq * 1000.0); }
        }

        public long ElapsedNanoseconds
        {
            get   { return (long) ( ( GetTicks() - startTime ) / (double) freq * 1000000000.0); }
        }

        private long GetTicks() 
        {
            long i = 0;
        
            if( useCompatibleTimer )
            {
                return Environment.TickCount;
            }

            // A zero return means the counter failed. The timer then switches to
            // Environment.TickCount and sets freq to 1000, so the same formulas yield
            // milliseconds.
            if( QueryPerformanceCounter( ref i ) == 0 ) {
                // Hardware is not supported, so stick with Environment.TickCount instead
                useCompatibleTimer = true;
                freq = 1000;        // ms for Environment.TickCount
                // Cannot loop, because the flag set above sends the retry straight to TickCount.
                return GetTicks();
            }

            return i;
        }

        private long GetFrequency() 
        {
            long i = 0;
            // Without kernel32 (Mono on Linux) the call throws, i stays 0 and the fallback is used.
            try { QueryPerformanceFrequency( ref i ); } catch (Exception) { }
            if( i == 0 ) {
                // Hardware is not supported, so stick with Environment.TickCount instead
 			   useCompatibleTimer = true;
               return 1000;        // ms for Environment.TickCount
            }
            return i;
        }

        /// <summary>
        /// This is 1000 once the TickCount fallback is in use.
        /// </summary>
        public long TicksPerSecond
        {
            get { return freq; }
        }
    }
}
