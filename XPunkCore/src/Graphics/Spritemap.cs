/*
 * Cuts a texture into a grid of equal frames and plays named frame sequences over it. Define
 * stores sequences by name and Play selects one. Update, once per tick, advances Frame every delay
 * ticks, and Render draws the clip rectangle at index Frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core.Graphics
{
	public delegate void SpritemapCallback();

	public enum HAlign 
	{
		Left, 
		Center, 
		Right 
	}

	public enum VAlign 
	{
		Top, 
		Center, 
		Bottom 
	}

	public class Spritemap : Graphic 
	{
		public uint Frame;
		public SpritemapCallback EndCallback;

		private Texture2D texture;
		private Rectangle[] clipRects;
		private int frameWidth;
		private int frameHeight;
		private Dictionary<string, Animation> animations;
		private Animation currentAnim;
		private uint frameID;
		private uint counter;

		public Spritemap(Texture2D texture, int frameWidth, int frameHeight, SpritemapCallback endCallback = null, int x = 0, int y = 0) : base(x, y)
		{
			this.texture = texture;
			this.frameWidth = frameWidth;
			this.frameHeight = frameHeight;
			this.EndCallback = endCallback;

			// Integer division drops partial frames, so a 100-pixel texture with 32-pixel frames
			// gives 3 columns.
			clipRects = new Rectangle[(texture.Bounds.Width / frameWidth) * (texture.Bounds.Height / frameHeight)];
			
			int frame = 0;
			for (int frameY = 0; frameY < texture.Bounds.Height / frameHeight; frameY++)
				for (int frameX = 0; frameX < texture.Bounds.Width / frameWidth; frameX++)
				{
					// Frames are numbered row by row: index = row * columns + column.
					clipRects[frame] = new Rectangle (frameX * frameWidth, frameY * frameHeight, frameWidth, frameHeight);
					frame++;
				}

			animations = new Dictionary<string,Animation>();
			currentAnim = null;
		}

		public void Define(string name, uint[] frames, uint delay = 1, bool looping = true)
		{
			var anim = new Animation();
			anim.frames = frames;
			anim.delay = delay;
			anim.looping = looping;
			// Dictionary.Add throws if the name is already defined.
			animations.Add(name, anim);
		}

		public void Stop()
		{
			currentAnim = null;
		}

		public void Play(string name, bool restart = false)
		{
			var anim = animations[name];
			// Replaying the current animation without restart keeps its progress; counter is never
			// reset here.
			if (restart || currentAnim != anim)
			{
				frameID = 0;
				if (anim.frames.Length > 1) 
				{
					currentAnim = anim;
					Frame = currentAnim.frames [0];
				}
				else 
				{
					// A single-frame animation only sets Frame and is not tracked, so playing it
					// again always re-enters here.
					currentAnim = null;
					Frame = anim.frames [0];
				}
			}
		}

		public override void Update()
		{
			if (currentAnim != null)
			{
				this.counter++;
				// A delay of 0 or 1 both advance one frame per tick.
				if (counter >= this.currentAnim.delay)
				{
					counter = 0;
					if (frameID >= currentAnim.frames.Length - 1)
					{
						if (currentAnim.looping)
							frameID = 0;
						else
						{
							// A non-looping run stays on its last frame. Frames 4, 5, 6 with delay
							// 2 show 5 after two ticks, 6 after four, and end after six.
							currentAnim = null;
							if (EndCallback != null) EndCallback();
						}
					}
					else
						frameID++;
					if (currentAnim != null) Frame = currentAnim.frames[frameID];
				}
			}
		}

		public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
		{
			// Frame indexes clipRects directly, so a number past the grid throws.
			spriteBatch.Draw (texture, position + Position, clipRects[Frame], Color, Rotation, Origin, Scale, effects, entity.Depth + addDepth);
		}

		private class Animation
		{
			public uint[] frames;
			public uint delay;
			public bool looping;
		}

	}
}
