/*
 * Tests the XPunk engine by running scenes through the game's frame loop with Switch, Step, Hold,
 * Tap and Get. Small test types record what the engine calls: Probe logs scene lifecycle calls and
 * Counter counts entity updates and renders. Other tests call components directly and never step.
 * Topics covered are deferred scene switching and entity joining, tags and component slots, hitbox
 * and grid collision, image, label, sprite and tile drawing, key actions and typed text, the
 * camera, timers and timelines, tweens, and the pixel and math helpers. XP.Input and XP.Camera are
 * shared across tests, so a test that changes them restores what later tests rely on.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XPunk;
using XPunk.Core;
using XPunk.Core.Colliders;
using XPunk.Core.Graphics;
using XPunk.Core.Logics;
using XPunk.Core.Tweens;
using Xunit;
using static LudumDare21.Tests.Host;

namespace LudumDare21.Tests
{
    /// <summary>
    /// The XPunk engine, driven by the Escape game's frame loop.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Records Begin, End and Update in call order, so a test can compare the exact lifecycle
        /// sequence.
        /// </summary>
        private class Probe : Scene
        {
            public List<string> Log = new List<string>();
            public override void Begin() { Log.Add("begin"); }
            public override void End() { Log.Add("end"); }
            public override void Update() { Log.Add("update"); base.Update(); }
        }

        /// <summary>
        /// Counts its own Update and Render calls before passing them on to Entity.
        /// </summary>
        private class Counter : Entity
        {
            public int Updates, Renders;
            public Counter(int x = 0, int y = 0) : base(x, y) { }
            public override void Update() { Updates++; base.Update(); }
            public override void Render(SpriteBatch spriteBatch) { Renders++; base.Render(spriteBatch); }
        }

        /// <summary>
        /// Adds its Child from inside Added. This checks that an entity added while another is
        /// joining also joins within the same step.
        /// </summary>
        private class Parent : Entity
        {
            public Entity Child = new Entity();
            public override void Added() { Scene.Add(Child); }
        }

        /// <summary>
        /// Builds an entity at (x, y) with a w-by-h Hitbox and queues it on the scene. The box
        /// covers x to x+w-1.
        /// </summary>
        private static Entity Box(Scene scene, int x, int y, int w, int h)
        {
            Entity e = new Entity(x, y);
            e.Collider = new Hitbox(w, h);
            scene.Add(e);
            return e;
        }

        /// <summary>
        /// Reads the whole texture into a row-major array, so pixel (x, y) is at index y * width +
        /// x.
        /// </summary>
        private static Color[] Pixels(Texture2D texture)
        {
            Color[] data = new Color[texture.PixelCount()];
            texture.GetData(data);
            return data;
        }

        [Fact]
        public void SceneSwitchWaitsForTheFrameAndEntitiesJoinAfterIt()
        {
            Probe first = (Probe)Switch(new Probe());
            Probe second = new Probe();
            // Assigning Scene only records the request; the current scene stays until the next
            // frame runs.
            Host.Game.Scene = second;
            Assert.Same(first, Host.Game.Scene);
            Step();
            Assert.Same(second, Host.Game.Scene);
            // The old scene still updates during the frame of the switch and gets End afterwards;
            // the new one has only had Begin.
            Assert.Equal(new[] { "begin", "update", "update", "end" }, first.Log);
            Assert.Equal(new[] { "begin" }, second.Log);

            Counter c = new Counter();
            // Add queues the entity: it is neither contained nor given a Scene until the next
            // step.
            second.Add(c);
            Assert.False(second.Contains(c));
            Assert.Null(c.Scene);
            Step();
            Assert.Same(second, c.Scene);
            Assert.Equal(0, c.Updates);
            // In its first frame the entity joins after the update pass but before rendering, so
            // it is drawn once without being updated.
            Assert.Equal(1, c.Renders);
            Step();
            Assert.Equal(1, c.Updates);
            // An inactive, invisible entity gets neither updates nor renders, so both counts stay
            // where they were.
            c.Active = false;
            c.Visible = false;
            Step();
            Assert.Equal(1, c.Updates);
            Assert.Equal(2, c.Renders);
        }

        [Fact]
        public void EntitiesComponentsAndTags()
        {
            Scene scene = Switch(new Scene());
            Entity a = new Entity(), b = new Entity();
            scene.Add(a);
            scene.Add(b);
            Step();
            a.AddTag("enemy");
            b.AddTag("enemy");
            Assert.Equal(2, scene.TagCount("enemy"));
            Assert.True(a.HasTag("enemy"));
            // An unknown tag gives null from GetEntitiesWithTag, though TagCount reports 0 for it.
            Assert.Null(scene.GetEntitiesWithTag("none"));
            Assert.Equal(0, scene.TagCount("none"));
            b.RemoveTag("enemy");
            Assert.False(b.HasTag("enemy"));

            Timer t = new Timer(1, null, TimerTypes.Oneshot, true);
            a.Add(new Logic(false));
            a.Add(t);
            Assert.Same(a, t.Entity);
            // Removing a component clears its Entity at once, but the slot is left as null: Count
            // stays 2 and a[1] is empty.
            t.RemoveSelf();
            Assert.Null(t.Entity);
            Assert.Equal(2, a.Count);
            Assert.Null(a[1]);
            Step();

            // RemoveSelf detaches at once, but scene.Count only drops at the next step. A second
            // Remove is tolerated, and an entity added and removed in the same frame never joins.
            a.RemoveSelf();
            Assert.Null(a.Scene);
            Assert.False(scene.Contains(a));
            Assert.Equal(2, scene.Count);
            scene.Remove(a);
            Entity queued = scene.Add(new Entity());
            scene.Remove(queued);
            Step();
            Assert.Equal(1, scene.Count);
            Assert.False(scene.Contains(queued));

            Parent parent = new Parent();
            scene.Add(parent);
            Step();
            // One step is enough for both the parent and the child it added in Added.
            Assert.True(scene.Contains(parent) && scene.Contains(parent.Child));
        }

        [Fact]
        public void HitboxGridRectangleAndPointCollision()
        {
            Scene scene = Switch(new Scene());
            Entity a = Box(scene, 10, 10, 8, 8);
            Entity b = Box(scene, 17, 17, 4, 4);
            Entity far = Box(scene, 40, 40, 4, 4);
            Step();
            far.AddTag("wall");
            // a covers 10 to 17 and b starts at 17, so they overlap by one pixel. Tested as if a
            // were at (0, 0) they do not, and a's real position is unchanged.
            Assert.True(a.Collides(b));
            Assert.False(a.Collides(b, new XPoint(0, 0)));
            Assert.Equal(new XPoint(10, 10), a.Position);
            // An entity with no collider never collides.
            Assert.False(a.Collides(new Entity()));
            // Rectangle and point edges follow the same rule: x 17 touches a's last column and x
            // 18 misses it.
            Assert.True(a.Collides(new Rectangle(17, 0, 5, 11)));
            Assert.False(a.Collides(new Rectangle(18, 0, 5, 11)));
            Assert.True(a.Collides(new Point(17, 17)));
            Assert.False(a.Collides(new Point(18, 17)));
            // The list form returns the first entity hit, skipping far, which misses. The tag form
            // never reports the entity checking itself.
            Assert.Same(b, a.Collides(new List<Entity> { far, b }));
            Assert.Null(a.Collides("wall"));
            Assert.Null(far.Collides("wall"));
            Assert.Empty(far.GetCollisions("wall"));
            // Moved to (38, 38), a spans 38 to 45 and overlaps far's box at 40 to 43.
            Assert.Same(far, a.Collides("wall", new XPoint(38, 38)));
            Assert.Equal(new List<Entity> { b }, a.GetCollisions(new List<Entity> { far, b }));

            Entity g = new Entity(100, 100);
            Grid grid = new Grid(8, 8, 3, 2, 4, 0);
            // The string marks cells (0, 0) and (2, 1) solid, as the indexer and GetCell checks
            // confirm; every other cell is empty.
            grid.LoadFromString("100\n001");
            g.Collider = grid;
            Assert.True(grid[0, 0] && grid.GetCell(2, 1) && !grid[1, 0]);
            Assert.True(grid.Collides(new Rectangle(104, 100, 1, 1)));
            Assert.False(grid.Collides(new Rectangle(112, 100, 8, 8)));
            Assert.True(grid.Collides(new Rectangle(125, 110, 20, 20)));
            Assert.True(grid.Collides(new Point(121, 108)));
            Assert.False(grid.Collides(new Point(112, 108)));
            // Collision is worked out from position and hitbox alone, even though the box has only
            // been queued and has not joined.
            Assert.True(Box(scene, 125, 110, 2, 2).Collides(new Rectangle(0, 0, 200, 200)));
            // Testing a hitbox against a grid collider is expected to throw NotSupportedException.
            Assert.Throws<System.NotSupportedException>(() => a.Collides(g));
            Assert.Equal(new Point(2, 1), grid.GetCellAt(20, 8));
        }

        [Fact]
        public void ImagesLabelsSpritemapsAndTiles()
        {
            Scene scene = Switch(new Scene());
            Texture2D sheet = XP.CreateRect(Color.Red, 24, 16);
            // The 24-by-16 sheet is red with a blue 8-by-8 square at (8, 0), which the partial
            // images and tiles below cut out.
            sheet.ClearPixels(new Rectangle(8, 0, 8, 8), Color.Blue);

            Image whole = new Image(sheet), part = new Image(sheet, new Rectangle(8, 0, 8, 8), 3, 4);
            Assert.Equal(sheet.Bounds, whole.ClipRect);
            Assert.Equal(new XPoint(3, 4), part.Position);
            whole.Alpha = 0.5f;
            // Alpha 0.5 gives alpha byte 127, since 0.5 * 255 = 127.5 is rounded down.
            Assert.Equal(127, whole.Color.A);
            whole.FlipX = whole.FlipY = true;
            Assert.True(whole.FlipX && whole.FlipY);
            whole.FlipX = false;
            Assert.True(!whole.FlipX && whole.FlipY);

            SpriteFont font = LudumDare21.Assets.FonScore;
            Label label = new Label(font, "Top: 0", HAlign.Center, VAlign.Bottom);
            Vector2 size = font.MeasureString("Top: 0");
            // Center and bottom alignment offset the text by half its width and by its full
            // height. The offset is recomputed when Text or an alignment changes.
            Assert.Equal(new Vector2(-size.X / 2, -size.Y), Get<Vector2>(label, "offset"));
            label.Text = "x12";
            size = font.MeasureString("x12");
            Assert.Equal(size.X, label.Width);
            Assert.Equal(new Vector2(-size.X / 2, -size.Y), Get<Vector2>(label, "offset"));
            label.HAlign = HAlign.Right;
            label.VAlign = VAlign.Top;
            Assert.Equal(new Vector2(-size.X, 0), Get<Vector2>(label, "offset"));

            int ends = 0;
            Spritemap sprite = new Spritemap(sheet, 8, 8, () => ends++);
            // Walk shows frames 1, 2 and 3, each for two updates, without looping. Eight updates
            // therefore end on frame 3 and fire the end callback once.
            sprite.Define("walk", new uint[] { 1, 2, 3 }, 2, false);
            sprite.Define("still", new uint[] { 5 });
            sprite.Play("walk");
            Assert.Equal(1u, sprite.Frame);
            for (int i = 0; i < 8; i++) sprite.Update();
            Assert.Equal(3u, sprite.Frame);
            Assert.Equal(1, ends);
            // Playing with the second argument true restarts the animation even though it is the
            // current one, so two updates give frame 2.
            sprite.Play("walk", true);
            sprite.Update(); sprite.Update();
            Assert.Equal(2u, sprite.Frame);
            sprite.Play("still");
            sprite.Update(); sprite.Update();
            Assert.Equal(5u, sprite.Frame);

            Entity e = new Entity();
            Tilemap map = new Tilemap(16, 16, 8, 8);
            map.SetTile(sheet, 1, 1, 0);
            map.SetTile(sheet, 0, 1, 1, 1);
            TiledImage tiled = new TiledImage(sheet, 2, 3, new Rectangle(8, 0, 8, 8));
            Assert.Equal(new Rectangle(0, 0, 16, 24), tiled.ClipRect);
            Assert.Equal(4, map.Count);
            e.Add(whole); e.Add(part); e.Add(label); e.Add(sprite); e.Add(map); e.Add(tiled);
            scene.Add(e);
            Step(2);
            // Two steps let the entity join and draw before the textures are read. The map texture
            // is 16 wide: pixel 8 of row 0 is blue, row 8 is red there, and the first tile is
            // empty.
            Color[] px = Pixels(Get<Texture2D>(map, "texture"));
            Assert.Equal(Color.Blue, px[8]);
            Assert.Equal(Color.Red, px[8 * 16 + 8]);
            Assert.Equal(Color.Transparent, px[0]);
            // The tiled image repeats the blue square 2 by 3 times, so its 16-by-24 texture is
            // entirely blue.
            Assert.All(Pixels(Get<Texture2D>(tiled, "texture")), c => Assert.Equal(Color.Blue, c));
        }

        [Fact]
        public void KeyActionsAndTypedText()
        {
            Switch(new Scene());
            // Jump is tied to both J and K. Pressed and released refer to the action as a whole,
            // so changing from K to J while held gives neither.
            XP.Input.DefineKey("Jump", Keys.J, Keys.K);
            Hold(Keys.K);
            Step();
            Assert.True(XP.Input.KeyCheck("Jump") && XP.Input.KeyPressed("Jump"));
            Hold(Keys.J);
            Step();
            Assert.True(XP.Input.KeyCheck("Jump"));
            Assert.False(XP.Input.KeyPressed("Jump") || XP.Input.KeyReleased("Jump"));
            Hold();
            Step();
            Assert.True(XP.Input.KeyReleased("Jump") && !XP.Input.KeyCheck("Jump"));

            XP.Input.TrackString = true;
            XP.Input.KeyboardString = "";
            Tap(Keys.H);
            Hold(Keys.I, Keys.D4);
            Step(3);
            Tap(Keys.Space);
            Tap(Keys.Z);
            Tap(Keys.Back);
            Tap(Keys.F1);
            XP.Input.TrackString = false;
            Tap(Keys.Q);
            Assert.Equal("H4I ", XP.Input.KeyboardString);
        }

        [Fact]
        public void CameraScaleZoomOriginAndEdges()
        {
            Switch(new Scene());
            Camera cam = XP.Camera;
            // With the origin at the center, position (320, 192) and zoom 1, the view spans 0 to
            // 640 by 0 to 384.
            cam.Origin = new Vector2(0.5f, 0.5f);
            cam.Position = new Vector2(320, 192);
            cam.ZoomXY = 1;
            Assert.Equal(0, cam.Left, 3);
            Assert.Equal(640, cam.Right, 3);
            Assert.Equal(0, cam.Top, 3);
            Assert.Equal(384, cam.Bottom, 3);
            Assert.Equal(640, cam.VisibleWidth, 3);
            Assert.Equal(new Vector2(640, 384), Vector2.Transform(new Vector2(320, 192), cam.Matrix));

            // Zoom 2 halves the visible area around the same center, giving left 160, right 480
            // and top 96. With the origin at zero the position becomes the top-left corner.
            cam.ZoomXY = 2;
            Assert.Equal(160, cam.Left, 3);
            Assert.Equal(480, cam.Right, 3);
            Assert.Equal(96, cam.Top, 3);
            cam.Origin = Vector2.Zero;
            Assert.Equal(320, cam.Left, 3);
            Assert.Equal(new Vector2(320, 192), Vector2.Transform(Vector2.Zero, cam.Inverse));

            // With the wider resolution at zoom 2 the visible width is 640.
            cam.SetResolution(1280, 384);
            Assert.Equal(640, cam.VisibleWidth, 3);
            cam.SetResolutionAsScale(2);
            Assert.Equal(new Vector2(320, 192), Vector2.Transform(Vector2.Zero, cam.Inverse));
            // XP.Camera is shared, so origin and zoom are put back for later tests.
            cam.Origin = new Vector2(0.5f, 0.5f);
            cam.ZoomXY = 1;
        }

        [Fact]
        public void TimerAndTimelineModes()
        {
            // These components are updated through the entity directly, without a scene. Each
            // timer lasts 2 updates.
            Entity e = new Entity();
            int fired = 0;
            Timer once = new Timer(2, () => fired++, TimerTypes.Oneshot, true);
            Timer loop = new Timer(2, () => fired += 10, TimerTypes.Looping, true);
            Timer keep = new Timer(2, () => fired += 100, TimerTypes.Persist);
            e.Add(once); e.Add(loop); e.Add(keep);
            keep.Start();
            for (int i = 0; i < 4; i++) e.Update();
            // Over 4 updates the one-shot fires once and removes itself (1), the looping one fires
            // twice (20), and the persistent one fires once (100). The persistent one then stops
            // and refills TimeLeft to 2.
            Assert.Equal(121, fired);
            Assert.Null(once.Entity);
            Assert.True(loop.Active);
            Assert.False(keep.Active);
            Assert.Equal(2u, keep.TimeLeft);
            Assert.StartsWith("Timer: 1 / 1, Oneshot", new Timer().ToString());

            List<uint> log = new List<uint>();
            Timeline line = new Timeline(TimelineTypes.Looping);
            // Events added out of order are run by time. Those sharing a time keep the order in
            // which they were added.
            line.AddEvent(3, () => log.Add(3));
            line.AddEvent(1, () => log.Add(1));
            line.AddEvent(1, () => log.Add(11));
            line.Active = true;
            e.Add(line);
            for (int i = 0; i < 4; i++) e.Update();
            // Updates reach times 1, 2 and 3, then the loop wraps to 1 again. Seeking then moves
            // between event times.
            Assert.Equal(new uint[] { 1, 11, 3, 1, 11 }, log);
            line.SeekBack();
            Assert.Equal(1u, line.Time);
            line.SeekForward();
            Assert.Equal(3u, line.Time);

            // A timeline of the default type removes itself after its last event; a persistent one
            // stops and rewinds to 0.
            Timeline one = new Timeline();
            one.AddEvent(2, null);
            Timeline persist = new Timeline(TimelineTypes.Persist);
            persist.AddEvent(1, null);
            persist.Active = one.Active = true;
            e.Add(one); e.Add(persist);
            e.Update(); e.Update();
            Assert.Null(one.Entity);
            Assert.False(persist.Active);
            Assert.Equal(0u, persist.Time);

            int zeros = 0;
            Timeline atZero = new Timeline(TimelineTypes.Looping);
            // An event at time 0 in a looping timeline fires once per update. The inner assert
            // fails if it ever repeats within a single update.
            atZero.AddEvent(0, () => Assert.True(++zeros < 10));
            atZero.Active = true;
            e.Add(atZero);
            e.Update(); e.Update();
            Assert.Equal(2, zeros);
        }

        [Fact]
        public void TweenDelayRepeatYoyoAndClear()
        {
            Switch(new Scene());
            List<float> seen = new List<float>();
            int done = 0;
            object target = new object();
            // Seven steps: the first passes with no update, then a forward pass reports 0, 0.5 and
            // 1, and a reversed pass reports 1, 0.5 and 0. The complete callback runs after each
            // pass.
            Tween.Add(new Tween(target, 2, () => done++, t => seen.Add(t.Percent), null, 1, 2, true));
            Step(7);
            Assert.Equal(new[] { 0f, 0.5f, 1f, 1f, 0.5f, 0f }, seen);
            Assert.Equal(2, done);

            Tween forever = Tween.Add(new Tween(target, 4, null, null, Ease.cubeOut, 0, -1, false));
            Step(2);
            // Halfway through, the eased Value equals cubeOut(0.5). ClearOnTarget stops the tween,
            // so Percent stays at 0.5.
            Assert.Equal(Ease.cubeOut(0.5f), forever.Value);
            Tween.ClearOnTarget(target);
            Step();
            Assert.Equal(0.5f, forever.Percent);

            // One tween ends and leaves its slot empty; the next clears its own target, itself
            // included, from its complete callback.
            Tween.Add(new Tween(target, 1, null));
            Tween.Add(new Tween(target, 1, () => { done++; Tween.ClearOnTarget(target); }));
            Step(2);
            // done rises by one, showing that clearing from inside the callback does not make it
            // run twice.
            Assert.Equal(3, done);

            foreach (Tween.TweenEase ease in new Tween.TweenEase[] { Ease.backIn, Ease.cubeOut, Ease.cubeInOut })
            {
                // Every ease maps 0 to 0 and 1 to 1. backIn dips below zero early, cubeOut passes
                // 0.8 by halfway, and cubeInOut is symmetric about 0.5.
                Assert.Equal(0, ease(0), 4);
                Assert.Equal(1, ease(1), 4);
            }
            Assert.True(Ease.backIn(0.2f) < 0);
            Assert.True(Ease.cubeOut(0.5f) > 0.8f);
            Assert.Equal(0.5f, Ease.cubeInOut(0.5f), 4);
            Assert.True(Ease.cubeInOut(0.25f) < 0.25f && Ease.cubeInOut(0.75f) > 0.75f);
        }

        [Fact]
        public void HelpersApproachClampAndPixels()
        {
            float f = 5;
            // The second argument is the step and the third the target. 5 moves toward 4 by at
            // most 2 and stops at 4; 4 then moves 3 toward 10, giving 7.
            XP.Approach(ref f, 2, 4);
            Assert.Equal(4, f);
            XP.Approach(ref f, 3, 10);
            Assert.Equal(7, f);
            Assert.Equal(3, XP.Clamp(9, 1, 3));
            Assert.Equal(1, XP.Clamp(-9, 1, 3));

            Color[] hollow = Pixels(XP.CreateHollowRect(Color.Red, 4, 3));
            // A 4-by-3 outline has 4 + 4 + 1 + 1 = 10 red pixels. Index 5 (row 1, column 1) is
            // inside the outline and index 7 (row 1, column 3) is on its edge.
            Assert.Equal(10, System.Array.FindAll(hollow, c => c == Color.Red).Length);
            Assert.Equal(Color.Transparent, hollow[5]);
            Assert.Equal(Color.Red, hollow[7]);

            Texture2D circle = XP.CreateCircle(Color.Red, 5);
            Assert.Equal(12, circle.Width);
            Color[] ring = Pixels(circle);
            // Row 5 is red at its right edge, column 11, but clear at column 6, so only the ring
            // is drawn.
            Assert.Equal(Color.Red, ring[5 * 12 + 11]);
            Assert.Equal(Color.Transparent, ring[5 * 12 + 6]);

            Texture2D dest = XP.CreateRect(Color.White, 4, 4);
            Texture2D src = XP.CreateRect(Color.Red, 2, 2);
            // The 2-by-2 red block lands on columns 2 and 3 of rows 1 and 2, leaving (1, 1) white.
            // Clearing row 3 without a color makes it transparent.
            dest.CopyPixels(src, 2, 1);
            dest.ClearPixels(new Rectangle(0, 3, 4, 1));
            Color[] px = Pixels(dest);
            Assert.Equal(Color.Red, px[1 * 4 + 2]);
            Assert.Equal(Color.Red, px[2 * 4 + 3]);
            Assert.Equal(Color.White, px[1 * 4 + 1]);
            Assert.Equal(Color.Transparent, px[3 * 4 + 3]);
            dest.Clear(Color.Blue);
            Assert.All(Pixels(dest), c => Assert.Equal(Color.Blue, c));
        }
    }
}
