/*
 * Static hub holding the shared Engine, Camera, Input and FileLoader, which Engine's constructor
 * assigns, along with a shared Random and small math helpers. The drawing helpers create textures
 * on Engine.GraphicsDevice, so the engine's graphics device has to exist first. The Texture2D
 * extension methods edit pixels by reading the whole texture into a Color array, changing entries
 * and writing it back with SetData.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk
{
    public static class XP
    {
        public static Core.Engine Engine;
        public static Core.Camera Camera;
        public static Core.Input Input;
        public static Core.FileLoader Loader;

        public static Random Random = new Random();

        public static void Approach(ref float num, float amount, float target = 0)
        {
            if (num > target)
            {
                // Moves num toward target by amount without overshooting: num 5 with amount 2 and
                // target 0 gives 3, then 1, then 0.
                num = Math.Max(target, num - amount);
            }
            else
            {
                num = Math.Min(target, num + amount);
            }
        }

        public static float Clamp(float value, float min, float max)
        {
            // Min is applied last, so if min is greater than max the result is min.
            return Math.Max(Math.Min(value, max), min);
        }

        public static bool RandomBool
        {
            // Next(2) returns 0 or 1, so true and false have even odds.
            get { return Random.Next(2) == 1; }
        }

        public static bool Chance(double oddsFor)
        {
            // NextDouble returns a value in [0, 1), so odds of 0 never succeed and odds of 1
            // always do.
            return Random.NextDouble() < oddsFor;
        }

        public static void DrawLine(int ax, int ay, int bx, int by, Color c)
        {
            VertexPositionColor[] vertices = new VertexPositionColor[2];
            vertices[0] = new VertexPositionColor(new Vector3(ax, ay, 0), c);
            vertices[1] = new VertexPositionColor(new Vector3(bx, by, 0), c);

            // Engine.DrawEffects has to be assigned first. Its first pass is applied, and then the
            // two vertices are drawn as one line segment.
            Engine.DrawEffects.CurrentTechnique.Passes[0].Apply();
            Engine.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, vertices, 0, 2, new short[] { 0, 1 }, 0, 1);
        }

        public static Texture2D CreateRect(Color color, int width, int height)
        {
            Texture2D texture = new Texture2D(Engine.GraphicsDevice, width, height, false, SurfaceFormat.Color);
            
            Color[] data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = color;
            }

            texture.SetData(data);
            return texture;
        }

        public static Texture2D CreateHollowRect(Color color, int width, int height)
        {
            Texture2D texture = new Texture2D(Engine.GraphicsDevice, width, height, false, SurfaceFormat.Color);

            Color[] data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
            {
                // A default Color is transparent black, so only the border pixels are visible.
                data[i] = new Color();
            }

            for (int i = 0; i < width; i++)
            {
                // Row 0 fills forward from index 0 and the last row fills backward from the final
                // index. For 4 by 3, that is indices 0 to 3 and 11 down to 8.
                data[i] = color;
                data[width * height - 1 - i] = color;
            }

            // The middle rows get only their first and last pixels; for 4 by 3, row 1 sets indices
            // 4 and 7.
            for (int i = 1; i < height - 1; i++)
            {
                data[width * i] = color;
                data[width * (i + 1) - 1] = color;
            }

            texture.SetData(data);
            return texture;
        }

        public static Texture2D CreateCircle(Color color, int radius)
        {
            // The texture is the diameter 2r plus one spare pixel on each side, so radius 10 gives
            // 22 by 22.
            int size = radius * 2 + 2;
            Texture2D texture = new Texture2D(Engine.GraphicsDevice, size, size);

            Color[] data = new Color[size * size];
            // A step of 1/radius radians moves about one pixel along the circumference, so the
            // outline is drawn without gaps; pixels off the outline stay transparent.
            double steps = 1f / radius;
            for (double t = 0; t < Math.PI * 2; t += steps)
            {
                // x and y range from 0 to 2r. The +1 in the index shifts columns to 1 through
                // 2r+1, while rows stay at 0 through 2r.
                int x = (int) Math.Round(radius + radius * Math.Cos(t));
                int y = (int) Math.Round(radius + radius * Math.Sin(t));
                data[y*size + x + 1] = color;
            }

            texture.SetData(data);
            return texture;
        }

        public static void Clear(this Texture2D texture)
        {
            Clear(texture, Color.Transparent);
        }

        public static void Clear(this Texture2D texture, Color color)
        {
            // The color fills every pixel, and the default overload passes Transparent.
            Color[] data = new Color[texture.PixelCount()];
            for (int i = 0; i < data.Length; i ++)
            {
                data[i] = color;
            }

            texture.SetData(data);
        }

        public static int PixelCount(this Texture2D texture)
        {
            return texture.Width * texture.Height;
        }

        public static void CopyPixels(this Texture2D texture, Texture2D source,
            Rectangle sourceRect, int destX, int destY)
        {
            // The whole texture is read and written even when only part of it changes.
            Color[] data = new Color[texture.PixelCount()];
            texture.GetData(data);

            Color[] sourceData = new Color[source.PixelCount()];
            source.GetData(sourceData);

            // Nothing is clipped, so sourceRect and the destination block must lie inside both
            // textures. A column past the right edge wraps into the next row, and an index past
            // the array end throws.
            for (int x = 0; x < sourceRect.Width; x ++)
            {
                for (int y = 0; y < sourceRect.Height; y++)
                {
                    data[(destX + x) + (destY + y)*texture.Width] = sourceData[(sourceRect.X + x) + (sourceRect.Y + y)*source.Width];
                }
            }

            texture.SetData(data);
        }

        public static void CopyPixels(this Texture2D texture, Texture2D source,
            int destX, int destY)
        {
            // Copies the whole source, with its top-left corner at destX, destY.
            CopyPixels(texture, source, source.Bounds, destX, destY);
        }

        public static void ClearPixels(this Texture2D texture, Rectangle clearRect)
        {
            ClearPixels(texture, clearRect, Color.Transparent);
        }

        public static void ClearPixels(this Texture2D texture, Rectangle clearRect, Color color)
        {
            Color[] data = new Color[texture.PixelCount()];
            texture.GetData(data);

            // The same bounds rule as CopyPixels applies: clearRect must lie inside the texture.
            for (int x = clearRect.X; x < clearRect.X + clearRect.Width; x++)
            {
                for (int y = clearRect.Y; y < clearRect.Y + clearRect.Height; y++)
                {
                    data[x + y*texture.Width] = color;
                }
            }

            texture.SetData(data);
        }
    }
}
