using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core
{
    // A Scene represents a room / areas / world in your game. 
    public class Scene
    {
        private List<Entity> entities;
        private List<Entity> toAdd;

        private Dictionary<string, List<Entity>> tagBook;
        private Vector2 mouse;

        /// <summary>
        /// If true, the Scene's MouseX/MouseY will reflect the mouse's position at the start of
        /// the frame. These values are stored in world-space, accounting for camera panning/movement.
        /// </summary>
        public bool TrackMouse;

        /// <summary>
        /// Initializes a new Scene object.
        /// </summary>
        /// <param name="trackMouse">Set the Scene's TrackMouse value.</param>
        public Scene(bool trackMouse = false)
        {
            entities = new List<Entity>();
            toAdd = new List<Entity>();
            tagBook = new Dictionary<string, List<Entity>>();
            TrackMouse = trackMouse;
        }

        /// <summary>
        /// Called when the Scene is started.
        /// </summary>
        public virtual void Begin()
        {

        }

        /// <summary>
        /// Called when the Scene is ended.
        /// </summary>
        public virtual void End()
        {

        }

        /// <summary>
        /// Update the Scene. Also updates all its active Entities.
        /// </summary>
        public virtual void Update()
        {
            if(TrackMouse)
            {
                // Screen coordinates are mapped through the inverse camera transform so the stored
                // mouse position is in world space.
                mouse = Vector2.Transform(new Vector2(XP.Input.MouseX, XP.Input.MouseY), XP.Camera.Inverse);
            }
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] != null && entities[i].Active)
                {
                    entities[i].Update();
                }
            }

            // Entities that were removed during this frame's updates leave null slots, which are
            // cleared only after the loop ends.
            entities.RemoveAll(e => e == null);

            // New entities join after this frame's updates, so they are first updated on the next
            // frame.
            if (toAdd.Count > 0)
            {
                // By index, so entities that an Added hook adds join in this same pass.
                for (int i = 0; i < toAdd.Count; i++)
                {
                    Entity entity = toAdd[i];
                    entities.Add(entity);
                    entity.scene = this;
                    entity.Added();
                }
                toAdd.Clear();
            }
        }

        /// <summary>
        /// Renders the Scene and its Entities.
        /// </summary>
        public virtual void Render(SpriteBatch spriteBatch)
        {
            foreach (Entity entity in entities)
            {
                if (entity != null && entity.Visible)
                {
                    entity.Render(spriteBatch);
                }
            }
        }

        /// <summary>
        /// The mouse X position in the game world, accounting for camera panning/movement.
        /// </summary>
        public float MouseX
        {
            get { return mouse.X; }
        }

        /// <summary>
        /// The mouse Y position in the game world, accounting for camera panning/movement.
        /// </summary>
        public float MouseY
        {
            get { return mouse.Y; }
        }

        /// <summary>
        /// Amount of entities currently in the scene.
        /// Includes both Active and Inactive entities.
        /// </summary>
        public int Count
        {
            get { return entities.Count; }
        }

        /// <summary>
        /// Checks if the Entity is added to the Scene.
        /// </summary>
        /// <param name="entity">The Entity.</param>
        /// <returns>If the Entity is in the Scene.</returns>
        public bool Contains(Entity entity)
        {
            return entities.Contains(entity);
        }

        /// <summary>
        /// Adds a new Entity to the Scene at the end of the current frame.
        /// </summary>
        /// <param name="entity">The Entity object you want to add.</param>
        /// <returns>The added Entity object.</returns>
        public Entity Add(Entity entity)
        {
            // The entity is queued and not in the scene yet; Contains returns false for it and its
            // Scene stays null until the next Update.
            toAdd.Add(entity);
            return entity;
        }

        /// <summary>
        /// Removes the Entity from the Scene.
        /// </summary>
        /// <param name="entity">The Entity you want to remove.</param>
        /// <returns>The removed Entity object.</returns>
        public Entity Remove(Entity entity)
        {
            // The slot is set to null rather than removed so an update loop in progress keeps
            // valid indices. The entity's tags are not removed from tagBook. An entity still
            // queued is only dropped from the queue, and one already removed is left as it is.
            int index = entities.FindIndex(e => e == entity);
            if (index < 0)
            {
                toAdd.Remove(entity);
                return entity;
            }
            entities[index] = null;
            entity.Removed();
            entity.scene = null;
            return entity;
        }

        /// <summary>
        /// Current amount of Entities with the tag.
        /// </summary>
        /// <param name="tag">Tag label.</param>
        public int TagCount(string tag)
        {
            if (tagBook.ContainsKey(tag))
            {
                return tagBook[tag].Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns a list of Entities that have been tagged with the tag provided,
        /// or null if the tag doesn't exist.
        /// </summary>
        /// <param name="tag">Tag label.</param>
        /// <returns>List of tagged Entity objects.</returns>
        public List<Entity> GetEntitiesWithTag(string tag)
        {
            if (tagBook.ContainsKey(tag))
            {
                // Returns the scene's own list, so changes made by the caller change the tag
                // registry too.
                return tagBook[tag];
            }
            return null;
        }

        internal bool EntityHasTag(Entity entity, string tag)
        {
            if (!tagBook.ContainsKey(tag))
            {
                return false;
            }

            return tagBook[tag].Contains(entity);
        }

        internal void RegisterEntityTag(Entity entity, string tag)
        {
            if (!tagBook.ContainsKey(tag))
            {
                tagBook[tag] = new List<Entity>();
            }

            // Tagging the same entity twice adds it twice, and each copy needs its own RemoveTag.
            tagBook[tag].Add(entity);
        }

        internal void DeregisterEntityTag(Entity entity, string tag)
        {
            // Throws KeyNotFoundException if the tag was never registered.
            tagBook[tag].Remove(entity);
        }

    }
}
