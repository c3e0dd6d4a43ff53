// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Monocle
{
    public class Entity
    {
        public Vector2 Position;
        public int Depth;
        public bool Active = true;
        public bool Visible = true;
        public bool Collidable = true;

        private Collider collider;
        private List<Component> components = new List<Component>();

        public Entity(Vector2 position)
        {
            Position = position;
        }

        public Entity()
            : this(Vector2.Zero)
        {
        }

        public Scene Scene { get; internal set; }

        public float X
        {
            get { return Position.X; }
            set { Position.X = value; }
        }

        public float Y
        {
            get { return Position.Y; }
            set { Position.Y = value; }
        }

        public Collider Collider
        {
            get { return collider; }
            set
            {
                collider = value;
                if (collider != null)
                {
                    collider.Entity = this;
                }
            }
        }

        internal List<Component> Components
        {
            get { return components; }
        }

        /// <summary>
        /// Called as the entity joins a scene, with Scene already set.
        /// </summary>
        public virtual void Added(Scene scene)
        {
        }

        /// <summary>
        /// Called once every entity that joined in the same frame is in the scene.
        /// </summary>
        public virtual void Awake(Scene scene)
        {
        }

        public virtual void Removed(Scene scene)
        {
        }

        /// <summary>
        /// Components added or removed during the update take effect from the next one.
        /// </summary>
        public virtual void Update()
        {
            foreach (Component component in components.ToArray())
            {
                if (component.Active && component.Entity == this)
                {
                    component.Update();
                }
            }
        }

        public virtual void Render()
        {
            foreach (Component component in components.ToArray())
            {
                if (component.Visible)
                {
                    component.Render();
                }
            }
        }

        public virtual void DebugRender()
        {
            if (collider != null)
            {
                collider.Render(Collidable ? Color.Red : Color.DarkRed);
            }
        }

        public void Add(Component component)
        {
            components.Add(component);
            component.Added(this);
        }

        public void Remove(Component component)
        {
            if (components.Remove(component))
            {
                component.Removed(this);
            }
        }

        public void RemoveSelf()
        {
            if (Scene != null)
            {
                Scene.Remove(this);
            }
        }

        /// <summary>
        /// Only the other entity's Collidable counts: an entity that is not collidable itself can
        /// still look for others.
        /// </summary>
        public bool CollideCheck(Entity other)
        {
            return other != this && other.Collidable && collider != null && collider.Collide(other);
        }

        public bool CollideCheck<T>() where T : Entity
        {
            foreach (T other in Scene.Tracker.GetEntities<T>())
            {
                if (CollideCheck(other))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CollideLine(Vector2 from, Vector2 to)
        {
            return collider != null && collider.CollideLine(from, to);
        }

        /// <summary>
        /// Calls action with each component of type T on the entities this one touches.
        /// </summary>
        public void CollideDoByComponent<T>(Action<T> action) where T : Component
        {
            foreach (T component in Scene.Tracker.GetComponents<T>())
            {
                if (CollideCheck(component.Entity))
                {
                    action(component);
                }
            }
        }
    }

    /// <summary>
    /// An entity that knows its scene's type.
    /// </summary>
    public class SpecEntity<T> : Entity where T : Scene
    {
        public SpecEntity(Vector2 position)
            : base(position)
        {
        }

        public SpecEntity()
        {
        }

        public T SpecScene
        {
            get { return Scene as T; }
        }
    }

    public class Component
    {
        public bool Active;
        public bool Visible;

        public Component(bool active, bool visible)
        {
            Active = active;
            Visible = visible;
        }

        public Entity Entity { get; private set; }

        public Scene Scene
        {
            get { return Entity == null ? null : Entity.Scene; }
        }

        public virtual void Added(Entity entity)
        {
            Entity = entity;
        }

        public virtual void Removed(Entity entity)
        {
            Entity = null;
        }

        public virtual void Update()
        {
        }

        public virtual void Render()
        {
        }

        public void RemoveSelf()
        {
            if (Entity != null)
            {
                Entity.Remove(this);
            }
        }
    }

    public abstract class Collider
    {
        public Entity Entity { get; internal set; }

        public abstract float Left { get; }
        public abstract float Top { get; }
        public abstract float Right { get; }
        public abstract float Bottom { get; }

        public bool Collide(Entity other)
        {
            Collider c = other.Collider;
            return c != null && Left < c.Right && c.Left < Right && Top < c.Bottom && c.Top < Bottom;
        }

        /// <summary>
        /// Whether the segment from a to b crosses the box: the segment is clipped against each
        /// pair of sides in turn.
        /// </summary>
        public bool CollideLine(Vector2 a, Vector2 b)
        {
            float enter = 0, leave = 1;
            Vector2 d = b - a;
            float[] p = { -d.X, d.X, -d.Y, d.Y };
            float[] q = { a.X - Left, Right - a.X, a.Y - Top, Bottom - a.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    float t = q[i] / p[i];
                    if (p[i] < 0)
                    {
                        enter = Math.Max(enter, t);
                    }
                    else
                    {
                        leave = Math.Min(leave, t);
                    }
                }
            }
            return enter <= leave;
        }

        public void Render(Color color)
        {
            Draw.HollowRect(Left, Top, Right - Left, Bottom - Top, color);
        }
    }

    /// <summary>
    /// A box of Width by Height at Position from its entity.
    /// </summary>
    public class Hitbox : Collider
    {
        public float Width;
        public float Height;
        public Vector2 Position;

        public Hitbox(float width, float height, float x = 0, float y = 0)
        {
            Width = width;
            Height = height;
            Position = new Vector2(x, y);
        }

        public override float Left
        {
            get { return Entity.X + Position.X; }
        }

        public override float Top
        {
            get { return Entity.Y + Position.Y; }
        }

        public override float Right
        {
            get { return Left + Width; }
        }

        public override float Bottom
        {
            get { return Top + Height; }
        }
    }
}
