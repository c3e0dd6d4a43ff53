// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Monocle
{
    /// <summary>
    /// Runs an iterator one step a frame. Yielding a number waits that many seconds, 0 or null
    /// waits one frame, and an iterator runs to its end before this one goes on.
    /// </summary>
    public class Coroutine : Component
    {
        public bool RemoveOnComplete = true;

        private Stack<IEnumerator> enumerators = new Stack<IEnumerator>();
        private float waitTimer;

        public Coroutine(IEnumerator functionCall = null)
            : base(functionCall != null, false)
        {
            if (functionCall != null)
            {
                enumerators.Push(functionCall);
            }
        }

        public override void Update()
        {
            if (waitTimer > 0)
            {
                waitTimer -= Engine.DeltaTime;
                return;
            }
            if (enumerators.Count == 0)
            {
                Finish();
                return;
            }

            IEnumerator now = enumerators.Peek();
            bool more = now.MoveNext();
            // The step itself may have replaced or cancelled this coroutine.
            if (enumerators.Count == 0 || enumerators.Peek() != now)
            {
                return;
            }

            if (!more)
            {
                enumerators.Pop();
                if (enumerators.Count == 0)
                {
                    Finish();
                }
            }
            else if (now.Current is IEnumerator)
            {
                enumerators.Push((IEnumerator)now.Current);
            }
            else if (now.Current is float)
            {
                waitTimer = (float)now.Current;
            }
            else if (now.Current is int)
            {
                waitTimer = (int)now.Current;
            }
        }

        public void Replace(IEnumerator functionCall)
        {
            enumerators.Clear();
            enumerators.Push(functionCall);
            waitTimer = 0;
            Active = true;
        }

        internal void Cancel()
        {
            enumerators.Clear();
            waitTimer = 0;
            Active = false;
        }

        private void Finish()
        {
            Active = false;
            if (RemoveOnComplete)
            {
                RemoveSelf();
            }
        }
    }

    public delegate float Easer(float t);

    /// <summary>
    /// Goes from 0 to 1 over its duration in scaled seconds, through an easer.
    /// </summary>
    public class Tween : Component
    {
        public enum TweenMode
        {
            Oneshot
        }

        public Action<Tween> OnUpdate;
        public Action<Tween> OnComplete;

        private Easer easer;
        private float duration;
        private float timeLeft;
        private bool started;

        private Tween(Easer easer, float duration)
            : base(false, false)
        {
            this.easer = easer;
            this.duration = duration;
        }

        /// <summary>
        /// A tween made with start false starts when it is added to an entity. A finished Oneshot
        /// removes itself.
        /// </summary>
        public static Tween Create(TweenMode mode, Easer easer = null, float duration = 1f, bool start = false)
        {
            Tween tween = new Tween(easer, duration);
            if (start)
            {
                tween.Start();
            }
            return tween;
        }

        public float Eased { get; private set; }

        public float Inverted
        {
            get { return 1 - Eased; }
        }

        public override void Added(Entity entity)
        {
            base.Added(entity);
            if (!started)
            {
                Start();
            }
        }

        private void Start()
        {
            started = true;
            timeLeft = duration;
            Eased = easer == null ? 0 : easer(0);
            Active = true;
        }

        public override void Update()
        {
            timeLeft -= Engine.DeltaTime;
            float percent = Math.Min(1, Math.Max(0, 1 - timeLeft / duration));
            Eased = easer == null ? percent : easer(percent);
            if (OnUpdate != null)
            {
                OnUpdate(this);
            }

            if (timeLeft <= 0)
            {
                Active = false;
                if (OnComplete != null)
                {
                    OnComplete(this);
                }
                RemoveSelf();
            }
        }

        /// <summary>
        /// For a coroutine to yield: runs until the tween has finished.
        /// </summary>
        public IEnumerator Wait()
        {
            while (Active)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Calls an action once after a time, then removes itself.
    /// </summary>
    public class Alarm : Component
    {
        public enum AlarmMode
        {
            Oneshot
        }

        private Action onComplete;
        private float timeLeft;

        private Alarm(float duration, Action onComplete)
            : base(true, false)
        {
            timeLeft = duration;
            this.onComplete = onComplete;
        }

        public static Alarm Set(Entity entity, float duration, Action onComplete, AlarmMode mode = AlarmMode.Oneshot)
        {
            Alarm alarm = new Alarm(duration, onComplete);
            entity.Add(alarm);
            return alarm;
        }

        public override void Update()
        {
            timeLeft -= Engine.DeltaTime;
            if (timeLeft <= 0)
            {
                RemoveSelf();
                onComplete();
            }
        }
    }

    /// <summary>
    /// A wave of the given frequency that dies away over its duration once started; Value is 0
    /// at rest.
    /// </summary>
    public class Wiggler : Component
    {
        public float Value { get; private set; }

        private float duration;
        private float frequency;
        private Action<float> onChange;
        private Action onFinish;
        private bool removeSelfOnFinish;
        private float counter;

        private Wiggler()
            : base(false, false)
        {
        }

        public static Wiggler Create(float duration, float frequency, Action<float> onChange = null, Action onFinish = null, bool start = false, bool removeSelfOnFinish = false)
        {
            Wiggler wiggler = new Wiggler();
            wiggler.duration = duration;
            wiggler.frequency = frequency;
            wiggler.onChange = onChange;
            wiggler.onFinish = onFinish;
            wiggler.removeSelfOnFinish = removeSelfOnFinish;
            if (start)
            {
                wiggler.Start();
            }
            return wiggler;
        }

        public void Start()
        {
            counter = 1;
            Active = true;
        }

        public override void Update()
        {
            counter -= Engine.DeltaTime / duration;
            if (counter <= 0)
            {
                counter = 0;
                Value = 0;
                Active = false;
            }
            else
            {
                Value = (float)Math.Sin((1 - counter) * duration * frequency * MathHelper.TwoPi) * counter;
            }

            if (onChange != null)
            {
                onChange(Value);
            }
            if (!Active)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                if (removeSelfOnFinish)
                {
                    RemoveSelf();
                }
            }
        }
    }

    /// <summary>
    /// A sine of the given frequency in cycles per second, times Rate.
    /// </summary>
    public class SineWave : Component
    {
        public float Rate = 1;

        private float frequency;
        private float offset;
        private float counter;

        public SineWave(float frequency, float offset = 0)
            : base(true, false)
        {
            this.frequency = frequency;
            this.offset = offset;
            counter = offset;
        }

        public float Value
        {
            get { return (float)Math.Sin(counter); }
        }

        public float ValueOverTwo
        {
            get { return (float)Math.Sin(counter / 2); }
        }

        public void Randomize()
        {
            counter = Calc.NextFloat(Calc.Random, MathHelper.TwoPi * 2);
        }

        public void Restart()
        {
            counter = offset;
        }

        public override void Update()
        {
            counter += MathHelper.TwoPi * frequency * Rate * Engine.DeltaTime;
        }
    }

    /// <summary>
    /// Numbered states, each with an Update that returns the next state and optional Begin, End
    /// and Coroutine. A state with none of them holds still.
    /// </summary>
    public class StateMachine : Component
    {
        private Func<int>[] updates;
        private Action[] begins;
        private Action[] ends;
        private Func<IEnumerator>[] coroutines;
        private Coroutine coroutine = new Coroutine();
        private int state;

        public StateMachine(int maxStates = 10)
            : base(true, false)
        {
            updates = new Func<int>[maxStates];
            begins = new Action[maxStates];
            ends = new Action[maxStates];
            coroutines = new Func<IEnumerator>[maxStates];
            coroutine.RemoveOnComplete = false;
        }

        /// <summary>
        /// Setting a new state runs the old state's End, then the new one's Begin, and starts its
        /// coroutine.
        /// </summary>
        public int State
        {
            get { return state; }
            set
            {
                if (value == state)
                {
                    return;
                }
                int old = state;
                state = value;
                if (ends[old] != null)
                {
                    ends[old]();
                }
                if (begins[state] != null)
                {
                    begins[state]();
                }
                if (coroutines[state] != null)
                {
                    coroutine.Replace(coroutines[state]());
                }
                else
                {
                    coroutine.Cancel();
                }
            }
        }

        /// <summary>
        /// Binds owner's methods named name + "Update", "Begin", "End" and "Coroutine", where
        /// they exist, to state index.
        /// </summary>
        public void ReflectState(object owner, int index, string name)
        {
            Func<string, MethodInfo> find = suffix => owner.GetType().GetMethod(name + suffix, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            MethodInfo update = find("Update"), begin = find("Begin"), end = find("End"), routine = find("Coroutine");
            updates[index] = update == null ? null : (Func<int>)(() => (int)update.Invoke(owner, null));
            begins[index] = begin == null ? null : (Action)(() => begin.Invoke(owner, null));
            ends[index] = end == null ? null : (Action)(() => end.Invoke(owner, null));
            coroutines[index] = routine == null ? null : (Func<IEnumerator>)(() => (IEnumerator)routine.Invoke(owner, null));
        }

        public override void Update()
        {
            if (updates[state] != null)
            {
                State = updates[state]();
            }
            if (coroutine.Active)
            {
                coroutine.Update();
            }
        }
    }

    /// <summary>
    /// Frames cut from a subtexture in a grid, played as animations by id, drawn at the entity.
    /// </summary>
    public class Sprite<T> : Component
    {
        public float Rotation;
        public Vector2 Origin;
        public bool Finished { get; private set; }

        private class Animation
        {
            public float Delay;
            public bool Loop;
            public int[] Frames;
        }

        private List<Subtexture> frames = new List<Subtexture>();
        private Dictionary<T, Animation> animations = new Dictionary<T, Animation>();
        private Animation current;
        private int frameIndex;
        private float timer;
        private int frameWidth, frameHeight;

        /// <summary>
        /// Frames are numbered row by row; frameSep is the gap between them.
        /// </summary>
        public Sprite(Subtexture texture, int frameWidth, int frameHeight, int frameSep = 0)
            : base(true, true)
        {
            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
            for (int y = 0; y + frameHeight <= texture.Rect.Height; y += frameHeight + frameSep)
            {
                for (int x = 0; x + frameWidth <= texture.Rect.Width; x += frameWidth + frameSep)
                {
                    frames.Add(new Subtexture(texture, x, y, frameWidth, frameHeight));
                }
            }
        }

        public void Add(T id, float delay, bool loop, params int[] frames)
        {
            animations[id] = new Animation { Delay = delay, Loop = loop, Frames = frames };
        }

        public void Play(T id, bool restart = false)
        {
            Animation animation = animations[id];
            if (restart || animation != current)
            {
                current = animation;
                frameIndex = 0;
                timer = 0;
                Finished = false;
            }
        }

        public void CenterOrigin()
        {
            Origin = new Vector2(frameWidth / 2f, frameHeight / 2f);
        }

        public override void Update()
        {
            if (current == null || Finished)
            {
                return;
            }
            timer += Engine.DeltaTime;
            while (current.Delay > 0 && timer >= current.Delay && !Finished)
            {
                timer -= current.Delay;
                if (frameIndex + 1 < current.Frames.Length)
                {
                    frameIndex++;
                }
                else if (current.Loop)
                {
                    frameIndex = 0;
                }
                else
                {
                    Finished = true;
                }
            }
        }

        public override void Render()
        {
            if (current != null)
            {
                // This stub always draws in white at scale 1 with no flip, at the entity's
                // position; Monocle's sprites also apply their own offset, Color, Scale and
                // Effects.
                Draw.Texture(frames[current.Frames[frameIndex]], Entity.Position, Color.White, Origin, 1f, Rotation);
            }
        }
    }
}
