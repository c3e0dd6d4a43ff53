/*
 * Polls the keyboard, the first gamepad and the mouse on each Update and keeps current and
 * previous states, so callers can ask whether something is held, just pressed or just released.
 * Named actions are bound with DefineKey to one or more keys; an action is on if any of its keys
 * is down, and six fixed names also read the gamepad. When TrackString is set, newly pressed
 * letters, digits, space and backspace edit KeyboardString. Queries read what the last Update
 * stored, and pressed or released results compare it with the Update before.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core
{
    public class Input
    {
        /// <summary>
        /// Keyboard state from the previous Update, used only to find keys newly pressed for string
        /// tracking.
        /// </summary>
        private KeyboardState oldState;

        /// <summary>
        /// keys, current and previous share the same action names, and DefineKey adds a name to all
        /// three together.
        /// </summary>
        private Dictionary<string, List<Keys>> keys;
        private Dictionary<string, bool> current;
        private Dictionary<string, bool> previous;

        public bool TrackString;
        public string KeyboardString;

        private MouseState mousePrevious;
        private MouseState mouseCurrent;

        public Input()
        {
            oldState = Keyboard.GetState();
            keys = new Dictionary<string, List<Keys>>();
            current = new Dictionary<string,bool>();
            previous = new Dictionary<string, bool>();

            mouseCurrent = mousePrevious = Mouse.GetState();
        }

        public void Update()
        {
            // Only player one's gamepad is read.
            GamePadState gp = GamePad.GetState(PlayerIndex.One);
            KeyboardState kb = Keyboard.GetState();

            foreach(KeyValuePair<string, List<Keys>> kv in keys)
            {
                // Shifting current into previous before recomputing is what lets KeyPressed and
                // KeyReleased see one-frame edges.
                previous[kv.Key] = current[kv.Key];
                foreach(Keys k in kv.Value)
                {
                    // Reset for each key, so the action stays true only when the loop breaks on a
                    // key that is down.
                    current[kv.Key] = false;

                    if (kb.IsKeyDown(k))
                    {
                        current[kv.Key] = true;
                        break;
                    }
                }

                // The gamepad is consulted only when no key already set the action, and only for
                // the names A, B, Left, Right, Up and Down; any other action is keyboard only. B
                // also accepts X or the right trigger past 0.2.
                if (gp.IsConnected && !current[kv.Key])
                {
                    if(kv.Key.CompareTo("A") == 0)
                    {
                        if (gp.Buttons.A == ButtonState.Pressed)
                        {
                            current[kv.Key] = true;
                        }
                    }
                    else if (kv.Key.CompareTo("B") == 0)
                    {
                        if (gp.Buttons.B == ButtonState.Pressed || gp.Buttons.X == ButtonState.Pressed || gp.Triggers.Right > 0.2f)
                        {
                            current[kv.Key] = true;
                        }
                    }
                    else if(kv.Key == "Left")
                    {
                        if (gp.DPad.Left == ButtonState.Pressed || gp.ThumbSticks.Left.X <= -0.2f)
                        {
                            current[kv.Key] = true;
                        }
                    }
                    else if(kv.Key == "Right")
                    {
                        if (gp.DPad.Right == ButtonState.Pressed || gp.ThumbSticks.Left.X >= 0.2f)
                        {
                            current[kv.Key] = true;
                        }
                    }
                    else if(kv.Key == "Up")
                    {
                        if (gp.DPad.Up == ButtonState.Pressed || gp.ThumbSticks.Left.Y >= 0.2f)
                        {
                            current[kv.Key] = true;
                        }
                    }
                    else if(kv.Key == "Down")
                    {
                        // Down needs the stick at -0.8, while the other three directions trigger
                        // at 0.2 in their direction.
                        if (gp.DPad.Down == ButtonState.Pressed || gp.ThumbSticks.Left.Y <= -0.8f)
                        {
                            current[kv.Key] = true;
                        }
                    }
                }
            }

            if (TrackString)
            {
                Keys[] pressed = kb.GetPressedKeys();
                foreach (Keys k in pressed)
                {
                    // Only keys that were up on the previous Update count, so holding a key adds
                    // its character once.
                    if (oldState.IsKeyUp(k))
                    {
                        if (k == Keys.Back)
                        {
                            if (!string.IsNullOrEmpty(KeyboardString))
                            {
                                KeyboardString = KeyboardString.Remove(KeyboardString.Length - 1, 1);
                            }
                        }
                        else if (k == Keys.Space)
                        {
                            KeyboardString = KeyboardString + " ";
                        }
                        else if (k.ToString().Length == 2 && k.ToString()[0] == 'D')
                        {
                            KeyboardString = KeyboardString + k.ToString()[1];
                        }
                        else if (k.ToString().Length == 1)
                        {
                            KeyboardString = KeyboardString + k.ToString();
                        }
                    }
                }
            }
            // Stored after string tracking, so the next frame compares against this one.
            oldState = kb;


            // MouseWheel and the Pressed and Released properties compare these two snapshots.
            mousePrevious = mouseCurrent;
            mouseCurrent = Mouse.GetState();
        }

        /// <summary>
        /// Calling again with the same name adds more keys to the existing binding, and duplicates
        /// are kept.
        /// </summary>
        public void DefineKey(string name, Keys keyA, Keys? keyB = null, Keys? keyC = null)
        {
            if (!keys.ContainsKey(name))
            {
                keys.Add(name, new List<Keys>());
                current.Add(name, false);
                previous.Add(name, false);
            }

            keys[name].Add(keyA);
            if (keyB.HasValue)
            {
                keys[name].Add(keyB.Value);
            }

            if (keyC.HasValue)
            {
                keys[name].Add(keyC.Value);
            }
        }

        /// <summary>
        /// An undefined name throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public bool KeyCheck(string name)
        {
            return current[name];
        }

        /// <summary>
        /// True only on the Update where the action turned on.
        /// </summary>
        public bool KeyPressed(string name)
        {
            return current[name] && previous[name] == false;
        }

        public bool KeyReleased(string name)
        {
            return current[name] == false && previous[name] == true;
        }

        public int MouseX
        {
            get { return mouseCurrent.X; }
        }

        public int MouseY
        {
            get { return mouseCurrent.Y; }
        }

        /// <summary>
        /// Scroll change since the previous Update, not the absolute wheel value.
        /// </summary>
        public int MouseWheel
        {
            get { return mouseCurrent.ScrollWheelValue - mousePrevious.ScrollWheelValue; }
        }

        public bool MouseLeft
        {
            get { return mouseCurrent.LeftButton == ButtonState.Pressed; }
        }

        public bool MouseRight
        {
            get { return mouseCurrent.RightButton == ButtonState.Pressed; }
        }

        public bool MouseMiddle
        {
            get { return mouseCurrent.MiddleButton == ButtonState.Pressed; }
        }

        public bool MouseLeftPressed
        {
            get { return mouseCurrent.LeftButton == ButtonState.Pressed && mousePrevious.LeftButton == ButtonState.Released; }
        }

        public bool MouseRightPressed
        {
            get { return mouseCurrent.RightButton == ButtonState.Pressed && mousePrevious.RightButton == ButtonState.Released; }
        }

        public bool MouseMiddlePressed
        {
            get { return mouseCurrent.MiddleButton == ButtonState.Pressed && mousePrevious.MiddleButton == ButtonState.Released; }
        }

        public bool MouseLeftReleased
        {
            get { return mouseCurrent.LeftButton == ButtonState.Released && mousePrevious.LeftButton == ButtonState.Pressed; }
        }

        public bool MouseRightReleased
        {
            get { return mouseCurrent.RightButton == ButtonState.Released && mousePrevious.RightButton == ButtonState.Pressed; }
        }

        public bool MouseMiddleReleased
        {
            get { return mouseCurrent.MiddleButton == ButtonState.Released && mousePrevious.MiddleButton == ButtonState.Pressed; }
        }
    }
}
