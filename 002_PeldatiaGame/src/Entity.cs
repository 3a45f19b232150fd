/*
 * Pools game entities by type. Alloc reuses an instance from that type's stack, or builds the
 * subclass mapped in EntityLogicTypes by reflection, and then calls Init. Init sets the entity's
 * id, type, resource path and config, marks it active and runs OnInit. Free reverses this in
 * order: it clears IsActive, runs OnFree, removes the entity from EntityManager, destroys any
 * bound GameObject and pushes the instance back onto its type's stack. Each type's stack is
 * created lazily in Alloc, so an entity should come from Alloc for Free to have a stack to push
 * onto.
 */
using Peldatia.FirmWare;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Peldatia.Game.Entity;

namespace Peldatia.Game
{

    public class Entity
    {
        public enum EntityType : int
        {
            Base = 0,
            Region = 1,
            Room,
            Furniture,
            LineQueue,
            PointsQueue,
            Prison,//病房
            Staff,
            Trash,//垃圾
            Money,
            Bus,
            Point,
            PoliceCar,
            Director,
            SpItem,
            AdCar,
            AdBus,
            AdNpc,
            
            Count,
        }

        static public readonly HashSet<EntityType> uniqueConfigGroup = new HashSet<EntityType>() 
        { 
            EntityType.Region,
            EntityType.Room
        };

        public ulong ObjectId { get; private set; }
        public uint ConfigId { get; private set; }
        public EntityType Type { get; private set; }
        public string ResPath { get; private set; }
        public GameObject GameObject { get; private set; }
        public bool IsActive { get; private set; }


		/// <summary>
		/// 实体创建时的统一方案
		/// </summary>

		private static readonly Stack<Entity>[] _entityPools = new Stack<Entity>[(int)EntityType.Count];
        /// <summary>
        /// Overwrites every identity field, so a recycled instance keeps nothing from its previous
        /// use; GameObject was already cleared by Free. OnInit runs last, so overrides see the new
        /// values.
        /// </summary>
        public void Init(ulong uid, EntityType type, string resPath, uint configId = 0)
        {
            ObjectId = uid;
            Type = type;
            ResPath = resPath;
            ConfigId = configId;
            IsActive = true;
            OnInit();
        }

        protected virtual void OnInit()
        {

        }

        public virtual void BindObject(GameObject go)
        {
            GameObject = go;
        }

        public virtual void Update(float delta)
        {

        }

        /// <summary>
        /// Destroys the current object through LoaderMgr and leaves GameObject null until
        /// SetGameObject or BindObject supplies another.
        /// </summary>
        public virtual void PreChangeGameObject()
        {
			LoaderMgr.DestorySync(GameObject);
            GameObject = null;
		}

        public void SetGameObject(GameObject go)
        {
            GameObject = go;
        }


        public virtual void OnClick()
		{

		}

		/// <summary>
		/// IsActive is cleared before OnFree, so override code already sees the entity as inactive.
		/// </summary>
		public virtual void Free()
        {
            IsActive = false;
            OnFree();
            EntityManager.RemoveEntity(this);
			
			// Unity's implicit bool on GameObject is false for null and for already destroyed
			// objects, so both skip the destroy.
			if(GameObject)
			{
				LoaderMgr.DestorySync(GameObject);
                GameObject = null;
			}

            // The stack is chosen by Type, and the same index is used in Alloc, so a popped
            // instance always has the subclass its type maps to.
            _entityPools[(int)Type].Push(this);
        }

        public virtual void OnFree()
        {

        }

		/// <summary>
		/// Trash and Point have no subclass of their own and use the base Entity.
		/// </summary>
		static private readonly Dictionary<EntityType, Type> EntityLogicTypes = new Dictionary<EntityType, Type>
		{
            [EntityType.Base] = typeof(Entity),
			[EntityType.Region] = typeof(EntityRegion),
			[EntityType.Room] = typeof(EntityRoom),
			[EntityType.Furniture] = typeof(EntityFurniture),
			[EntityType.LineQueue] = typeof(EntityLineQueue),
			[EntityType.PointsQueue] = typeof(EntityPointsQueue),
			[EntityType.Prison] = typeof(EntityPrison),
			[EntityType.Staff] = typeof(EntityStaff),
			[EntityType.Trash] = typeof(Entity),
			[EntityType.Money] = typeof(EntityMoney),
			[EntityType.Bus] = typeof(EntityBus),
			[EntityType.Point] = typeof(Entity),
			[EntityType.PoliceCar] = typeof(EntityPoliceCar),
			[EntityType.Director] = typeof(EntityDirector),
			[EntityType.SpItem] = typeof(EntitySpItem),
			[EntityType.AdCar] = typeof(EntityAdCar),
			[EntityType.AdBus] = typeof(EntityAdBus),
			[EntityType.AdNpc] = typeof(EntityNpcNoState)
		};

		public static Entity Alloc(ulong uid, EntityType type, string resPath, uint configId = 0)
        {
            Stack<Entity> pool = _entityPools[(int)type];
            if(pool == null)
            {
                // The 64 is only an initial capacity; the stack grows past it when more are freed.
                _entityPools[(int)type] = pool = new Stack<Entity>(64);
			}
            // Example: the first Alloc(7, EntityType.Room, path) finds an empty stack and creates
            // an EntityRoom. After that entity is freed, the next Room allocation pops the same
            // object and re-initialises it.
            Entity e = pool.Count > 0 ? pool.Pop() : (Activator.CreateInstance(EntityLogicTypes[type]) as Entity);
            e.Init(uid, type, resPath, configId);
            return e;
        }
    }
}
