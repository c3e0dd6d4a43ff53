/*
 * Places a strip of spike tiles `blocks` wide with a hitbox of blocks*8 by 4 pixels. The strip
 * holds the "spikes" tag only while it is in the scene, which is how Player finds it. With bottom
 * set, the tiles are flipped vertically and drawn at y 0 instead of 4 pixels up.
 */
using Microsoft.Xna.Framework;
using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;
using XPunk.Core.Colliders;

namespace LudumDare21
{
    public class Spikes : Mover
    {
        public Spikes(Level level, int x, int y, int blocks, bool bottom = false)
            : base(level, x, y, true, false)
        {
            TiledImage spk;
            Add(spk = new TiledImage(Assets.TexSpike, blocks, 1));
            spk.Position.Y = -4;

            Collider = new Hitbox(blocks * 8, 4);
            
            if (bottom)
            {
                spk.FlipY = true;
                spk.Position.Y = 0;
            }
        }

        public override void Added()
        {
            AddTag("spikes");
        }

        public override void Removed()
        {
            RemoveTag("spikes");
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
