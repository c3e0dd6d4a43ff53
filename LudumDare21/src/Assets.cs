/*
 * Holds every texture, font, sound effect and the music track as static fields, so any class can
 * reach them; Cloud draws TexClouds, for example, and Rising plays SndShake. Load fills all the
 * fields from a ContentManager in one pass. It must run before any entity is built or drawn,
 * because until then every field is null. Asset names are content-pipeline paths relative to the
 * content root: graphics sit under GFX, sounds under SFX, and the song sits at the root.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace LudumDare21
{
    public static class Assets
    {
        public static SpriteFont FonScore;

        public static Texture2D TexPlayer;
        public static Texture2D TexBG;
        /// <summary>
        /// TexTiles and its lettered variants are tile sheets; any sheet handed to Solid is read as
        /// a 3 by 3 grid of 8-pixel tiles for corners, edges and fill.
        /// </summary>
        public static Texture2D TexTiles;
        public static Texture2D TexTilesB;
        public static Texture2D TexTilesC;
        public static Texture2D TexTilesD;
        public static Texture2D TexTilesE;
        public static Texture2D TexCoin;
        /// <summary>
        /// Rising picks TexRising for upward platforms and TexFalling for downward ones; sideways
        /// platforms use TexMoving, mirrored when they travel right.
        /// </summary>
        public static Texture2D TexFalling;
        public static Texture2D TexRising;
        public static Texture2D TexMoving;
        public static Texture2D TexTitle;
        public static Texture2D TexHowto;
        public static Texture2D TexSpike;
        public static Texture2D TexSpring;
        /// <summary>
        /// Cloud cuts its eight cloud shapes out of this single sheet using fixed source
        /// rectangles.
        /// </summary>
        public static Texture2D TexClouds;

        /// <summary>
        /// Short effects started with Play, so several can sound at once; Rising plays SndShake
        /// when it is first touched.
        /// </summary>
        public static SoundEffect SndBegin;
        public static SoundEffect SndCoin;
        public static SoundEffect SndFall;
        public static SoundEffect SndGrab;
        public static SoundEffect SndJump;
        public static SoundEffect SndDuckjump;
        public static SoundEffect SndWalljump;
        public static SoundEffect SndLand;
        public static SoundEffect SndLevelup;
        public static SoundEffect SndRelease;
        public static SoundEffect SndShake;
        public static SoundEffect SndDie;
        public static SoundEffect SndDuck;
        public static SoundEffect SndOveredge;
        public static SoundEffect SndSpring;
        public static SoundEffect SndRun;
        public static SoundEffect SndClimb;

        /// <summary>
        /// Background track loaded as a Song, which is played through MediaPlayer rather than with
        /// Play like the SoundEffect fields.
        /// </summary>
        public static Song Music;

        /// <summary>
        /// Each call overwrites every field with what the given ContentManager returns; an asset
        /// name it cannot find makes that Load throw, which leaves the fields after it unset.
        /// </summary>
        public static void Load(ContentManager content)
        {
            FonScore = content.Load<SpriteFont>("GFX/ScoreFont");

            TexPlayer = content.Load<Texture2D>("GFX/player");
            TexBG = content.Load<Texture2D>("GFX/bg");
            TexTiles = content.Load<Texture2D>("GFX/tiles");
            TexTilesB = content.Load<Texture2D>("GFX/tilesB");
            TexTilesC = content.Load<Texture2D>("GFX/tilesC");
            TexTilesD = content.Load<Texture2D>("GFX/tilesD");
            TexTilesE = content.Load<Texture2D>("GFX/tilesE");
            TexCoin = content.Load<Texture2D>("GFX/coin");
            TexFalling = content.Load<Texture2D>("GFX/falling");
            TexRising = content.Load<Texture2D>("GFX/rising");
            TexMoving = content.Load<Texture2D>("GFX/moving");
            TexTitle = content.Load<Texture2D>("GFX/title");
            TexHowto = content.Load<Texture2D>("GFX/howto");
            TexSpike = content.Load<Texture2D>("GFX/spike");
            TexSpring = content.Load<Texture2D>("GFX/spring");
            TexClouds = content.Load<Texture2D>("GFX/clouds");

            SndBegin = content.Load<SoundEffect>("SFX/begin");
            SndCoin = content.Load<SoundEffect>("SFX/coin");
            SndFall = content.Load<SoundEffect>("SFX/fall");
            SndGrab = content.Load<SoundEffect>("SFX/grab");
            SndJump = content.Load<SoundEffect>("SFX/jump");
            SndDuckjump = content.Load<SoundEffect>("SFX/duckjump");
            SndWalljump = content.Load<SoundEffect>("SFX/walljump");
            SndLand = content.Load<SoundEffect>("SFX/land");
            SndLevelup = content.Load<SoundEffect>("SFX/levelup");
            SndRelease = content.Load<SoundEffect>("SFX/release");
            SndShake = content.Load<SoundEffect>("SFX/shake");
            SndDie = content.Load<SoundEffect>("SFX/die");
            SndDuck = content.Load<SoundEffect>("SFX/duck");
            SndOveredge = content.Load<SoundEffect>("SFX/overedge");
            SndSpring = content.Load<SoundEffect>("SFX/spring");
            SndRun = content.Load<SoundEffect>("SFX/run");
            SndClimb = content.Load<SoundEffect>("SFX/climb");

            Music = content.Load<Song>("music");
        }
    }
}
