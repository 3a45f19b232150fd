/*
 * Represents a piece of room furniture. It holds interaction slots for patients and staff, an
 * animator for interaction clips, an optional interaction effect, a reputation bubble and a liquid
 * level on a material. SetRoom is the setup step: it records room and index, registers with the
 * room entity and sizes the slot lists from the prefab table. It then builds the bubble.
 * RealPlayAni records which NPC is using the furniture and detaches it when the animation returns
 * to idle. PreChangeGameObject and Free tear down the effect and the bubble.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// One slot on a furniture piece: its state and the NPC occupying it, which is null while the
    /// slot is free.
    /// </summary>
    public class FurInteractPoint
    {
        public FurInteractPointStates pointStates;
        public EntityNPC entity;
    }
    public class EntityFurniture : Entity
    {
        public uint roomId;
        public int furIndex;

        /// <summary>
        /// Patient-side and staff-side slots, filled with Idle entries by InitFurInteractPoint.
        /// </summary>
        private List<FurInteractPoint> _interactPointStates = new List<FurInteractPoint>(4);
        private List<FurInteractPoint> _staffInteractPointStates = new List<FurInteractPoint>(4);

        public bool IsPlayingEffect => _playingEffect;

        public List<FurInteractPoint> InteractPointStates
        {
            get => _interactPointStates;
            set => _interactPointStates = value;
        }
        public List<FurInteractPoint> StaffInteractPointStates
        {
            get => _staffInteractPointStates;
            set => _staffInteractPointStates = value;
        }

        private Transform _parent;
        private Animator _animator;
        private string _currentAnim;
        private EntityNPC _currentEntity;

        public Transform Parent => _parent;
        public string CurrentAnim => _currentAnim;
        public EntityNPC CurrentEntity => _currentEntity;
        /// <summary>
        /// _isLoadEffect blocks a second PlayFurEffect while one is loading. _playingEffect stays
        /// true until a non-forced StopFurEffect.
        /// </summary>
        bool _isLoadEffect;
        bool _playingEffect;
        Effect _interactEffect;

        private BubbleMsg _bubbleMsg;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            go.TryGetComponent(out _animator);
        }

        public void AttachTo(Transform parent)
        {
            GameObject.transform.Attach(parent);
            _parent = parent;
        }

        /// <summary>
        /// Creates the bubble at most once. It does so only for furniture at level 1 or higher
        /// whose type lists at least two emotion entries. The liquid height is set from reputation
        /// progress, and the reputation display is shown only when the model allows it.
        /// </summary>
        void SetFurnitureBubble(RoomData roomData, Furniture furData)
        {
            if (_bubbleMsg != null)
            {
                return;
            }
            if (roomData == null)
            {
                return;
            }
            if (furData != null && furData.level >= 1)
            {
                var furTable = Table<tFurnitureType>.FindItemByID(furData.typeId);
                if (furTable.emotion != null && furTable.emotion.Length >= 2)
                {
                    _bubbleMsg = BubbleManager.Alloc(GameObject.FindByType<Transform>("icon"));
                    var value = GamePlayer.GetModel<ReputationModel>().GetReputationProgress(roomData.roomId, furIndex);
                    SetWaterHeight(value);
                    if (GamePlayer.GetModel<ReputationModel>().CanShowReputationBubble(roomData.roomId, furIndex))
                    {
                        SetReputationBubbleActive(true, value);
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the furniture from SceneModel and applies the same level and emotion test.
        /// Showing allocates the bubble if needed; hiding does nothing when no bubble exists.
        /// </summary>
        public void SetReputationBubbleActive(bool isActive, float value = 0)
        {
            var sceneModel = GamePlayer.GetModel<SceneModel>();
            var furData = sceneModel.GetFurniture(roomId, furIndex);
            if (furData == null)
            {
                return;
            }
            var furTable = Table<tFurnitureType>.FindItemByID(furData.typeId);

            if (furData.level >= 1 && (furTable.emotion != null && furTable.emotion.Length >= 2))
            {
                if (isActive)
                {
                    var roomData = sceneModel.GetRoomData(roomId);
                    if (_bubbleMsg == null)
                    {
                        _bubbleMsg = BubbleManager.Alloc(GameObject.FindByType<Transform>("icon"));
                    }
                    _bubbleMsg.ShowReputation(roomData.roomId, furIndex, value);
                }
                else
                {
                    if (_bubbleMsg == null)
                    {
                        return;
                    }
                    _bubbleMsg.HideReputation();
                }
            }
        }

        /// <summary>
        /// A second call does nothing, because the field is set to null after the bubble is
        /// returned.
        /// </summary>
        void RecycleBubble()
        {
            if (_bubbleMsg != null)
            {
                BubbleManager.Free(_bubbleMsg);
                _bubbleMsg = null;
            }
        }

        /// <summary>
        /// Registers with the room under the table's furniture_id. It then appends capacity and
        /// staff_capacity Idle slots and builds the bubble from the saved room and furniture data.
        /// </summary>
        public void SetRoom(uint id, int index)
        {
            roomId = id;
            furIndex = index;
            var room = EntityManager.GetEntityByConfigId(roomId) as EntityRoom;
            if (room == null)
            {
                Debug.LogError($"Furniture {ConfigId} BindRoom Entity{roomId} not found");
            }

            var furCfg = Table<tFurniture>.FindItemByID(ConfigId);
            if (furCfg == null)
            {
                Debug.LogError($"furCfg{ConfigId} not found");
            }
            
            var furPrefab = Table<tFurniturePrefab>.FindItemByID(furCfg.prefab);
            if (furPrefab == null)
            {
                Debug.LogError($"furPrefab{furCfg.prefab} not found");
            }
            
            room.SetEntityFurniture(furCfg.furniture_id, this);
            InitFurInteractPoint(furPrefab.capacity, (int)furPrefab.staff_capacity);

            var roomData = GamePlayer.GetModel<SceneModel>().GetRoomData(roomId);
            var furData = GamePlayer.GetModel<SceneModel>().GetFurniture(roomId, furIndex);
            SetFurnitureBubble(roomData, furData);
            
        }

        /// <summary>
        /// Does nothing when no renderer under the object has a material with _LiquidHeight.
        /// </summary>
        public void SetWaterHeight(float height)
        {
            var water = GetWaterMat();
            if (water == null)
            {
                return;
            }
            water.SetFloat("_LiquidHeight", height);
        }

        Material GetWaterMat()
        {
            // Inactive children are included, and the first material with the property is used.
            // Renderer.materials returns per-renderer instances, so the level changes only on this
            // object.
            var renders = GameObject.GetComponentsInChildren<Renderer>(true);
            foreach (var render in renders)
            {
                foreach (var mat in render.materials)
                {
                    if (mat.HasProperty("_LiquidHeight"))
                    {
                        return mat;
                    }
                }
            }

            return null;
        }

        void InitFurInteractPoint(int capacity, int staffCapacity)
        {
            for (int i = 0; i < capacity; i++)
                _interactPointStates.Add(new FurInteractPoint()
                {
                    pointStates = FurInteractPointStates.Idle
                    , entity = null
                });
            for (int i = 0; i < staffCapacity; i++)
                _staffInteractPointStates.Add(new FurInteractPoint()
                {
                    pointStates = FurInteractPointStates.Idle
                    , entity = null
                });
        }
        
        /// <summary>
        /// Each clip restarts from time 0 on layer 0. A null or empty name returns to idle and
        /// detaches the current user. A named clip records the given entity as the user without
        /// detaching the previous one.
        /// </summary>
        public void RealPlayAni(string name, EntityNPC entity)
        {
            if (_animator == null)
                return;

            if (string.IsNullOrEmpty(name))
            {
                _animator.Play("idle", 0, 0);
                _currentAnim = string.Empty;
                if (_currentEntity != null)
                {
                    _currentEntity.UnAttachFur();
                    _currentEntity = null;
                }
            }
            else
            {
                _animator.Play(name, 0, 0);
                _currentAnim = name;
                _currentEntity = entity;
            }
        }

        public void PlayFurEffect(uint effectId)
        {
            // An id of 0, a load in progress or an existing effect makes this a no-op. Example:
            // two calls in one frame, where the first sets _isLoadEffect and the second returns
            // here.
            if (effectId == 0 || _isLoadEffect || _interactEffect != null)
            {
                return;
            }
            _isLoadEffect = true;
            _playingEffect = true;
            EffectT.CreateEffect(effectId, LayerDefine.Effect, LoaderMgr.Priority.EFFECT, true, true, true, true, (effect) =>
            {
                if (effect == null)
                {
                    return;
                }
                // The effect is placed at the furniture's world position and rotation but is not
                // parented to it.
                effect.transform.position = GameObject.transform.position;
                effect.transform.rotation = GameObject.transform.rotation;
                _isLoadEffect = false;
                _interactEffect = effect;
            });
        }

        /// <summary>
        /// A forced stop, used before the game object changes, removes the effect but leaves
        /// _playingEffect set.
        /// </summary>
        public void StopFurEffect(bool stopForce = false)
        {
            if (!stopForce)
            {
                _playingEffect = false;
            }
            if (_interactEffect != null)
            {
                _isLoadEffect = false;
                _interactEffect.Free();
                _interactEffect = null;
            }
        }

        public override void PreChangeGameObject()
        {
            base.PreChangeGameObject();
            // The bubble was allocated on the current object's icon transform, so it is returned
            // before that object is replaced.
            StopFurEffect(true);
            RecycleBubble();
        }

        public override void Free()
        {
            // The current user is detached first so it does not keep a link to this furniture. The
            // slot lists are then cleared but kept for reuse.
            if (_currentEntity != null)
            {
                _currentEntity.UnAttachFur();
                _currentEntity = null;
            }

            StopFurEffect();
            RecycleBubble();
            _animator = null;
            _parent = null;
            _interactPointStates.Clear();
            _staffInteractPointStates.Clear();
            base.Free();
        }
    }
}
