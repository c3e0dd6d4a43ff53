/*
 * Logic that counts Update calls and fires callbacks at set counts, keeping its events sorted by
 * time along with the index of the next one to fire. Each Update advances Time by one and fires
 * every event now due, so several can fire in one call. After the last event, the type decides
 * whether it removes itself, restarts from zero, or resets and deactivates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XPunk.Core.Logics
{
    public class Timeline : Logic
    {
        private struct Event
        {
            public uint Time;
            public TimelineCallback Callback;

            public Event(uint time, TimelineCallback callback)
            {
                Time = time;
                Callback = callback;
            }
        }

        public TimelineTypes Type;
        public uint Time;

        private List<Event> events;
        private int eventNum;

        public Timeline(TimelineTypes type = TimelineTypes.Oneshot)
            : base(false)
        {
            Type = type;
            events = new List<Event>();
            Time = 0;
            eventNum = 0;
        }

        public void AddEvent(uint time, TimelineCallback callback)
        {
            events.Add(new Event(time, callback));
            // OrderBy is stable, so events with equal times fire in the order they were added.
            events = events.OrderBy(e => e.Time).ToList();
        }

        public override void Update()
        {
            // Time is raised before the check, so an event at time 3 fires on the third Update.
            Time++;

            while (eventNum < events.Count && Time >= events[eventNum].Time)
            {
                if (events[eventNum].Callback != null)
                {
                    events[eventNum].Callback();
                }
                eventNum++;

                // The end is handled right after the last event fires, so a looping timeline
                // restarts at time 0 without running any more updates first. Events at time 0 then
                // wait for the next Update.
                if (eventNum >= events.Count)
                {
                    ReachEnd();
                    break;
                }
            }
        }

        /// <summary>
        /// Rewinds to the time of the most recently fired event, or to 0 if none has fired;
        /// eventNum is left as it is, so the next event just waits longer.
        /// </summary>
        public void SeekBack()
        {
            if (eventNum == 0)
            {
                Time = 0;
                return;
            }

            Time = events[eventNum - 1].Time;
        }

        /// <summary>
        /// Jumps to the next pending event's time, so it fires on the next Update; this needs at
        /// least one pending event.
        /// </summary>
        public void SeekForward()
        {
            Time = events[eventNum].Time;
        }

        private void ReachEnd()
        {
            if (Type == TimelineTypes.Oneshot)
            {
                RemoveSelf();
            }
            else if (Type == TimelineTypes.Looping)
            {
                Time = 0;
                eventNum = 0;
            }
            else if (Type == TimelineTypes.Persist)
            {
                Time = 0;
                eventNum = 0;
                Active = false;
            }
        }

        public override string ToString()
        {
            string s = "Timeline: " + Time + ", " + Type.ToString();
            for (int i = 0; i < events.Count; i++)
            {
                s += "\n\t" + events[i].Time + "\t" + events[i].Callback?.Method.ToString();
            }
            return s;
        }
    }
}
