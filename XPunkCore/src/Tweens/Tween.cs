/*
 * Frame-based interpolation run from a static registry. A tween has to be registered with Add, and
 * Engine calls the internal Update once per frame to tick every live entry. Tick turns the frame
 * counter, delay and duration into a percent from 0 to 1 and applies the optional ease. It then
 * reports through the update callback, and at the end of a pass it runs the complete callback and
 * either repeats or clears itself. Clear only nulls the list slot and sets removed, and the nulls
 * are dropped after the tick loop, so callbacks can clear tweens without upsetting the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XPunk.Core.Tweens
{
    public class Tween
    {
        static List<Tween> tweens = new List<Tween>();
        static bool removed; // if a Tween was recently removed

        public delegate void TweenComplete();
        public delegate float TweenEase(float t);
        public delegate void TweenUpdate(Tween t);

        #region Properties

        /// <summary>
        /// Interpolation percentage.
        /// </summary>
        public float Percent
        {
            get { return percent; }
        }

        /// <summary>
        /// Eased interpolation value.
        /// </summary>
        public float Value
        {
            get { return value; }
        }

        #endregion
        #region Adding/Removing

        /// <summary>
        /// Adds this Tween.
        /// </summary>
        /// <param name="t">Tween to add.</param>
        public static Tween Add(Tween t)
        {
            // There is no duplicate check, so adding the same tween twice makes it tick twice per
            // frame.
            tweens.Add(t);
            // Returns its argument, so a tween can be created, registered and stored in one
            // expression.
            return t;
        }

        /// <summary>
        /// Removes all tweens.
        /// </summary>
        public static void ClearAll()
        {
            tweens.Clear();
        }

        /// <summary>
        /// Removes tweens with specified target.
        /// </summary>
        public static void ClearOnTarget(object target)
        {
            // Targets are compared by reference; slots nulled by Clear are skipped.
            tweens.RemoveAll(t => t != null && t.target == target);
        }

        #endregion
        #region Constructor

        /// <summary>
        /// times counts passes, with -1 meaning endless. delay is counted in frames before every
        /// pass, because Tick resets the timer to zero on each repeat.
        /// </summary>
        public Tween(object target, int duration, TweenComplete complete = null, TweenUpdate update = null, TweenEase ease = null, int delay = 0, int times = 1, bool yoyo = false)
        {
            // Copy Values
            this.target = target;
            this.duration = duration;
            this.ease = ease;
            this.update = update;
            this.complete = complete;
            this.delay = delay;
            this.times = times;
            this.yoyo = yoyo;
        }

        public Tween(object target, int duration, TweenComplete complete = null)
            : this(target, duration, complete, null, null, 0, 1, false)
        {
        }
        #endregion

        object target;
        int duration;

        TweenEase ease;
        TweenUpdate update;
        TweenComplete complete;

        int times;
        bool yoyo;
        int delay;

        int timer;

        /// <summary>
        /// Interpolation percentage.
        /// </summary>
        float percent;

        /// <summary>
        /// Eased interpolation value.
        /// </summary>
        float value;

        bool invert;

        internal static void Update()
        {
            // The count is read on every iteration, so a tween added by a callback during this
            // loop is ticked in the same frame.
            for (int i = 0; i < tweens.Count; i++)
            {
                if (tweens[i] != null) tweens[i].Tick();
            }

            if (removed)
            {
                // Drops the slots nulled by Clear once the loop is over.
                tweens.RemoveAll(t => (t == null));
            }
        }

        public void Tick()
        {
            timer++;

            // Example with duration 10 and delay 5: percent is 0 for ticks 1 to 5, 0.5 at tick 10
            // and 1 at tick 15, when the pass completes.
            percent = Math.Max(0, timer - delay) / (float)duration;
            // On a yoyo return pass the same progress runs from 1 back to 0.
            if (invert) percent = 1 - percent;

            value = ease != null ? ease(percent) : percent;

            if (update != null) update(this);

            if (timer >= duration + delay)
            {
                if (complete != null) complete();

                // A times value of -1 is never decremented, so each pass restarts and flips
                // direction if yoyo is set.
                if (times != -1)
                {
                    times--;

                    if (times > 0)
                    {
                        // With yoyo and times 2, the tween runs 0 to 1, then 1 to 0, and then
                        // clears.
                        if (yoyo) invert = !invert;
                        timer = 0;
                    }
                    else
                    {
                        Clear();
                    }
                }
                else
                {
                    if (yoyo) invert = !invert;
                    timer = 0;
                }
            }
        }

        public void Clear()
        {
            // A tween already cleared, as by its own complete callback, is no longer in the list.
            int index = tweens.FindIndex(t => t == this);
            if (index >= 0)
            {
                // Nulling the slot instead of removing it keeps the indices in Update's loop
                // valid.
                tweens[index] = null;
                removed = true;
            }
        }

        public override string ToString()
        {
            return "Tween: " + Percent.ToString("F") + ", " + Value.ToString("F");
        }
    }
}
