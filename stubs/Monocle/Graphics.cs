// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Monocle
{
    public class Texture
    {
        public Texture(Texture2D texture2D)
        {
            Texture2D = texture2D;
        }

        public Texture2D Texture2D { get; private set; }
    }

    /// <summary>
    /// A rectangle of a texture.
    /// </summary>
    public class Subtexture
    {
        public Subtexture(Texture texture, Rectangle rect)
        {
            Texture = texture;
            Rect = rect;
        }

        /// <summary>
        /// A rectangle within another subtexture, relative to it.
        /// </summary>
        public Subtexture(Subtexture parent, int x, int y, int width, int height)
            : this(parent.Texture, new Rectangle(parent.Rect.X + x, parent.Rect.Y + y, width, height))
        {
        }

        public Texture Texture { get; private set; }
        public Rectangle Rect { get; private set; }

        public Vector2 Center
        {
            get { return new Vector2(Rect.Width / 2f, Rect.Height / 2f); }
        }
    }

    /// <summary>
    /// Named subtextures of one texture, read from a text file with a line "name x y width
    /// height" for each.
    /// </summary>
    public class Atlas
    {
        private Dictionary<string, Subtexture> subtextures = new Dictionary<string, Subtexture>();

        public Atlas(Texture2D texture2D, string dataFile)
        {
            Texture texture = new Texture(texture2D);
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(dataFile)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 5)
                    {
                        subtextures[parts[0]] = new Subtexture(texture, new Rectangle(int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]), int.Parse(parts[4])));
                    }
                }
            }
        }

        public Subtexture this[string name]
        {
            get { return subtextures[name]; }
        }
    }

    /// <summary>
    /// Draws through one SpriteBatch, which the caller begins and ends.
    /// </summary>
    public static class Draw
    {
        public static SpriteBatch SpriteBatch { get; private set; }

        private static Texture2D pixel;

        internal static void Initialize(GraphicsDevice graphicsDevice)
        {
            SpriteBatch = new SpriteBatch(graphicsDevice);
            pixel = new Texture2D(graphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
        }

        public static void Texture(Subtexture texture, Vector2 position, Color color)
        {
            SpriteBatch.Draw(texture.Texture.Texture2D, position, texture.Rect, color);
        }

        public static void Texture(Subtexture texture, Vector2 position, Color color, Vector2 origin, float scale, float rotation)
        {
            Texture(texture, position, color, origin, Vector2.One * scale, rotation);
        }

        public static void Texture(Subtexture texture, Vector2 position, Color color, Vector2 origin, Vector2 scale, float rotation)
        {
            SpriteBatch.Draw(texture.Texture.Texture2D, position, texture.Rect, color, rotation, origin, scale, SpriteEffects.None, 0);
        }

        public static void Texture(Texture texture, Vector2 position, Color color, Vector2 origin, Vector2 scale, float rotation)
        {
            SpriteBatch.Draw(texture.Texture2D, position, null, color, rotation, origin, scale, SpriteEffects.None, 0);
        }

        public static void TextureCentered(Subtexture texture, Vector2 position, Color color, float scale, float rotation)
        {
            Texture(texture, position, color, texture.Center, Vector2.One * scale, rotation);
        }

        public static void TextureCentered(Subtexture texture, Vector2 position, Color color, Vector2 scale, float rotation)
        {
            Texture(texture, position, color, texture.Center, scale, rotation);
        }

        public static void Line(Vector2 from, Vector2 to, Color color, float thickness)
        {
            SpriteBatch.Draw(pixel, from, null, color, Calc.Angle(to - from), new Vector2(0, 0.5f), new Vector2((to - from).Length(), thickness), SpriteEffects.None, 0);
        }

        public static void Rect(float x, float y, float width, float height, Color color)
        {
            SpriteBatch.Draw(pixel, new Vector2(x, y), null, color, 0, Vector2.Zero, new Vector2(width, height), SpriteEffects.None, 0);
        }

        public static void Rect(Rectangle rect, Color color)
        {
            Rect(rect.X, rect.Y, rect.Width, rect.Height, color);
        }

        /// <summary>
        /// This is internal in this stub, so only the collider outline in this stub can call it,
        /// while Monocle's Draw.HollowRect is public to the game.
        /// </summary>
        internal static void HollowRect(float x, float y, float width, float height, Color color)
        {
            Rect(x, y, width, 1, color);
            Rect(x, y + height - 1, width, 1, color);
            Rect(x, y, 1, height, color);
            Rect(x + width - 1, y, 1, height, color);
        }

        public static void Text(SpriteFont font, string text, Vector2 position, Color color, Vector2 origin, Vector2 scale, float rotation)
        {
            SpriteBatch.DrawString(font, text, position, color, rotation, origin, scale, SpriteEffects.None, 0);
        }

        public static void TextCentered(SpriteFont font, string text, Vector2 position, Color color, float scale, float rotation)
        {
            Text(font, text, position, color, font.MeasureString(text) / 2, Vector2.One * scale, rotation);
        }

        /// <summary>
        /// Centred text over copies one pixel off in each of eight directions in the outline
        /// colour.
        /// </summary>
        public static void OutlineTextCentered(SpriteFont font, string text, Vector2 position, Color color, Color outlineColor, float scale = 1)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x != 0 || y != 0)
                    {
                        TextCentered(font, text, position + new Vector2(x, y), outlineColor, scale, 0);
                    }
                }
            }
            TextCentered(font, text, position, color, scale, 0);
        }
    }

    /// <summary>
    /// Looks at Position, which lands on Origin on the screen, zoomed by Zoom.
    /// </summary>
    public class Camera
    {
        private Vector2 position;
        private Vector2 origin;
        private float zoom = 1;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float X
        {
            get { return position.X; }
            set { position.X = value; }
        }

        public float Y
        {
            get { return position.Y; }
            set { position.Y = value; }
        }

        public float Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        public void CenterOrigin()
        {
            origin = new Vector2(Engine.Width / 2f, Engine.Height / 2f);
        }

        public Matrix Matrix
        {
            get { return Matrix.CreateTranslation(-position.X, -position.Y, 0) * Matrix.CreateScale(zoom, zoom, 1) * Matrix.CreateTranslation(origin.X, origin.Y, 0); }
        }

        /// <summary>
        /// The world point under a point of the game's screen.
        /// </summary>
        public Vector2 GlobalToCamera(Vector2 screen)
        {
            return Vector2.Transform(screen, Matrix.Invert(Matrix));
        }

        public float Left
        {
            get { return GlobalToCamera(Vector2.Zero).X; }
        }

        public float Top
        {
            get { return GlobalToCamera(Vector2.Zero).Y; }
        }

        public float Right
        {
            get { return GlobalToCamera(new Vector2(Engine.Width, Engine.Height)).X; }
        }

        public float Bottom
        {
            get { return GlobalToCamera(new Vector2(Engine.Width, Engine.Height)).Y; }
        }
    }

    public abstract class Renderer
    {
        public abstract void Render(Scene scene);
    }

    /// <summary>
    /// Draws every entity through its camera.
    /// </summary>
    public class EverythingRenderer : Renderer
    {
        public Camera Camera = new Camera();
        public SamplerState SamplerState = SamplerState.PointClamp;

        /// <summary>
        /// This stub only draws each entity through Entities.Render and never calls DebugRender,
        /// while Monocle's EverythingRenderer also draws the entities' debug render while the
        /// command console is open.
        /// </summary>
        public override void Render(Scene scene)
        {
            Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState, DepthStencilState.None, RasterizerState.CullNone, null, Camera.Matrix);
            scene.Entities.Render();
            Draw.SpriteBatch.End();
        }
    }
}
