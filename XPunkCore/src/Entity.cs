/*
 * Game object that owns a position, flags, an optional collider and a list of components, and
 * belongs to at most one Scene through the scene field. Update and Render walk the components in
 * list order, skipping empty slots and those inactive or hidden. Tags and tag-based collision
 * queries are forwarded to the scene, so they need the entity to have joined one. Each collision
 * query that takes a position moves Position there, runs the plain query and puts the old Position
 * back.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core
{
    // The Entity holds all the Components and has an attached Scene. 
    // Entities should be treated as living, interactable entities of the game.
    public class Entity
    {
        public XPoint Position;
        public bool Active;
        public bool Visible;
        public bool Collidable;
        /// <summary>
        /// Base depth that graphics add their per-component offset to when drawing.
        /// </summary>
        public float Depth;
        internal Scene scene;

        private Collider collider;
        private List<Component> components;

        public Entity(int x = 0, int y = 0, bool active = true, bool visible = true, bool collidable = false)
        {
            Position.X = x;
            Position.Y = y;
            Active = active;
            Visible = visible;
            Collidable = collidable;
            Depth = 0.5f;
            components = new List<Component>();
        }

        public virtual void Added()
        {

        }

        public virtual void Removed()
        {

        }

        public virtual void Update()
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] != null && components[i].Active)
                {
                    components[i].Update();
                }
            }
        }

        public virtual void Render(SpriteBatch spriteBatch)
        {
            // Each visible component draws with an offset 0.0001 lower than the one before, so
            // three visible components get 0, -0.0001 and -0.0002 added to the base depth and keep
            // a distinct order.
            float tempDepth = 0f;
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] != null && components[i].Visible)
                {
                    components[i].Render(spriteBatch, tempDepth, Position);
                    tempDepth -= 0.0001f;
                }
            }
        }

        /// <summary>
        /// Needs scene to be set; Scene.Remove clears it and calls Removed.
        /// </summary>
        public void RemoveSelf()
        {
            scene.Remove(this);
        }

        public Scene Scene
        {
            get { return scene; }
        }


        /////////////////////// TAGS

        public void AddTag(string tag)
        {
            // A repeat call adds the entity to the tag's list again, since RegisterEntityTag does
            // not check for an existing entry.
            scene.RegisterEntityTag(this, tag);
        }

        public void RemoveTag(string tag)
        {
            scene.DeregisterEntityTag(this, tag);
        }

        public bool HasTag(string tag)
        {
            return scene.EntityHasTag(this, tag);
        }


        /////////////////////// COMPONENTS

        public int Count
        {
            get { return components.Count; }
        }

        public Component this[int i]
        {
            get { return components[i]; }
        }

        public Component Add(Component component)
        {
            if (components == null)
            {
                components = new List<Component>();
            }

            components.Add(component);
            // The owner is set before Added, so the hook can already reach its entity.
            component.entity = this;
            component.Added();
            return component;
        }

        public Component Remove(Component component)
        {
            // The slot is set to null rather than removed, so Update and Render keep valid indices
            // if this runs inside their loops; Count and the indexer still include the emptied
            // slot.
            components[components.FindIndex(e => e == component)] = null;
            component.entity = null;
            component.Removed();
            return component;
        }


        ///////////////// COLLIDER

        public Collider Collider
        {
            get
            {
                return collider;
            }
            set
            {
                // The outgoing collider is detached before the new one is attached, so a collider
                // points back only at the entity that holds it; assigning null just clears it.
                if (collider != null)
                {
                    collider.entity = null;
                }
                collider = value;
                if (collider != null)
                {
                    collider.entity = this;
                }
            }
        }

        public bool Collides(Entity other)
        {
            if (other.Collider == null)
            {
                return false;
            }
            return this.Collider.Collides(other.Collider);
        }

        public bool Collides(Entity other, XPoint at)
        {
            XPoint old = Position;
            Position = at;
            bool hit = Collides(other);
            Position = old;
            return hit;
        }

        /// <summary>
        /// Returns the first entity in list order that hits, or null when none does or the list is
        /// null, which is what GetEntitiesWithTag gives for an unknown tag.
        /// </summary>
        public Entity Collides(List<Entity> others)
        {
            if (others == null)
            {
                return null;
            }

            // The entity itself is skipped, since it is in the list of its own tag.
            foreach (Entity e in others)
            {
                if (e != this && Collides(e))
                {
                    return e;
                }
            }
            return null;
        }

        public Entity Collides(List<Entity> others, XPoint at)
        {
            XPoint old = Position;
            Position = at;
            Entity e = Collides(others);
            Position = old;
            return e;
        }

        public Entity Collides(string tag)
        {
            return Collides(scene.GetEntitiesWithTag(tag));
        }

        public Entity Collides(string tag, XPoint at)
        {
            XPoint old = Position;
            Position = at;
            Entity e = Collides(tag);
            Position = old;
            return e;
        }

        public bool Collides(Rectangle rect)
        {
            return this.Collider.Collides(rect);
        }

        public bool Collides(Rectangle rect, XPoint at)
        {
            XPoint old = Position;
            Position = at;
            bool hit = Collides(rect);
            Position = old;
            return hit;
        }

        public bool Collides(Point point)
        {
            return this.Collider.Collides(point);
        }

        public bool Collides(Point point, XPoint at)
        {
            XPoint old = Position;
            Position = at;
            bool hit = Collides(point);
            Position = old;
            return hit;
        }

        /// <summary>
        /// Unlike Collides with a list, this collects every hit instead of stopping at the first.
        /// </summary>
        public List<Entity> GetCollisions(List<Entity> others)
        {
            List<Entity> list = new List<Entity>();
            foreach (Entity e in others)
            {
                if (e != this && Collides(e))
                {
                    list.Add(e);
                }
            }
            return list;
        }

        public List<Entity> GetCollisions(string tag)
        {
            return GetCollisions(scene.GetEntitiesWithTag(tag));
        }
    }
}
