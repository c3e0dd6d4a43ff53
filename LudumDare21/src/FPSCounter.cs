/*
 * Frame-rate meter: each Update stores the tick gap since the previous Update in a sliding window
 * of ten, FPS averages that window, and an optional looping timer prints the result to the
 * console.
 */
using System;
using XPunk.Core;
using XPunk.Core.Logics;

namespace LudumDare21
{
    public class FPSCounter : Entity
    {
        private const int SAMPLE_SIZE = 10;

        private long previous;
        private long[] ticks;

        public FPSCounter(uint? outputInterval = 60)
            : base(0, 0, true, false, false)
        {
            previous = DateTime.Now.Ticks;
            ticks = new long[SAMPLE_SIZE];

            if (outputInterval.HasValue)
            {
                this.Add(new Timer(outputInterval.Value, OutputFPS, TimerTypes.Looping, true));
            }
        }

        public override void Update()
        {
            base.Update();

            // Shifts older gaps toward index 0 so the newest always lands in the last slot.
            for (int i = 1; i < SAMPLE_SIZE; i++)
            {
                ticks[i - 1] = ticks[i];
            }

            ticks[SAMPLE_SIZE - 1] = DateTime.Now.Ticks - previous;
            previous = DateTime.Now.Ticks;
        }

        public float FPS
        {
            get
            {
                long sum = 0;
                for (int i = 0; i < SAMPLE_SIZE; i++)
                {
                    sum += ticks[i];
                }

                // Ticks are 100 ns, so gaps of 166,667 give 10,000,000 / 166,667 ≈ 60; before ten
                // updates the zero slots shrink the mean and raise the figure, and an all-zero
                // window divides to float infinity.
                return TimeSpan.TicksPerSecond / (sum / (float)SAMPLE_SIZE);
            }
        }

        public void OutputFPS()
        {
            Console.WriteLine(FPS.ToString("F") + " fps");
        }
    }
}
