// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Monocle
{
    public class Scene
    {
        public EntityList Entities { get; private set; }
        public Tracker Tracker { get; private set; }
        public List<Renderer> Renderers { get; private set; }
        /// <summary>
        /// Scaled seconds since the scene began.
        /// </summary>
        public float TimeActive { get; private set; }

        private Dictionary<Type, Stack<Entity>> pools = new Dictionary<Type, Stack<Entity>>();

        public Scene()
        {
            Entities = new EntityList(this);
            Tracker = new Tracker(this);
            Renderers = new List<Renderer>();
        }

        public virtual void Begin()
        {
        }

        public virtual void End()
        {
        }

        internal void BeforeUpdate()
        {
            TimeActive += Engine.DeltaTime;
        }

        public virtual void Update()
        {
            Entities.Update();
        }

        /// <summary>
        /// Entities added or removed during the frame join or leave here, after every update.
        /// </summary>
        internal void AfterUpdate()
        {
            Entities.UpdateLists();
        }

        public virtual void Render()
        {
            foreach (Renderer renderer in Renderers)
            {
                renderer.Render(this);
            }
        }

        /// <summary>
        /// True on the frame when TimeActive passes a multiple of interval.
        /// </summary>
        public bool OnInterval(float interval)
        {
            return (int)((TimeActive - Engine.DeltaTime) / interval) < (int)(TimeActive / interval);
        }

        public Entity Add(Entity entity)
        {
            Entities.Add(entity);
            return entity;
        }

        public void Remove(Entity entity)
        {
            Entities.Remove(entity);
        }

        /// <summary>
        /// A [Pooled] type reuses an instance that left a scene; anything else is new.
        /// </summary>
        public T CreateAndAdd<T>() where T : Entity, new()
        {
            Stack<Entity> pool;
            T entity = pools.TryGetValue(typeof(T), out pool) && pool.Count > 0 ? (T)pool.Pop() : new T();
            Add(entity);
            return entity;
        }

        internal void Recycle(Entity entity)
        {
            Type type = entity.GetType();
            if (type.GetCustomAttribute<PooledAttribute>() != null)
            {
                if (!pools.ContainsKey(type))
                {
                    pools[type] = new Stack<Entity>();
                }
                pools[type].Push(entity);
            }
        }
    }

    public class EntityList
    {
        private Scene scene;
        private List<Entity> entities = new List<Entity>();
        private List<Entity> toAdd = new List<Entity>();
        private List<Entity> toRemove = new List<Entity>();

        internal EntityList(Scene scene)
        {
            this.scene = scene;
        }

        internal List<Entity> All
        {
            get { return entities; }
        }

        internal void Add(Entity entity)
        {
            if (!toAdd.Contains(entity) && !entities.Contains(entity))
            {
                toAdd.Add(entity);
            }
        }

        internal void Remove(Entity entity)
        {
            if (!toAdd.Remove(entity) && entities.Contains(entity) && !toRemove.Contains(entity))
            {
                toRemove.Add(entity);
            }
        }

        internal void UpdateLists()
        {
            if (toRemove.Count > 0)
            {
                Entity[] leaving = toRemove.ToArray();
                toRemove.Clear();
                foreach (Entity entity in leaving)
                {
                    entities.Remove(entity);
                    entity.Removed(scene);
                    entity.Scene = null;
                    scene.Recycle(entity);
                }
            }

            if (toAdd.Count > 0)
            {
                // Each of the batch is Added as it joins; Awake comes once all of them are in.
                Entity[] joining = toAdd.ToArray();
                toAdd.Clear();
                foreach (Entity entity in joining)
                {
                    entities.Add(entity);
                    entity.Scene = scene;
                    entity.Added(scene);
                }
                foreach (Entity entity in joining)
                {
                    entity.Awake(scene);
                }
            }
        }

        internal void Update()
        {
            foreach (Entity entity in entities)
            {
                if (entity.Active)
                {
                    entity.Update();
                }
            }
        }

        /// <summary>
        /// Larger Depth is drawn first, so smaller Depth lies on top.
        /// </summary>
        public void Render()
        {
            foreach (Entity entity in entities.OrderByDescending(e => e.Depth))
            {
                if (entity.Visible)
                {
                    entity.Render();
                }
            }
        }

        public void DebugRender()
        {
            foreach (Entity entity in entities)
            {
                entity.DebugRender();
            }
        }
    }

    /// <summary>
    /// Finds the scene's entities and components by type.
    /// </summary>
    public class Tracker
    {
        private Scene scene;

        internal Tracker(Scene scene)
        {
            this.scene = scene;
        }

        public T GetEntity<T>() where T : Entity
        {
            return scene.Entities.All.OfType<T>().FirstOrDefault();
        }

        public List<T> GetEntities<T>() where T : Entity
        {
            return scene.Entities.All.OfType<T>().ToList();
        }

        public List<T> GetComponents<T>() where T : Component
        {
            return scene.Entities.All.SelectMany(e => e.Components).OfType<T>().ToList();
        }
    }

    /// <summary>
    /// Marks a type that the Tracker looks up. The Tracker here finds any type with its
    /// subclasses, so inherited changes nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackedAttribute : Attribute
    {
        public TrackedAttribute(bool inherited = false)
        {
        }
    }

    /// <summary>
    /// Marks an entity type whose removed instances CreateAndAdd reuses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PooledAttribute : Attribute
    {
    }
}
