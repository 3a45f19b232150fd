/*
 * A static registry of live entities. Each entity is indexed by object id in one dictionary and,
 * inside a per-type EntityGroup, by config id. CreatEntity allocates an entity, optionally loads
 * and instantiates its prefab, binds and registers it, and then hands it to the callback;
 * RemoveEntity undoes the registration. The other methods walk the groups to find rooms by type,
 * region or build state, NPCs by character type and state, prisoners by data, position or bed
 * room, and staff counts. Groups are created on the first registration of a type and are unique
 * when the type is in Entity.uniqueConfigGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Peldatia.Game
{
	public class EntityManager
	{
		public static int EntityCount { get { return _entities.Count; } }

		public static int EntityGroupCount { get { return _entityGroups.Count; } }

		/// <summary>
		/// With a resource path, the prefab loads asynchronously and the entity is bound and
		/// registered before the callback gets it, so it is already queryable there; a failed load
		/// frees the entity and passes null with the code. Without a path, the callback runs before
		/// this method returns.
		/// </summary>
		public static void CreatEntity(Entity.EntityType type, string resPath, uint configId,
			Action<LocalCode, Entity> callback)
		{
			Entity entity = Entity.Alloc(UUID.newID, type, resPath, configId);

			if (!string.IsNullOrEmpty(resPath))
			{
				LoaderMgr.LoadAsync(resPath, LoadingSetting.Instance.GetLoadAppearence,
					LoaderMgr.Channel.Appearence,
					LoaderMgr.Priority.ENTITY, true, (code, o) =>
					{
						if (code == 0)
						{
							var go = LoaderMgr.InstanceSync(o) as GameObject;
							entity.BindObject(go);

							OnCreatEntity(entity);
							callback((LocalCode)code, entity);
						}
						else
						{
							entity.Free();
							callback((LocalCode)code, null);
						}
					});
			}
			else
			{
				OnCreatEntity(entity);
				callback(LocalCode.SUCCESS, entity);
			}
		}

		/// <summary>
		/// Registers an existing GameObject without loading it. Config id 0 files it under key 0 in
		/// its type group.
		/// </summary>
		public static Entity CreatQueueWithoutLoad(GameObject go, Entity.EntityType entityType)
		{
			Entity entity = Entity.Alloc(UUID.newID, entityType, null, 0);
			entity.BindObject(go);
			OnCreatEntity(entity);
			return entity;
		}

		private static void OnCreatEntity(Entity entity)
		{
			// Dictionary.Add throws on a duplicate object id, so in that case the group is never
			// touched.
			_entities.Add(entity.ObjectId, entity);

			if (!HasEntityGroup(entity.Type))
			{
				AddEntityGroup(entity.Type);
			}

			GetEntityGroup(entity.Type).AddEntityInGroup(entity);
		}

		public static void RemoveEntity(Entity entity)
		{
			// The group lookup uses the dictionary indexer, so an entity of this type must have
			// been registered earlier.
			GetEntityGroup(entity.Type).RemoveEntityInGroup(entity);

			_entities.Remove(entity.ObjectId);
		}

		public static Entity GetEntityByUid(uint uid)
		{
			return _entities.GetValueOrDefault(uid);
		}

		/// <summary>
		/// 根据配置ID获取物体实例
		/// </summary>
		public static Entity GetEntityByConfigId(uint configId)
		{
			// Groups are scanned in dictionary enumeration order, and the first group holding the
			// id wins. A hit in a non-unique group is still returned but logs a warning that the
			// id may be shared.
			Entity entity = null;
			if (configId == 0)
			{
				ULogger.Warn(2, $"Cannot get entity by ConfigId : {configId}");
				return null;
			}

			foreach (var item in _entityGroups) {
				var tmpEntity = item.Value.GetEntityByConfigId(configId);
				if (tmpEntity != null) {
					entity = tmpEntity;
					if (item.Value.Unique) {
						break;
					}
					else {
						ULogger.Warn(2, string.Format("GetEntityByConfigId:{0} is not unique,return {1}", configId,entity.ObjectId));
						break;
					}
				}
			}
			return entity;
		}


		/// <summary>
		/// 根据房间类型获取房间
		/// </summary>
		/// <returns></returns>
		public static EntityRoom GetEntityRoomByType(eRoomType roomType)
		{
			// Returns the first room, in group enumeration order, whose tRoom row has the
			// requested type. Null means either no room group or no match.
			if (!HasEntityGroup(Entity.EntityType.Room))
			{
				return null;
			}

			foreach (var item in GetEntityGroup(Entity.EntityType.Room).GetAllEntities())
			{
				var tRoom = Table<tRoom>.FindItemByID(item.ConfigId);
				if (tRoom.roomtype == roomType)
				{
					return item as EntityRoom;
				}
			}

			return null;
		}

		/// <summary>
		/// 根据配置房间类型获取集合对象
		/// </summary>
		/// <returns></returns>
		public static List<EntityRoom> GetEntitysRoomByType(eRoomType roomType)
		{
			// Returns null when no room group exists, but an empty list when rooms exist and none
			// match.
			if (!HasEntityGroup(Entity.EntityType.Room))
			{
				return null;
			}

			List<EntityRoom> entities = new List<EntityRoom>(4);
			foreach (var item in GetEntityGroup(Entity.EntityType.Room).GetAllEntities())
			{
				var tRoom = Table<tRoom>.FindItemByID(item.ConfigId);
				if (tRoom.roomtype == roomType)
				{
					entities.Add(item as EntityRoom);
				}
			}

			return entities;
		}

		/// <summary>
		/// 根据配置房间类型 和 建造状态  获取集合对象
		/// </summary>
		/// <returns></returns>
		public static List<EntityRoom> GetEntitysRoomByType(eRoomType roomType, BuildStates build)
		{
			if (!HasEntityGroup(Entity.EntityType.Room))
			{
				return null;
			}

			List<EntityRoom> entities = new List<EntityRoom>(4);
			foreach (var item in GetEntityGroup(Entity.EntityType.Room).GetAllEntities())
			{
				var tRoom = Table<tRoom>.FindItemByID(item.ConfigId);
				var entityRoom = item as EntityRoom;
				if (tRoom.roomtype == roomType && entityRoom.RoomData.state == build)
				{
					entities.Add(entityRoom);
				}
			}

			return entities;
		}


		/// <summary>
		/// 根据房间类型获取某个房间
		/// </summary>
		/// <returns></returns>
		public static EntityRoom GetEntityRoomByType(eRoomType roomType, uint regionId)
		{
			if (!HasEntityGroup(Entity.EntityType.Region))
			{
				return null;
			}

			if (!HasEntityGroup(Entity.EntityType.Room))
			{
				return null;
			}

			// A container region is searched through each sub-region id in its room_list, and the
			// first matching room wins. Any other region is searched by its own config id.
			var region = Table<tRegion>.FindItemByID(regionId);
			if (region.level == RegionType.RegionContainer)
			{
				foreach (var subRegionId in region.room_list)
				{
					var entity = GetEntityByConfigId(subRegionId) as EntityRegion;
					if (entity != null)
					{
						var rooms = entity.GetRooms();
						foreach (var room in rooms)
						{
							var tRoom = Table<tRoom>.FindItemByID(room.ConfigId);
							if (tRoom.roomtype == roomType)
							{
								return room;
							}
						}
					}
				}
			}
			else
			{
				var entity = GetEntityByConfigId(regionId) as EntityRegion;
				if (entity != null)
				{
					var rooms = entity.GetRooms();
					foreach (var room in rooms)
					{
						var tRoom = Table<tRoom>.FindItemByID(room.ConfigId);
						if (tRoom.roomtype == roomType)
						{
							return room;
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// 根据房间类型获取多个房间
		/// </summary>
		/// <returns></returns>
		public static List<EntityRoom> GetEntityRoomsByType(eRoomType roomType, uint midRgion)
		{
			if (!HasEntityGroup(Entity.EntityType.Region))
			{
				return null;
			}

			if (!HasEntityGroup(Entity.EntityType.Room))
			{
				return null;
			}

			var entity = GetEntityByConfigId(midRgion) as EntityRegion;
			if (entity != null)
			{
				var rooms = entity.GetRooms();
				// Walks backwards so RemoveAt does not shift entries not yet visited. The list
				// from GetRooms is trimmed in place and returned.
				for (int i = rooms.Count - 1; i >= 0; --i)
				{
					var tRoom = Table<tRoom>.FindItemByID(rooms[i].ConfigId);
					if (tRoom.roomtype != roomType)
					{
						rooms.RemoveAt(i);
					}
				}

				return rooms;
			}

			return null;
		}

		/// <summary>
		/// 根据物体类型获取物体实例
		/// </summary>
		public static Entity GetEntityByType(Entity.EntityType type)
		{
			if (!HasEntityGroup(type))
			{
				return null;
			}

			EntityGroup entityGroup = GetEntityGroup(type);
			if (!entityGroup.HasEntity())
			{
				return null;
			}

			// GetFirst takes the first config-id list in dictionary order, so with several
			// entities of this type, that order decides which one comes back.
			return entityGroup.GetFirst();
		}

		/// <summary>
		/// 根据物体类型获取所有的物体
		/// </summary>
		public static List<Entity> GetEntitiesByType(Entity.EntityType type)
		{
			if (!HasEntityGroup(type))
			{
				return null;
			}

			EntityGroup entityGroup = GetEntityGroup(type);
			// An existing but empty group also yields null rather than an empty list.
			if (!entityGroup.HasEntity())
			{
				return null;
			}

			Entity[] entities = entityGroup.GetAllEntities();
			List<Entity> entityList = new List<Entity>();
			foreach (var entity in entities)
			{
				entityList.Add(entity);
			}

			return entityList;
		}

		/// <summary>
		/// 获取可以呼叫员工的家具和对应交互点  并设置交互责任状态
		/// </summary>
		/// <returns></returns>
		public static bool GetCallStaffFurniture(EntityStaff staff, ref EntityFurniture furniture, ref int index)
		{
			// Looks at furniture whose row has furniture_id 103105 and pairs
			// InteractPointStates[i] with StaffInteractPointStates[i]. The first point calling for
			// staff whose staff slot is idle is claimed and returned through the ref arguments.
			if (!HasEntityGroup(Entity.EntityType.Furniture))
			{
				return false;
			}

			var furnitures = GetEntitiesByType(Entity.EntityType.Furniture);
			if (furnitures == null)
			{
				return false;
			}

			foreach (var item in furnitures)
			{
				if (!(item is EntityFurniture tmp)) continue;
				if (Table<tFurniture>.FindItemByID(tmp.ConfigId).furniture_id == 103105)
				{
					for (int i = 0; i < tmp.InteractPointStates.Count; i++)
					{
						var pointStab = tmp.InteractPointStates[i];
						var PointStaff = tmp.StaffInteractPointStates[i];
						if (pointStab.pointStates == FurInteractPointStates.CallStaff &&
						    PointStaff.pointStates == FurInteractPointStates.Idle)
						{
							// Marking the slot InUse before returning means a later call skips
							// this point.
							PointStaff.pointStates = FurInteractPointStates.InUse;
							PointStaff.entity = staff;
							furniture = tmp;
							index = i;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 找到一个活着的NPC
		/// </summary>
		/// <param name="center"></param>
		/// <param name="eCharacterType"></param>
		/// <returns></returns>
		public static EntityNPC FindClosestAliveNPC(Vector3 center, eCharacterType eCharacterType, eState[] eState)
		{
			// Patients come from the Prison group and every other character type from the Staff
			// group. An entry is kept only if its type matches and it is alive; when eState is
			// non-null, it must also be in one of the listed states.
			List<Entity> npcEntities =
				GetEntitiesByType(eCharacterType == eCharacterType.Patient
					? Entity.EntityType.Prison
					: Entity.EntityType.Staff);

			if (npcEntities == null)
			{
				return null;
			}

			npcEntities = npcEntities.FindAll(x =>
			{
				EntityNPC entityNPC = (x as EntityNPC);
				return entityNPC.TCharacterType.type == eCharacterType && entityNPC.IsAlive() &&
				       (eState == null || eState.Contains(entityNPC.GetCurState()));
			});

			if (npcEntities.Count == 0)
			{
				return null;
			}

			// Integer Random.Range excludes the upper bound, so rate is 0 to 4, and the
			// nearest-NPC branch runs only when it is 0.
			int rate = UnityEngine.Random.Range(0, 5);

			if (rate != 0)
			{
				//80%的概率返回随机管理员
				return npcEntities[UnityEngine.Random.Range(0, npcEntities.Count)] as EntityNPC;
			}

			//20%的概率返回视口中最近管理员
			float dis = float.MaxValue;
			int index = 0;
			for (int i = 0, e = npcEntities.Count; i < e; i++)
			{
				Vector3 d = npcEntities[i].GameObject.transform.position - center;
				float sqr = d.sqrMagnitude;
				if (sqr < dis)
				{
					dis = sqr;
					index = i;
				}
			}

			return npcEntities[index] as EntityNPC;
		}

		public static List<Entity> FindInViewPatient(Vector3 center, float dis)
		{
			List<Entity> patientEntities = GetEntitiesByType(Entity.EntityType.Prison);

			if (patientEntities == null)
			{
				return null;
			}

			// Squaring the radius once lets the filter compare against sqrMagnitude. For example,
			// dis 10 keeps patients whose squared distance is under 100.
			dis *= dis;
			patientEntities = patientEntities.FindAll(x => { return (x.GameObject.transform.position - center).sqrMagnitude < dis; });
			return patientEntities;
		}

		public static List<Entity> FindPrisionInBedRoom(uint bedRoomId)
		{
			List<Entity> patientEntities = GetEntitiesByType(Entity.EntityType.Prison);

			if (patientEntities == null)
			{
				return null;
			}

			// Each Prison-group entity is cast to EntityPrison and kept when its PatientBedRoom
			// equals bedRoomId.
			return patientEntities.FindAll(x => { return (x as EntityPrison).PatientBedRoom == bedRoomId; });
		}

		/// <summary>
		/// A prisoner matches when region, room, position index and patient id all equal those in
		/// prisonData. index is its position in the list freshly built by GetEntitiesByType, or -1
		/// when nothing matches.
		/// </summary>
		public static EntityPrison GetPrisonEntityByData(PrisonData prisonData, out int index)
		{
			index = -1;

			if (!HasEntityGroup(Entity.EntityType.Prison))
			{
				return null;
			}

			List<Entity> prisonEntities = GetEntitiesByType(Entity.EntityType.Prison);

			if (prisonEntities == null)
			{
				return null;
			}

			for (int i = 0; i < prisonEntities.Count; i++)
			{
				var prisonEntity = prisonEntities[i] as EntityPrison;
				if (prisonEntity != null)
				{
					var entityPrison = prisonEntity.PrisonData;

					if (entityPrison.regionId == prisonData.regionId &&
					    entityPrison.roomId == prisonData.roomId &&
					    entityPrison.positionIndex == prisonData.positionIndex &&
					    entityPrison.tPatientId == prisonData.tPatientId)
					{
						index = i;
						return prisonEntity;
					}
				}
			}

			return null;
		}

		public static int GetEntityStaffCount(eCharacterType eCharacterType)
		{
			// Counts Staff-group entities that are EntityStaff with the given character type; the
			// result is 0 when the group is missing or empty.
			if (!HasEntityGroup(Entity.EntityType.Staff))
			{
				return 0;
			}

			EntityGroup entityGroup = GetEntityGroup(Entity.EntityType.Staff);
			if (!entityGroup.HasEntity())
			{
				return 0;
			}

			int count = 0;
			Entity[] entities = entityGroup.GetAllEntities();
			foreach (var entity in entities)
			{
				var entityStaff = entity as EntityStaff;
				if (entityStaff != null && entityStaff.TCharacterType.type == eCharacterType)
				{
					count++;
				}
			}

			return count;
		}

		private static bool HasEntityGroup(Entity.EntityType type)
		{
			return _entityGroups.ContainsKey(type);
		}

		private static void AddEntityGroup(Entity.EntityType type)
		{
			// The group name is the type's name and is used only in log messages.
			_entityGroups.Add(type, new EntityGroup(type.ToString(), IsUniqueEntityGroup(type)));
		}

		private static bool IsUniqueEntityGroup(Entity.EntityType type)
		{
			return Entity.uniqueConfigGroup.Contains(type);
		}

		private static EntityGroup GetEntityGroup(Entity.EntityType type)
		{
			// Throws KeyNotFoundException for a type that has no group yet.
			return _entityGroups[type];
		}

		/// <summary>
		/// Holds the entities of one type, keyed by config id, with each key mapping to a list. In
		/// a unique group, a config id holds at most one entity.
		/// </summary>
		public class EntityGroup
		{
			private string _groupName;
			private bool _unique;
			public bool Unique => _unique;

			//entities为同种类型物体集合,以configId作为主键保存，采用列表方式保存可重物体和非可重物体
			private Dictionary<ulong, List<Entity>> _entities;

			public EntityGroup(string groupName, bool unique)
			{
				_groupName = groupName;
				_unique = unique;
				_entities = new Dictionary<ulong, List<Entity>>();
			}

			public bool HasEntity()
			{
				return _entities.Count > 0;
			}

			public Entity GetFirst()
			{
				if (_entities.Count <= 0)
				{
					return null;
				}

				List<Entity> entitys = _entities.Values.First();
				if (entitys.Count <= 0)
				{
					return null;
				}

				return entitys[0];
			}

			public Entity GetEntityByConfigId(ulong configId)
			{
				if (_entities.ContainsKey(configId) && _entities[configId].Count > 0)
				{
					return _entities[configId][0];
				}

				return null;
			}

			public Entity[] GetEntitiesByConfigId(uint configId)
			{
				List<Entity> entitisList = new List<Entity>();
				entitisList.AddRange(_entities[configId]);

				return entitisList.ToArray();
			}

			/// <summary>
			/// Flattens every config-id list into a new array, so callers can change the result
			/// without affecting the group.
			/// </summary>
			public Entity[] GetAllEntities()
			{
				List<Entity> entitisList = new List<Entity>();
				foreach (var entities in _entities.Values)
				{
					entitisList.AddRange(entities);
				}

				return entitisList.ToArray();
			}

			public void AddEntityInGroup(Entity entity)
			{
				if (_entities.ContainsKey(entity.ConfigId))
				{
					// A second entity with the same config id in a unique group is logged and not
					// added.
					if (_unique)
					{
						ULogger.Error(2, "UniqueEntityGroup: " + _groupName +
						                                   " already has entity with configId: " + entity.ConfigId);
						return;
					}

					_entities[entity.ConfigId].Add(entity);
				}
				else
				{
					_entities.Add(entity.ConfigId, new List<Entity>(){ entity });
				}
			}

			public void RemoveEntityInGroup(Entity entity)
			{
				if (_entities.ContainsKey(entity.ConfigId))
				{
					// A unique group drops the whole key, whichever entity was passed. A
					// non-unique group removes just that entity and drops the key once its list is
					// empty, which keeps HasEntity and GetFirst accurate.
					if (_unique)
					{
						_entities.Remove(entity.ConfigId);
						return;
					}

					_entities[entity.ConfigId].Remove(entity);
					if (_entities[entity.ConfigId].Count <= 0)
					{
						_entities.Remove(entity.ConfigId);
					}
				}
				else
				{
					ULogger.Error(2, "EntityGroup: " + _groupName +
					                                   " doesn't have entity with configId: " + entity.ConfigId);
					return;
				}
			}
		}

		private static Dictionary<ulong, Entity> _entities = new Dictionary<ulong, Entity>(256);
		/// <summary>
		/// One group per entity type, created when that type is first registered.
		/// </summary>
		private static Dictionary<Entity.EntityType, EntityGroup> _entityGroups = new Dictionary<Entity.EntityType, EntityGroup>(16);
	}
}
