/*
 * Maps world coordinates to screen pixels for a 2D view built from position, rotation, zoom and a
 * resolution scale, and also resizes the game's back buffer. Every view setter only sets the
 * changed flag. The Matrix, Inverse and ReverseOrigin getters and the edge getters rebuild all
 * three matrices lazily through updateMatrices. Origin is stored as a fraction of the viewport and
 * turned into pixels whenever it or the resolution changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core
{
	public class Camera
	{
		private Matrix matrix;
		private Matrix inverse;
		private Matrix reverseOrigin;
		/// <summary>
		/// Origin in pixels: the origin fractions times the viewport size, so 0.5, 0.5 on an
		/// 800x600 viewport gives 400, 300.
		/// </summary>
		private Vector2 actualOrigin;

		private Vector2 position;
		private Vector2 origin;
		private Vector2 zoom;
		private float scale;
		private float rotation;
		/// <summary>
		/// Set by every setter that affects the view so that the next matrix read rebuilds.
		/// </summary>
		private bool changed;
		private int gameWidth;
		private int gameHeight;

		public Camera(int gameWidth, int gameHeight)
		{
			this.gameWidth = gameWidth;
			this.gameHeight = gameHeight;

			SetResolution(gameWidth, gameHeight);

			matrix = Matrix.Identity;
			position = Vector2.Zero;
			origin = Vector2.Zero;
			zoom = Vector2.One;
			// Forces a rebuild on first read, with the position, origin and zoom defaults assigned
			// after SetResolution ran.
			changed = true;
		}

		public void SetResolution(int width, int height)
		{
			// Fits the game area inside the window without changing its aspect ratio: a 320x240
			// game in a 1280x720 window gives min(4, 3) = 3.
			scale = Math.Min(
					  (float)width / gameWidth,
					  (float)height / gameHeight);

			XP.Engine.graphics.PreferredBackBufferWidth = width;
			XP.Engine.graphics.PreferredBackBufferHeight = height;
			XP.Engine.graphics.ApplyChanges();

			// Recomputed after ApplyChanges because the viewport size can change with the back
			// buffer.
			actualOrigin.X = origin.X * XP.Engine.GraphicsDevice.Viewport.Width;
			actualOrigin.Y = origin.Y * XP.Engine.GraphicsDevice.Viewport.Height;

			updateMatrices();
		}

		public void SetResolutionAsScale(float scale)
		{
			this.scale = scale;

			// The cast truncates, so a scale of 1.5 on a 213-pixel width gives 319.
			XP.Engine.graphics.PreferredBackBufferWidth = (int)(gameWidth * scale);
			XP.Engine.graphics.PreferredBackBufferHeight = (int)(gameHeight * scale);
			XP.Engine.graphics.ApplyChanges();

			actualOrigin.X = origin.X * XP.Engine.GraphicsDevice.Viewport.Width;
			actualOrigin.Y = origin.Y * XP.Engine.GraphicsDevice.Viewport.Height;

			updateMatrices();
		}

		public void SetResolutionToMax()
		{
			var maxWidth = XP.Engine.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
			var maxHeight = XP.Engine.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
			SetResolution(maxWidth, maxHeight);
		}

		public void SetFullscreen(bool to = true)
		{
			XP.Engine.graphics.IsFullScreen = to;
			XP.Engine.graphics.ApplyChanges();
		}

		public bool GetFullscreen()
		{
			return XP.Engine.graphics.IsFullScreen;
		}

		private void updateMatrices()
		{
			var a = Matrix.Identity;
			// Row-vector order: translate, then rotate, then scale, so the world point at position
			// ends up at actualOrigin on screen.
			a *= Matrix.CreateTranslation(new Vector3(-position, 0));
			a *= Matrix.CreateRotationZ(rotation);
			a *= Matrix.CreateScale(new Vector3(zoom * scale, 1));

			matrix = a * Matrix.CreateTranslation(new Vector3(actualOrigin, 0));
			// Built like the view matrix but with the origin shifted back by the full viewport
			// size, so it maps the screen's top-left point to the world point under the far corner
			// of the view.
			reverseOrigin = Matrix.Invert(a * Matrix.CreateTranslation(new Vector3(actualOrigin.X - XP.Engine.GraphicsDevice.Viewport.Width, actualOrigin.Y - XP.Engine.GraphicsDevice.Viewport.Height, 0)));
			inverse = Matrix.Invert(matrix);

			changed = false;
		}

		public Matrix Matrix
		{
			get
			{
				if (changed) updateMatrices();
				return matrix;
			}
		}

		public Matrix Inverse 
		{
			get 
			{
				if (changed) updateMatrices();
				return inverse;
			}
		}

		public Matrix ReverseOrigin 
		{
			get
			{
				if (changed) updateMatrices();
				return reverseOrigin;
			}
		}

		public Vector2 Position
		{
			get { return position; }
			set { changed = true; position = value; }
		}

		public float X
		{
			get { return position.X; }
			set { changed = true; position.X = value; }
		}

		public float Y
		{
			get { return position.Y; }
			set { changed = true; position.Y = value; }
		}

		public Vector2 Origin
		{
			get { return origin; }
			set { changed = true; origin = value; actualOrigin.X = origin.X * XP.Engine.GraphicsDevice.Viewport.Width; actualOrigin.Y = origin.Y * XP.Engine.GraphicsDevice.Viewport.Height;}
		}

		public float OriginX
		{
			get { return origin.X; }
			set { changed = true; origin.X = value; actualOrigin.X = origin.X * XP.Engine.GraphicsDevice.Viewport.Width; }
		}

		public float OriginY
		{ 
			get { return origin.Y; }
			set { changed = true; origin.Y = value; actualOrigin.Y = origin.Y * XP.Engine.GraphicsDevice.Viewport.Height; }
		}

		public Vector2 Zoom
		{
			get { return zoom; }
			set { changed = true; zoom = value;}
		}

		public float ZoomX
		{
			get { return zoom.X; }
			set { changed = true; zoom.X = value; }
		}

		public float ZoomY
		{
			get { return zoom.Y; }
			set { changed = true; zoom.Y = value; }
		}

		public float ZoomXY
		{
			// The getter returns only the X zoom, even after ZoomX and ZoomY were set apart.
			get { return zoom.X; }
			set { changed = true; zoom.X = zoom.Y = value;}
		}

		public float Rotation
		{
			get { return rotation; }
			set { changed = true; rotation = value; }
		}

		public float VisibleWidth 
		{
			// Counts in world units and ignores rotation: 1280 / (3 * 1) is about 426.7.
			get { return XP.Engine.GraphicsDevice.Viewport.Width / (scale * zoom.X); }
		}

		public float VisibleHeight 
		{
			get { return XP.Engine.GraphicsDevice.Viewport.Height / (scale * zoom.Y); }
		}

		public float Left
		{
			get 
			{
				if (changed) updateMatrices();
				// Transforming the screen's top-left corner through the inverse gives the world
				// point under it.
				return Vector2.Transform(Vector2.Zero, inverse).X;
			}
		}

		public float Right
		{
			get 
			{
				if (changed) updateMatrices();	
				// Under rotation Left, Top, Right and Bottom come from the two corner points, not
				// from a bounding box.
				return Vector2.Transform(Vector2.Zero, reverseOrigin).X;
			}
		}

		public float Top
		{
			get 
			{
				if (changed) updateMatrices();
				return Vector2.Transform(Vector2.Zero, inverse).Y;
			}
		}

		public float Bottom
		{
			get 
			{
				if (changed) updateMatrices();	
				return Vector2.Transform(Vector2.Zero, reverseOrigin).Y;
			}
		}
	}
}
