/*
 * Grid collider that splits its mask into a cellsX by cellsY array of equal cells, each solid or
 * empty, and reports hits only on solid cells. Cells are filled through the indexer, SetCell or
 * LoadFromString, and can be painted into a texture for display. Rectangle tests move the world
 * rectangle into the entity's space, clip it to the mask and scan every cell the overlap covers.
 * Point tests index a single cell directly, and Hitbox is the only collider type it can be tested
 * against.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core.Colliders
{
    public class Grid : Collider
    {
        private int cellsX, cellsY;
        private int cellWidth, cellHeight;
        /// <summary>
        /// Indexed [column, row], so the first index runs along X.
        /// </summary>
        private bool[,] grid;

        public Grid(int cellWidth, int cellHeight, int cellsX, int cellsY, int x = 0, int y = 0)
            : base(x, y, cellWidth * cellsX, cellHeight * cellsY)
        {
            this.cellWidth = cellWidth;
            this.cellHeight = cellHeight;
            this.cellsX = cellsX;
            this.cellsY = cellsY;

            grid = new bool[cellsX, cellsY];
            grid.Initialize();
        }

        public bool this[int x, int y]
        {
            get
            {
                return grid[x, y];
            }
            set
            {
                grid[x, y] = value;
            }
        }

        public void SetCell(int x, int y, bool to = true)
        {
            grid[x, y] = to;
        }

        public bool GetCell(int x, int y)
        {
            return grid[x, y];
        }

        /// <summary>
        /// Reads '1' as solid and '0' as empty, writing row by row from cell (0,0), and '\n' starts
        /// the next row at column 0. Any other character, such as '\r' or a space, moves one column
        /// on and leaves that cell as it was. Example: "10\n01" makes (0,0) and (1,1) solid and
        /// (1,0) and (0,1) empty.
        /// </summary>
        public void LoadFromString(string data)
        {
            int iX = 0;
            int iY = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == '0')
                {
                    SetCell(iX, iY, false);
                }
                else if (data[i] == '1')
                {
                    SetCell(iX, iY, true);
                }
                else if (data[i] == '\n')
                {
                    iY++;
                    iX = -1;
                }

                iX++;
            }
        }

        public int Width
        {
            get { return cellsX * cellWidth; }
        }

        public int Height
        {
            get { return cellsY * cellHeight; }
        }

        public int CellsX
        {
            get { return cellsX; }
        }

        public int CellsY
        {
            get { return cellsY; }
        }

        /// <summary>
        /// Maps a point in the mask's space to a cell by integer division: with Mask.X at 0 and
        /// 16-pixel cells, x 35 gives column 2.
        /// </summary>
        public Point GetCellAt(int x, int y)
        {
            return new Point((x - Mask.X) / cellWidth, (y - Mask.Y) / cellHeight);
        }

        /// <summary>
        /// Only solid cells are painted, each filling its cellWidth by cellHeight block.
        /// </summary>
        public Texture2D CreateTexture(Color solidColor)
        {
            Texture2D texture = new Texture2D(XP.Engine.GraphicsDevice, cellsX * cellWidth, cellsY * cellHeight);

            for (int i = 0; i < cellsX; i++)
            {
                for (int j = 0; j < cellsY; j++)
                {
                    if (grid[i, j])
                    {
                        XP.ClearPixels(texture, new Rectangle(cellWidth * i, cellHeight * j, cellWidth, cellHeight), solidColor);
                    }
                }
            }

            return texture;
        }

        public override bool Collides(Collider other)
        {
            if (other is Hitbox)
            {
                return Collides(other.ActualMask);
            }
            throw new NotSupportedException();
        }

        public override bool Collides(Rectangle rect)
        {
            // The mask and cells are relative to the entity, so the world rectangle is moved into
            // the same space first.
            rect.Offset(-entity.Position.X, -entity.Position.Y);
            if (rect.Intersects(Mask))
            {
                // The scan is clipped to the overlap, and the last pixel inside it is used, hence
                // the -1, since Right and Bottom are exclusive. With 16-pixel cells, a mask at 0,0
                // and a rect (10,10,20,20), the overlap spans 10 to 29, so cells 0 to 1 on both
                // axes are scanned; without the -1, a rect ending at 32 would reach cell 2.
                Point topLeft = GetCellAt(Math.Max(rect.X, Mask.X), Math.Max(rect.Y, Mask.Y));
                Point bottomRight = GetCellAt(Math.Min(rect.Right, Mask.Right) - 1, Math.Min(rect.Bottom, Mask.Bottom) - 1);

                for (int i = topLeft.X; i <= bottomRight.X; i++)
                {
                    for (int j = topLeft.Y; j <= bottomRight.Y; j++)
                    {
                        if (grid[i, j])
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return false;
        }

        public override bool Collides(Point point)
        {
            if (ActualMask.Contains(point))
            {
                return grid[(point.X - ActualMask.X) / cellWidth, (point.Y - ActualMask.Y) / cellHeight];
            }
            return false;
        }
    }
}
