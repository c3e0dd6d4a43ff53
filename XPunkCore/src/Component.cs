/*
 * Base type for the parts an Entity holds. It keeps the owning entity in an internal field,
 * exposed through the read-only Entity property, and carries the Active and Visible flags. Added,
 * Removed, Update and Render are empty virtual hooks for subclasses to override.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core
{
    public class Component
    {
        internal Entity entity;

        public bool Active, Visible;

        public Component(bool active, bool visible)
        {
            Active = active;
            Visible = visible;
        }

        public virtual void Added()
        {
            return;
        }

        public virtual void Removed()
        {
            return;
        }

        public virtual void Update()
        {
            return;
        }

        public virtual void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            return;
        }

        /// <summary>
        /// Hands removal to the owning entity, so the entity field has to be set before this is
        /// called.
        /// </summary>
        public void RemoveSelf()
        {
            entity.Remove(this);
        }
        
        public Entity Entity
        {
            get { return entity; }
        }
    }
}
