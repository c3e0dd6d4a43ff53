/*
 * Integer 2D point used for positions, with value equality, arithmetic operators and conversions
 * to MonoGame's Point and Vector2. Converting out is implicit, since int coordinates fit both
 * types. Converting in from Vector2 is explicit and truncates toward zero, so (1.7, -1.7) becomes
 * (1, -1).
 */
using System;
using Microsoft.Xna.Framework;

namespace XPunk
{
    public struct XPoint
    {
        public int X, Y;

        public XPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public XPoint(Point p)
        {
            X = p.X;
            Y = p.Y;
        }

        public XPoint(Vector2 vec)
        {
            X = (int) vec.X;
            Y = (int) vec.Y;
        }
        
        #region Properties/Methods

        public double Length
        {
            // X*X is computed in int before widening to double; (3, 4) gives 5.
            get { return Math.Sqrt(X*X + Y*Y); }
        }
               
        public override int GetHashCode()
        {
            // Equal points hash equally, but distinct points can collide: (0, 100) and (1, 0) both
            // give 100.
            return X*100 + Y;
        }

        public override bool Equals(object obj)
        {
            // A null or non-XPoint argument makes the unboxing cast throw, and the catch turns
            // that into false.
            try
            {
                return X == ((XPoint) obj).X && Y == ((XPoint) obj).Y;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        #region Operators

        public static bool operator ==(XPoint a, XPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(XPoint a, XPoint b)
        {
            return a.X != b.X || a.Y != b.Y;
        }

        public static XPoint operator +(XPoint a, XPoint b)
        {
            return new XPoint(a.X + b.X, a.Y + b.Y);
        }

        /// <summary>
        /// Adds the scalar to both axes, so (2, 3) + 1 is (3, 4).
        /// </summary>
        public static XPoint operator +(XPoint a, int b)
        {
            return new XPoint(a.X + b, a.Y + b);
        }

        public static XPoint operator -(XPoint a, XPoint b)
        {
            return new XPoint(a.X - b.X, a.Y - b.Y);
        }

        public static XPoint operator -(XPoint a, int b)
        {
            return new XPoint(a.X - b, a.Y - b);
        }

        public static XPoint operator *(XPoint a, int b)
        {
            return new XPoint(a.X*b, a.Y*b);
        }

        public static XPoint operator /(XPoint a, int b)
        {
            // Integer division truncates toward zero, so (5, -5) / 2 is (2, -2); dividing by 0
            // throws DivideByZeroException.
            return new XPoint(a.X / b, a.Y / b);
        }

        public static implicit operator Point(XPoint p)
        {
            return new Point(p.X, p.Y);
        }

        public static explicit operator XPoint(Point p)
        {
            return new XPoint(p.X, p.Y);
        }

        public static implicit operator Vector2(XPoint p)
        {
            return new Vector2(p.X, p.Y);
        }

        public static explicit operator XPoint(Vector2 vec)
        {
            return new XPoint((int)vec.X, (int)vec.Y);
        }

        #endregion
        #region Defined Vectors

        public static XPoint Zero
        {
            get { return new XPoint(0, 0); }
        }

        public static XPoint One
        {
            get { return new XPoint(1, 1); }
        }

        public static XPoint UnitX
        {
            get { return new XPoint(1, 0); }
        }
        
        public static XPoint UnitY
        {
            get { return new XPoint(0, 1); }
        }

        #endregion
    }
}
