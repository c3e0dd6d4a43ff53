/*
 * Graphic that bakes a source region, repeated tilesH across and tilesV down, into one new texture
 * at construction, then draws the part of it that ClipRect selects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core.Graphics
{
    public class TiledImage : Graphic
    {
        /// <summary>
        /// Starts as the full baked texture; narrowing it draws only that part.
        /// </summary>
        public Rectangle ClipRect;

        private Texture2D texture;

        public TiledImage(Texture2D source, int tilesH, int tilesV, Rectangle? sourceRect = null, int x = 0, int y = 0)
            : base(x, y, false, true)
        {
            if (!sourceRect.HasValue)
            {
                // With no region given, the whole source texture is the tile.
                sourceRect = source.Bounds;
            }

            // For example, a 32x16 region with 3 by 2 tiles gives a 96x32 texture.
            texture = new Texture2D(XP.Engine.GraphicsDevice, sourceRect.Value.Width * tilesH, sourceRect.Value.Height * tilesV);
            this.ClipRect = texture.Bounds;

            for (int i = 0; i < tilesH; i++)
            {
                for (int j = 0; j < tilesV; j++)
                {
                    XP.CopyPixels(texture, source, sourceRect.Value, i * sourceRect.Value.Width, j * sourceRect.Value.Height);
                }
            }
        }

        public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            spriteBatch.Draw(texture, position + Position, ClipRect, Color, Rotation, Origin, Scale, effects, entity.Depth + addDepth);
        }
    }
}
