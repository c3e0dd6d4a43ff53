/*
 * Graphic holding one texture that tiles are copied into or cleared on, on a fixed grid of
 * tileWidth by tileHeight cells, and then drawn whole at the entity's position plus its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core.Graphics
{
    public class Tilemap : Graphic
    {
        private Texture2D texture;
        int tileWidth;
        int tileHeight;
        int tilesAcross;
        int tilesDown;

        public Tilemap(int width, int height, int tileWidth, int tileHeight, int x = 0, int y = 0)
            : base(x, y, false, true)
        {
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            texture = new Texture2D(XP.Engine.GraphicsDevice, width, height);
            // Integer division drops partial tiles: a 100-pixel width with 16-pixel tiles gives 6
            // across.
            tilesAcross = width / tileWidth;
            tilesDown = height / tileHeight;
        }

        public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            spriteBatch.Draw(texture, position + Position, texture.Bounds, Color, Rotation, Origin, Scale, effects, entity.Depth + addDepth);
        }

        public void Clear()
        {
            XP.Clear(texture);
        }

        public void Clear(Color color)
        {
            XP.Clear(texture, color);
        }

        public void ClearTile(int tileX, int tileY)
        {
            ClearTile(tileX, tileY, Color.Transparent);
        }

        public void ClearTile(int tileX, int tileY, Color color)
        {
            XP.ClearPixels(texture, new Rectangle(tileX * tileWidth, tileY * tileHeight, tileWidth, tileHeight), color);
        }

        public void SetTile(Texture2D source, int sourceX, int sourceY, int destX, int destY)
        {
            // Tile coordinates on both sides are multiplied by the tile size to get pixel
            // positions.
            XP.CopyPixels(texture, source, new Rectangle(sourceX * tileWidth, sourceY * tileHeight, tileWidth, tileHeight), destX * tileWidth, destY * tileHeight);
        }

        public void SetTile(Texture2D source, int sourceID, int destX, int destY)
        {
            // Turns a row-major tile number into sheet coordinates, using how many whole tiles fit
            // across the source; a 128-pixel sheet with 16-pixel tiles has 8 columns, so ID 19 is
            // column 3, row 2.
            SetTile(source, sourceID % (source.Width / tileWidth), sourceID / (source.Width / tileWidth), destX, destY);
        }

        public int TilesAcross
        {
            get { return tilesAcross; }
        }

        public int TilesDown
        {
            get { return tilesDown; }
        }

        /// <summary>
        /// Counts whole tiles only, matching TilesAcross and TilesDown.
        /// </summary>
        public int Count
        {
            get { return tilesAcross * tilesDown; }
        }
    }
}
