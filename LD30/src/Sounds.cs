/*
 * Loads every sound effect the game plays from one ContentManager into static fields. Single
 * sounds use fixed asset names, while variant sets go into arrays so that callers can pick one by
 * index. Load must run before any field is read.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace LD30
{
    /// <summary>
    /// The game's sound effects; all null until Load runs.
    /// </summary>
    public static class Sounds
    {
        public static SoundEffect Title;
        public static SoundEffect Hit;
        public static SoundEffect HitEnemy;
        public static SoundEffect Dash;
        public static SoundEffect Beam;
        public static SoundEffect PlanetGot;
        public static SoundEffect PlanetLost;
        public static SoundEffect PlanetExplosion;
        public static SoundEffect PlanetDrain;

        public static SoundEffect[] Sword;
        public static SoundEffect[] Explosion;
        public static SoundEffect[] Laser;
        public static SoundEffect[] VoiceHit;
        public static SoundEffect[] VoiceLaugh;
        public static SoundEffect[] VoiceDeath;

        public static void Load(ContentManager content)
        {
            Title = content.Load<SoundEffect>("SFX/title");
            Hit = content.Load<SoundEffect>("SFX/hit");
            HitEnemy = content.Load<SoundEffect>("SFX/hitEnemy");
            Dash = content.Load<SoundEffect>("SFX/dash");
            Beam = content.Load<SoundEffect>("SFX/beam");
            PlanetGot = content.Load<SoundEffect>("SFX/planetGot");
            PlanetLost = content.Load<SoundEffect>("SFX/planetLost");
            PlanetExplosion = content.Load<SoundEffect>("SFX/planetExplosion");
            PlanetDrain = content.Load<SoundEffect>("SFX/planetDrain");

            // Each array needs an asset for every index below its count; a missing one makes
            // ContentManager.Load throw and stops Load partway through.
            Sword = LoadNumbered(content, "SFX/sword", 2);
            Explosion = LoadNumbered(content, "SFX/explosion", 2);
            Laser = LoadNumbered(content, "SFX/laser", 3);
            VoiceHit = LoadNumbered(content, "SFX/voiceHit", 15);
            VoiceLaugh = LoadNumbered(content, "SFX/voiceLaugh", 8);
            VoiceDeath = LoadNumbered(content, "SFX/voiceDeath", 14);
        }

        /// <summary>
        /// Loads name0, name1, ... up to count - 1.
        /// </summary>
        private static SoundEffect[] LoadNumbered(ContentManager content, string name, int count)
        {
            SoundEffect[] sounds = new SoundEffect[count];
            // For example, LoadNumbered(content, "SFX/laser", 3) loads SFX/laser0, SFX/laser1 and
            // SFX/laser2; numbering starts at 0, and a count of 0 gives an empty array.
            for (int i = 0; i < count; i++)
            {
                // The index is appended as plain decimal text with no padding, so index 10 of
                // voiceHit is SFX/voiceHit10.
                sounds[i] = content.Load<SoundEffect>(name + i);
            }
            return sounds;
        }
    }
}
