/*
 * Frame-count timer component that runs a callback when its count reaches zero. Each Update lowers
 * TimeLeft by one, and Start resets it to Duration and sets Active. After the callback fires, Type
 * decides what follows: Oneshot removes the timer from its entity, Looping restarts it, and any
 * other type resets TimeLeft and deactivates the timer.
 */
using System;

namespace XPunk.Core.Logics
{
    public class Timer : Logic
    {
        public TimerTypes Type;
        public uint Duration, TimeLeft;
        public TimerCallback Callback;

        /// <summary>
        /// By default the timer starts inactive, with TimeLeft already equal to Duration.
        /// </summary>
        public Timer(uint duration = 1, TimerCallback callback = null, TimerTypes type = TimerTypes.Oneshot, bool active = false)
            : base(active)
        {
            TimeLeft = Duration = duration;
            Callback = callback;
            Type = type;
        }

        public void Start()
        {
            TimeLeft = Duration;
            Active = true;
        }

        public override void Update()
        {
            // Counts Update calls, so a Duration of 3 fires on the third call. A Duration of 0
            // never fires, because TimeLeft is already zero.
            if (TimeLeft > 0)
            {
                TimeLeft --;

                // With no callback the timer just stops at zero; it is not reset, removed or
                // restarted.
                if (TimeLeft == 0 && Callback != null)
                {
                    Callback();
                    if (Type == TimerTypes.Oneshot)
                    {
                        RemoveSelf();
                    }
                    else if (Type == TimerTypes.Looping)
                    {
                        Start();
                    }
                    else
                    {
                        TimeLeft = Duration;
                        Active = false;
                    }
                }
            }
        }

        public override string ToString()
        {
            // Callback?.Method is null when there is no callback, and then it adds nothing to the
            // string.
            return "Timer: " + TimeLeft + " / " + Duration + ", " + Type + ", " + Callback?.Method.ToString();
        }
    }
}
