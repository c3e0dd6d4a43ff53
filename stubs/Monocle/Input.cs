// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Monocle
{
    /// <summary>
    /// This frame's keyboard, mouse and gamepad, read once a frame by the engine.
    /// </summary>
    public static class MInput
    {
        public static MouseData Mouse = new MouseData();

        internal static KeyboardState Keyboard, PreviousKeyboard;
        internal static MouseState MouseState, PreviousMouseState;
        internal static GamePadState GamePad;

        private static List<VirtualInput> virtualInputs = new List<VirtualInput>();

        internal static void Register(VirtualInput input)
        {
            virtualInputs.Add(input);
        }

        internal static void Update()
        {
            PreviousKeyboard = Keyboard;
            Keyboard = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            PreviousMouseState = MouseState;
            MouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
            GamePad = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One);
            foreach (VirtualInput input in virtualInputs)
            {
                input.Update();
            }
        }

        internal static bool KeyPressed(Keys key)
        {
            return Keyboard.IsKeyDown(key) && !PreviousKeyboard.IsKeyDown(key);
        }

        /// <summary>
        /// The mouse in the game's coordinates, whatever the window's size.
        /// </summary>
        public class MouseData
        {
            public Vector2 Position
            {
                get
                {
                    Viewport viewport = Engine.Instance.GraphicsDevice.Viewport;
                    return new Vector2(MouseState.X * Engine.Width / (float)viewport.Width, MouseState.Y * Engine.Height / (float)viewport.Height);
                }
            }

            public float X
            {
                get { return Position.X; }
            }

            public float Y
            {
                get { return Position.Y; }
            }
        }
    }

    public abstract class VirtualInput
    {
        protected VirtualInput()
        {
            MInput.Register(this);
        }

        internal abstract void Update();
    }

    /// <summary>
    /// A button held by any of its keys, mouse buttons or gamepad buttons. A press stays Pressed
    /// for bufferTime seconds, or until ConsumeBuffer.
    /// </summary>
    public class VirtualButton : VirtualInput
    {
        public bool MouseLeft;
        public bool MouseRight;

        private Keys[] keys;
        private Buttons[] buttons;
        private float bufferTime;
        private float bufferCounter;
        private bool check, pressed;

        public VirtualButton(float bufferTime, Keys[] keys, params Buttons[] buttons)
        {
            this.bufferTime = bufferTime;
            this.keys = keys;
            this.buttons = buttons;
        }

        public bool Pressed
        {
            get { return pressed || bufferCounter > 0; }
        }

        public void ConsumeBuffer()
        {
            pressed = false;
            bufferCounter = 0;
        }

        internal override void Update()
        {
            bool last = check;
            check = (MouseLeft && MInput.MouseState.LeftButton == ButtonState.Pressed) || (MouseRight && MInput.MouseState.RightButton == ButtonState.Pressed);
            foreach (Keys key in keys)
            {
                check |= MInput.Keyboard.IsKeyDown(key);
            }
            foreach (Buttons button in buttons)
            {
                check |= MInput.GamePad.IsButtonDown(button);
            }

            bufferCounter -= Engine.DeltaTime;
            pressed = check && !last;
            if (pressed)
            {
                bufferCounter = bufferTime;
            }
        }
    }

    /// <summary>
    /// A direction from four sets of keys and a gamepad stick, at most 1 long.
    /// </summary>
    public class VirtualJoystick : VirtualInput
    {
        public Vector2 Value { get; private set; }

        private bool rightStick;
        private Keys[] left, right, up, down;

        public VirtualJoystick(bool rightStick, Keys[] left = null, Keys[] right = null, Keys[] up = null, Keys[] down = null)
        {
            this.rightStick = rightStick;
            this.left = left ?? new Keys[0];
            this.right = right ?? new Keys[0];
            this.up = up ?? new Keys[0];
            this.down = down ?? new Keys[0];
        }

        internal override void Update()
        {
            Vector2 value = new Vector2(Held(right) - Held(left), Held(down) - Held(up));
            if (value == Vector2.Zero)
            {
                value = rightStick ? MInput.GamePad.ThumbSticks.Right : MInput.GamePad.ThumbSticks.Left;
                value.Y = -value.Y;
                if (value.Length() < 0.2f)
                {
                    value = Vector2.Zero;
                }
            }
            Value = value.SafeNormalize(System.Math.Min(1, value.Length()));
        }

        private static int Held(Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                if (MInput.Keyboard.IsKeyDown(key))
                {
                    return 1;
                }
            }
            return 0;
        }
    }
}
