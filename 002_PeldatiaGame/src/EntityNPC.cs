/*
 * Base game character that wraps a bound GameObject and drives its pathing, animation, buffs,
 * attributes, props, model swaps and speech bubbles. BindObject must run first: it caches the
 * AILerp, modifiers, Animator, skinned mesh, lit materials and a bubble, and registers three event
 * handlers that Free later unregisters before releasing everything. Movement goes through MoveTo,
 * ChangeMovePos and CheckReach on the AILerp. Animation groups are picked by weight, filtered by
 * the attached buff types, and stepped by UpdateAniGroup. UpdateAniGroup advances by
 * Time.deltaTime, so it must be called once per frame for groups and the crazy timer to progress.
 * SetProperty clamps attribute changes and emits the actual change as an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using Pathfinding;
using UnityEngine;


namespace Peldatia.Game
{
    /// <summary>
    /// npc 基础类，玩家、员工、病人共用
    /// </summary>
    public class EntityNPC: Entity
    {
        // 状态机
        protected StateMachine _stateMachine;
        /// <summary>
        /// Set by subclasses through the TCharacterType setter; MoveTo, GetSpeed, GetEventByState
        /// and the prop lookups all read its type field.
        /// </summary>
        protected tCharacterType _tCharacterType;
        /// <summary>
        /// Found among the children in BindObject; MoveTo, ChangeMovePos, CheckReach,
        /// SetMoveEnable, CanMove and Pause all dereference it, so none of them may run before
        /// BindObject.
        /// </summary>
        protected AILerp _aIPath;
        /// <summary>
        /// Taken from the root GameObject; BindObject sets iterations to 0 (no smoothing), and
        /// MoveTo re-randomizes iterations and offset for patients on each move.
        /// </summary>
        protected SimpleSmoothModifier _modifier;
        protected FunnelModifier _funnel;
        /// <summary>
        /// Rebound after every mesh swap; it is set to null in Free, and RealPlayAni then stops
        /// before playing anything.
        /// </summary>
        protected Animator _animator;
        /// <summary>
        /// Allocated from BubbleManager in BindObject and handed back in Free; every UI wrapper
        /// below dereferences it directly.
        /// </summary>
        protected BubbleMsg _bubbleMsg;

        //npc身上的属性
        protected Dictionary<Attributes, (long current, long nTotalValue, long nAdd, long nParam)> _properties = new Dictionary<Attributes, (long current, long nTotalValue, long nAdd, long nParam)>();

        /// <summary>
        /// Transform path, relative to the root, of the prop shown now; empty means no prop is
        /// shown. RealPlayAni compares against it to avoid re-toggling the same prop.
        /// </summary>
        private string _propPath = string.Empty;
        
        //role身上的buff
        public List<Buff> AttachBuffs { get; protected set; }

        /// <summary>
        /// Mirrors the set of buff types in AttachBuffs. It is rebuilt on each removal, and
        /// GetRandAnimationGroup uses it to filter animation groups by label. Both collections stay
        /// null until the first AddBuff.
        /// </summary>
        public HashSet<eBuffType> AttachBuffType { get; protected set; }

        /// <summary>
        /// Matches on the config id, not on the type, and returns false while no buff list exists
        /// yet.
        /// </summary>
        public bool ContainsBuff(uint buffId)
        {
            if (AttachBuffs == null || AttachBuffs.Count <= 0) return false;
            return AttachBuffs.Any(x =>
                                   {
                                       if (x.BuffConfig.id == buffId) return true;
                                       return false;
                                   });
        }

        /// <summary>
        /// Returns the first buff whose config type matches, or null. It walks AttachBuffs without
        /// a null check, so a buff list must already exist.
        /// </summary>
        public Buff GetBuffByType(eBuffType buffType)
        {
            foreach (Buff buff in AttachBuffs)
            {
                if (buff.BuffConfig.buffType == buffType)
                {
                    return buff;
                }
            }

            return null;
        }
        
        /// <summary>
        /// True only when some attached buff is both dampening and flagged for display.
        /// </summary>
        public bool ContainsDisplayDebuff()
        {
            if (AttachBuffs == null || AttachBuffs.Count == 0)
            {
                return false;
            }

            foreach (Buff buff in AttachBuffs)
            {
                if (buff.BuffConfig.isDampening && buff.BuffConfig.display)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 增加buff
        /// </summary>
        protected void AddBuff(uint buffId)
        {
            // The new buff is built before the cleanup loop so that its config type can be
            // compared against the buffs already attached.
            var buff = new Buff(Table<tBuff>.FindItemByID(buffId));
            // Both collections are created together, so AttachBuffType is non-null whenever
            // AttachBuffs is.
            if (AttachBuffs == null)
            {
                AttachBuffs = new List<Buff>(2);
                AttachBuffType = new HashSet<eBuffType>(2);
            }

            //同一种类型只允许存在一个
            for (int i = AttachBuffs.Count - 1; i >= 0 ; i--)
            {
                //存在几个干扰buff需要同时清理
                if (AttachBuffs[i].BuffConfig.buffType == buff.BuffConfig.buffType)
                {
                    // The loop runs from the end, so removing index i never shifts an entry it has
                    // not visited yet. Every older buff of the same config type goes, which leaves
                    // exactly one of that type after the Add.
                    RemoveBuff(i);
                }
            }
            AttachBuffs.Add(buff);
            if (!AttachBuffType.Contains(buff.EBuffType))
            {
                AttachBuffType.Add(buff.EBuffType);
            }
        }

        /// <summary>
        /// 随机一个buff id
        /// </summary>
        protected void AddBuff(eBuffType buffType)
        {
            // Collects every buff row of the requested type and picks one uniformly. The int Range
            // excludes its maximum, so with 3 rows the index is 0, 1 or 2. At least one row must
            // exist.
            tBuff[] buffs = Table<tBuff>.FinItemsByMatch("buffType", (int)buffType);
            uint buffId = buffs[UnityEngine.Random.Range(0, buffs.Length)].id;
            AddBuff(buffId);
        }

        /// <summary>
        /// The buff's own Remove runs before it leaves the list. The type set is then rebuilt from
        /// the remaining buffs, because a HashSet cannot tell whether another buff still carries
        /// the removed type.
        /// </summary>
        protected void RemoveBuff(int index)
        {
            this.AttachBuffs[index].Remove();
            this.AttachBuffs.RemoveAt(index);
            AttachBuffType.Clear();
            foreach (Buff buff in AttachBuffs)
            {
                if (!AttachBuffType.Contains(buff.EBuffType))
                {
                    AttachBuffType.Add(buff.EBuffType);
                }
            }
        }

        /// <summary>
        /// 清除所有buff
        /// </summary>
        public void ClearBuff()
        {
            // Guarded because both collections are only created by the first AddBuff; each buff's
            // Remove runs before the list is emptied.
            if (AttachBuffs != null)
            {
                foreach (Buff TempBuff in AttachBuffs)
                {
                    TempBuff.Remove();
                }

                AttachBuffs.Clear();
                AttachBuffType.Clear();
            }
        }

        /// <summary>
        /// Removes only the first buff with that config type and returns. AddBuff keeps at most one
        /// buff per type, so one match is enough for buffs added through it.
        /// </summary>
        public void ClearBuff(eBuffType eBuffType)
        {
            if (AttachBuffs == null || AttachBuffs.Count <= 0) return;
            for (int i = 0; i < AttachBuffs.Count; i++)
            {
                if (AttachBuffs[i].BuffConfig.buffType == eBuffType)
                {
                    RemoveBuff(i);
                    return;
                }
            }
        }

        protected void ClearBuff(eBuffClear buffClear)
        {
            if (AttachBuffs == null || AttachBuffs.Count <= 0) return;
            // Iterates backwards because several buffs may share a clear type, and each RemoveBuff
            // shrinks the list.
            for (int i = AttachBuffs.Count - 1; i >= 0; i--)
            {
                if (AttachBuffs[i].BuffConfig.clearType == buffClear)
                {
                    RemoveBuff(i);
                }
            }
        }
        
        /// <summary>
        /// Reset to false in BindObject. The buff-effect load callback checks it so that an effect
        /// arriving while the entity is being destroyed is freed instead of attached.
        /// </summary>
        public bool WaitDestroy { get; protected set; }

        /// <summary>
        /// Toggled only by Pause and reset in Free.
        /// </summary>
        public bool IsPause { get; protected set; }

        /// <summary>
        /// When unset, the getter logs an error and still returns null, so callers that read .type
        /// will fail afterwards.
        /// </summary>
        public tCharacterType TCharacterType
        {
            get
            {
                if (_tCharacterType == null)
                {
                    ULogger.Error(ULogModule.None, "角色类型由子类重写");
                    return _tCharacterType;
                }
                else return _tCharacterType;
            }
            protected set => _tCharacterType = value;
        }

        // 家具desk房间Id
        public uint ItemFromRoom { get; private set; }
        
        // 家具target房间Id
        public uint ItemToRoom { get; private set; }

        //搬运家具数量
        public int ItemInBag { get; private set; }

        //背包上显示的道具Id
        public uint ItemIdInBag { get; private set; }

        /// <summary>
        /// The child named "point" of the prop that is shown now; null whenever no prop is active.
        /// </summary>
        private Transform _propAttachPoint;

        public Transform PropAttachPoint => _propAttachPoint;

        // npc目标位置
        public Vector3 TargetMovePos { get; set; }

        // npc运动速度
        public float MoveSpeed { get; set; }
        
        //是否正在攻击，用于管理nmn之间的攻击状态、
        public bool AttackLock { get; private set; }

        /// <summary>
        /// Reset to false in Free.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Set by SetIntoCrazy and cleared by SetLeaveCrazy; it changes which animation group
        /// tAniSelecter returns and drives the timeout in UpdateAniGroup.
        /// </summary>
        public bool IsCrazy { get; private set; }

        /// <summary>
        /// Only the materials that expose _EnableLight; filled by InitMaterials and set to null in
        /// Free.
        /// </summary>
        private List<Material> _mainMaterials = new List<Material>();

        /// <summary>
        /// Seconds spent crazy so far, accumulated from Time.deltaTime in UpdateAniGroup and reset
        /// by SetIntoCrazy.
        /// </summary>
        private float _crazyTimer;

        /// <summary>
        /// Crazy duration in seconds; reaching it makes UpdateAniGroup call SetLeaveCrazy.
        /// </summary>
        private float _crazyTime;

        //指定床，指定位置
        public uint StepRoomId { get; set; }

        #region Init
        
        /// <summary>
        /// base.BindObject must run first because every lookup here goes through GameObject. The
        /// root must carry a SimpleSmoothModifier, since its iterations are set right away. The
        /// three handlers registered below are the same delegates that Free unregisters.
        /// </summary>
        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            
            //移动
            this._aIPath = GameObject.GetComponentInChildren<AILerp>();
            this._modifier = GameObject.GetComponent<SimpleSmoothModifier>();
            this._modifier.iterations = 0;
            this._funnel = GameObject.GetComponent<FunnelModifier>();
            //动画
            this._animator = GameObject.GetComponentInChildren<Animator>();
            //气泡
            this._bubbleMsg = BubbleManager.Alloc(GameObject.transform, null);
            //模型
            this.InitMesh();
            // Unity's Renderer.materials returns per-renderer instances, so later _EnableLight
            // writes affect only this character.
            InitMaterials();

            // Event register
            EventEmitter.Register(typeof(BehaviorChangeEvent), TimeTableChange);
            EventEmitter.Register(typeof(RiotTypeChangeEvent), RiotStateChange);
            EventEmitter.Register(typeof(PatientSleepDayChangeEvent), OnSleepDayChange);

            // Cleared on every bind so that buff effects loaded after a rebind get attached.
            WaitDestroy = false;
        }

        /// <summary>
        /// 释放交互点
        /// </summary>
        public void ReleasePoint()
        {
            // The point is set back to Idle only when this entity holds it; in every case this
            // entity drops its own reference.
            if (furInteractPoint == null)
            {
                return;
            }
            if (furInteractPoint.entity == this)
            {
                furInteractPoint.pointStates = FurInteractPointStates.Idle;
                furInteractPoint.entity = null;
            }
            furInteractPoint = null;
        }

        /// <summary>
        /// 拉取房间Item
        /// </summary>
        /// <param name="roomId">家具房间Id</param>
        /// <param name="itemId">自增Id</param>
        /// <param name="count">数量</param>
        /// <param name="showBubble">是否需要展示家具</param>
        /// <param name="toRoomId">目标房间Id，通过爬窗机可传送病人</param>
        public void PullRoomItem(uint roomId, uint itemId, int count, bool showBubble = false, uint toRoomId = 0)
        {
            // The room, item id, count and optional target room are all overwritten on each call,
            // with no accumulation.
            ItemFromRoom = roomId;
            this.ItemIdInBag = itemId;
            this.ItemInBag = count;
            this.ItemToRoom = toRoomId;
            if (showBubble)
            {
                // The icon comes from the source room's consumables config, not from the item id,
                // and the count shown is the one just stored.
                _bubbleMsg.SetFoodBubbleShow(true,AtlasMgr.GetSprite(Table<tRoom>.FindItemByID(ItemFromRoom).consumablesIcon));
                _bubbleMsg.SetItemCount(ItemInBag);
            }
            else
            {
                _bubbleMsg.SetFoodBubbleShow(false, null);
            }
        }
      
        /// <summary>
        /// 获取属性
        /// </summary>
        public (long current, long nTotalValue, long nAdd, long nParam) GetProperty(Attributes attribute)
        {
            // An empty dictionary only logs. A missing key logs and returns (0,0,0,0), so for
            // example IsAlive reports false for a character without Health.
            if (_properties.Count == 0)
            {
                ULogger.Error(ULogModule.None, "属性值没有初始化，在子类重写InitNPCProperties");
            }
            if (_properties.TryGetValue(attribute, out var property))
            {
                return property;
            }
            ULogger.Error(ULogModule.None, $"对象{TCharacterType.type}没有属性类型{attribute.ToString()}");
            return (0, 0, 0, 0);
        }

        //攻击范围
        public float GetAttackRange()
        {
            // Converts the raw current value through tAttribute; the maximum and other fields are
            // ignored.
            return tAttribute.GetAttributeCovertedValue(Attributes.AttackRange,GetProperty(Attributes.AttackRange).Item1);
        }
        
        //对外提供攻击力数值
        public long GetDemage()
        {
            // Returns the raw current damage value with no conversion, unlike GetAttackRange.
            return GetProperty(Attributes.Damage).Item1;
        }
        /// <summary>
        ///  对属性值进行处理，属性生效计算等
        /// </summary>
        protected virtual void OnTickAttribute(Attributes attribute, long oldValue, long newValue)
        {
        }
        
        /// <summary>
        /// The value is a delta, not an absolute. Example: current 80, max 100, delta +30 gives
        /// 110, clamped to 100, and the event reports +20. Delta -100 from 80 gives -20, clamped to
        /// 0, and reports -80. Unknown attributes return silently without an event.
        /// </summary>
        public void SetProperty(Attributes attribute, long value)
        {
            if (!HasProperty(attribute))
            {
                return;
            }
            (long prevValue, long maxValue, _, _) = GetProperty(attribute);
            
            //计算生命越界
            var valueChange = prevValue + value;
            if (valueChange > maxValue)
            {
                valueChange = maxValue;
            }
            if (valueChange < 0)
            {
                valueChange = 0;
            }
            // Only the current value is replaced; max, add and param are carried over unchanged.
            _properties[attribute] = (valueChange, _properties[attribute].nTotalValue, _properties[attribute].nAdd, _properties[attribute].nParam);
            // The hook fires whenever the requested delta is positive, even when clamping left the
            // value unchanged, and it receives the clamped new value.
            if (value > 0)
            {
                //加血
                OnAddAttribute(attribute, valueChange);
            }

            // The value is reused to hold the change actually applied, so the UI gets the clamped
            // difference rather than the request.
            value = valueChange - prevValue;
            //将数值变化向外推送更新UI
            EventCollection.NpcAttributeChanged.Add(ConfigId, TCharacterType.type, attribute, value);
            EventCollection.NpcAttributeChanged.Emit();
        }
        
        protected virtual void OnAddAttribute(Attributes attributes, long curValue)
        {
            
        }

        /// <summary>
        /// 判断是否有此属性
        /// </summary>
        public bool HasProperty(Attributes attribute)
        {
            return _properties.ContainsKey(attribute);
        }
        
        /// <summary>
        /// 返回NPC的所有属性
        /// </summary>
        public Dictionary<Attributes, (long value, long max, long picture, long change)> GetAllProperty()
        {
            // Copies into a new dictionary so callers cannot alter _properties. Tuples convert by
            // position: current becomes value, nTotalValue becomes max, nAdd becomes picture and
            // nParam becomes change.
            Dictionary<Attributes, (long value, long max, long picture, long change)> dic =
                new Dictionary<Attributes, (long value, long max, long picture, long change)>();
            foreach (var prop in _properties)
            {
                dic.Add(prop.Key, prop.Value);
            }

            return dic;
        }

        public Dictionary<Attributes, (long value, long max, long picture, long change)> GetPatientBaseProperty()
        {
            Dictionary<Attributes, (long value, long max, long picture, long change)> dic =
                new Dictionary<Attributes, (long value, long max, long picture, long change)>();
            // Same copy as GetAllProperty, but keeps only the attributes that tAttribute lists as
            // status attributes.
            IReadOnlyList<Attributes> list = tAttribute.GetStatusAttributeType();
            foreach (var prop in _properties)
            {
                if (list.Contains(prop.Key))
                {
                    dic.Add(prop.Key, prop.Value);
                }
            }

            return dic;
        }
        
        /// <summary>
        /// Returns the smallest current/max ratio among the status attributes, starting from 1.
        /// Example: Health 30/100 and another status at 50/50 give min(1, 0.3, 1) = 0.3. With no
        /// status attributes the result is 1.
        /// </summary>
        public float GetLowestProperty()
        {
            float lowest = 1;
            IReadOnlyList<Attributes> list = tAttribute.GetStatusAttributeType();
            foreach (var prop in _properties)
            {
                if (list.Contains(prop.Key))
                {
                    float value = (float)prop.Value.current / (float)prop.Value.nTotalValue;
                    lowest = Mathf.Min(lowest, value);
                }
            }
            return lowest;
        }
        
        /// <summary>
        /// npc特有属性初始化
        /// </summary>
        protected virtual void InitNPCProperties()
        {
        }

        private void InitMaterials()
        {
            _mainMaterials = new List<Material>();
            // The true flag also collects renderers on inactive children.
            Renderer[] renderers = GameObject.GetComponentsInChildren<Renderer>(true);
            foreach (var render in renderers)
            {
                foreach (var mt in render.materials)
                {
                    if (mt.HasProperty(Shader.PropertyToID("_EnableLight")))
                    {
                        _mainMaterials.Add(mt);
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes the same value to every collected material so that GetMaterialsNightValue can
        /// read it back from the first one.
        /// </summary>
        public void SetMaterialsNightValue(float value)
        {
            foreach (var mat in _mainMaterials)
            {
                mat.SetFloat(Shader.PropertyToID("_EnableLight"), value);
            }
        }

        /// <summary>
        /// Returns 0 when no lit material exists; CanShowProp treats any value other than 1 as not
        /// night for props whose where field is 0.
        /// </summary>
        public float GetMaterialsNightValue()
        {
            if (_mainMaterials.Count == 0) return 0;
            return _mainMaterials[0].GetFloat(Shader.PropertyToID("_EnableLight"));
        }
        #endregion

        #region Mesh

        /// <summary>
        /// Original mesh captured at bind time, restored when a state has no model path.
        /// </summary>
        private Mesh _currentMesh;
        /// <summary>
        /// Original bone array captured at bind time, restored together with _currentMesh.
        /// </summary>
        private Transform[] _originalBones;
        private SkinnedMeshRenderer _skinnedMesh;
        /// <summary>
        /// True while the original mesh is shown. It is also the cancel flag for a swap still
        /// loading.
        /// </summary>
        private bool _inOriginalMesh = false;

        /// <summary>
        /// Takes the first SkinnedMeshRenderer found. The original-mesh flag is set true even when
        /// none exists, so a revert request then returns at once.
        /// </summary>
        private void InitMesh()
        {
            SkinnedMeshRenderer sm = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            if (sm != null)
            {
                _skinnedMesh = sm;
                _currentMesh = _skinnedMesh.sharedMesh;
                _originalBones = _skinnedMesh.bones;
            }
             _inOriginalMesh = true;
        }

        /// <summary>
        /// 更换动态模型
        /// </summary>
        /// <param name="state"></param>
        public void ChangeAniModel(BaseState state, ERankLevel rank = ERankLevel.None)
        {
            // The path comes from the current state's event and rank. An empty path means return
            // to the original mesh, and that is a no-op when the original is already shown.
            var modelPath = tEvent.GetRankModel(state.TEvent, rank);
            if (string.IsNullOrEmpty(modelPath))
            {
                // 判断之前的模型是否还在
                if (_inOriginalMesh)
                {
                    return;
                }
                // The root is looked up by name among the bones bound now, so the current root
                // bone must appear in that array. The world position is saved and restored around
                // the swap.
                Vector3 posBefor = _skinnedMesh.transform.position;
                Dictionary<string, Transform> newMap = new Dictionary<string, Transform>();
                foreach (var bone in this._skinnedMesh.bones)
                {
                    if (bone == null) continue;
                    newMap[bone.name] = bone;
                }
                string rootName = _skinnedMesh.rootBone.name;
                _skinnedMesh.sharedMesh = _currentMesh;
                _skinnedMesh.bones = _originalBones;
                _skinnedMesh.rootBone = newMap[rootName];
                _skinnedMesh.transform.position = posBefor;
                // Rebind resets the Animator to the new bones, Update(0) evaluates a pose at once,
                // and RePlayAni restarts the clip that Rebind dropped.
                _animator.Rebind();
                _animator.Update(0f); // 强制重新评估动画
                RePlayAni();
                _inOriginalMesh = true;
                return;
            }

            // Cleared before the async load, so a revert issued while loading sets it back to true
            // and the callback below discards the result.
            _inOriginalMesh = false;
            LoaderMgr.LoadAsync(modelPath, LoadingSetting.Instance.GetLoadAppearence, LoaderMgr.Channel.Appearence, LoaderMgr.Priority.ENTITY, true,
                delegate(int code, UnityEngine.Object o)
                {
                    // Skips when Free has already cleared the renderer or Animator, or when the
                    // original mesh was restored in the meantime.
                    if (_skinnedMesh == null || _animator == null || _inOriginalMesh)
                    {
                        return;
                    }
                    GameObject newGo  = o as  GameObject;
                
                    if (newGo != null)
                    {
                        SkinnedMeshRenderer newSMR = newGo.GetComponentInChildren<SkinnedMeshRenderer>();

                        int boneCount = _skinnedMesh.bones.Length;
                        int newBoneCount = newSMR.bones.Length;
                        ULogger.DbgWithColor(ULogModule.None, Color.green, "GameObject:{0}  boneCount:{1}   newBoneCount:{2}", GameObject.name, boneCount, newBoneCount);

                        Vector3 posBefor = _skinnedMesh.transform.position;
                        // Maps the bones bound now by name, so each bone of the new mesh can reuse
                        // the live transform with the same name.
                        Dictionary<string, Transform> oldMap = new Dictionary<string, Transform>();

                        foreach (var bone in this._skinnedMesh.bones)
                        {
                            if (bone == null) continue;
                            oldMap[bone.name] = bone;
                        }

                        List<Transform> mappedBones = new List<Transform>();

                        // Each bone of the new mesh maps first to a same-named bound bone, then to
                        // any same-named transform under the root bone, reset to its parent's
                        // origin. Bones found nowhere are logged and left out, so mappedBones can
                        // be shorter than the new bone array.
                        foreach (var newBone in newSMR.bones)
                        {
                            if (oldMap.TryGetValue(newBone.name, out var bone))
                            {
                                mappedBones.Add(bone);
                            }
                            else
                            {
                                // 在主SMR中作为Transform查找骨骼
                                Transform newBoneTransform = FindBoneRecursive(_skinnedMesh.rootBone, newBone.name);
                                if (newBoneTransform != null)
                                {
                                    newBoneTransform.localPosition = Vector3.zero;
                                    newBoneTransform.localRotation = Quaternion.identity;
                                    mappedBones.Add(newBoneTransform);
                                    ULogger.DbgWithColor(ULogModule.None, Color.green, "映射新骨骼:" + newBone.name);
                                }
                                else
                                {
                                    ULogger.DbgWithColor(ULogModule.None, Color.red, "找不到bone:{0}", newBone.name);
                                }
                            }
                        }

                        // The renderer stays disabled while mesh, bones and root are replaced, and
                        // is enabled again once they are consistent.
                        _skinnedMesh.enabled =false;
                        _skinnedMesh.sharedMesh = newSMR.sharedMesh;
                        _skinnedMesh.bones = mappedBones.ToArray();
                        // The new root must match an existing bound bone by name, because it is
                        // read from oldMap without a fallback.
                        _skinnedMesh.rootBone = oldMap[newSMR.rootBone.name];
                        _skinnedMesh.transform.position = posBefor;
                        _skinnedMesh.enabled = true;
                        _animator.Rebind();
                        _animator.Update(0f); // 强制重新评估动画
                        RePlayAni();
                    }
                });
        }
        
        /// <summary>
        /// Depth-first and pre-order: it returns the first transform with the exact name, checking
        /// the node itself before its children.
        /// </summary>
        private Transform FindBoneRecursive(Transform current, string targetName)
        {
            if (current.name == targetName) return current;

            foreach (Transform child in current)
            {
                Transform result = FindBoneRecursive(child, targetName);
                if (result != null) return result;
            }

            return null;
        }
        #endregion

        #region Life
        /// <summary>
        /// Handlers are unregistered first so that no event reaches a half-released entity. Buffs
        /// are removed while the list still exists. The state machine must be non-null here.
        /// base.Free runs last, after every reference has been dropped.
        /// </summary>
        public override void Free()
        {
            // Event Unregister
            EventEmitter.Unregister(typeof(BehaviorChangeEvent), TimeTableChange);
            EventEmitter.Unregister(typeof(RiotTypeChangeEvent), RiotStateChange);
            EventEmitter.Unregister(typeof(PatientSleepDayChangeEvent), OnSleepDayChange);
            //buff的效果
            ClearBuff();
            IsPause = false;
            IsCrazy = false;
            Selected = false;
            // After this, SetMaterialsNightValue and GetMaterialsNightValue need a new BindObject,
            // which rebuilds the list.
            _mainMaterials = null;
            
            // Model
            _currentMesh = null;
            _originalBones = null;
            _skinnedMesh = null;
            
            // NavMesh
            _stateMachine.Destroy();
            _aIPath = null;
            
            // Animator
            _animator = null;
            
            // TypeTable
            _tCharacterType = null;
            _properties.Clear();

            _playingFurnitureAnimation = null;
            
            // bubble
            if (_bubbleMsg != null)
            {
                BubbleManager.Free(_bubbleMsg);
                _bubbleMsg = null;
            }
            
            _propPath = string.Empty;
            _propAttachPoint = null;
            
            // destroy gameobject
            base.Free();
        }

        public void PrepareToNewState(eState state)
        {
            // The attack lock survives only into the two be-attack states; any other new state
            // releases it. The HP bubble is hidden on every state change.
            if (AttackLock && (state != eState.FightBeAttack && state != eState.PriosnAlarmBeAttack)) AttackLock = false;
            _bubbleMsg.ShowHpBubble(false, 1, 1);
        }

        /// <summary>
        /// a事件变化触发
        /// </summary>
        protected void TimeTableChange(Event @event)
        {
            // The as-cast yields null for any other event type, and the virtual hook receives that
            // null.
            OnTimeTableChange(@event as BehaviorChangeEvent);
        }

        protected virtual void OnTimeTableChange(BehaviorChangeEvent behaviorChangeEvent)
        {

        }

        #region Event

        // 状态机Event
        public virtual void OnStateStart(eState eState)
        {
            ULogger.Log(ULogModule.None, $"{GameObject.name}状态:{eState} 开始");
        }
        
        public virtual void OnStateFinish(eState eState, eStateCode code)
        {
            ULogger.Log(ULogModule.None, $"状态:{eState} 完成");
        }

        public virtual void OnStateExit(eState eState)
        {
        }

        public virtual void OnStateKill(eState eState)
        {
        }
        
        /// <summary>
        /// Matches on both the state and this character's type and returns the first row, so at
        /// least one matching tEvent row must exist.
        /// </summary>
        internal tEvent GetEventByState(eState state)
        {
            Dictionary<string, long> matchDict = new Dictionary<string, long>();
            matchDict.Add("eState", (int)state);
            matchDict.Add("npc", (int)TCharacterType.type);
            return Table<tEvent>.FinItemsByMatch(matchDict)[0];
        }
        
        // 获得附着对象位置
        public virtual Vector3 GetAttachNpcPos()
        {
            return GameObject.transform.position;
        }
        
        //生命值相关
        public bool IsAlive()
        {
            // Any current health of 0 or less counts as dead; a character without Health reads as
            // 0 through GetProperty.
            if (GetProperty(Attributes.Health).Item1 <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Damage is passed as a negative delta, so health is clamped at 0. Example: health 20 and
        /// damage 50 give 0, the bubble shows 0/max and the hook runs. Later hits at 0 run the hook
        /// again.
        /// </summary>
        public void BeAttack(long demage)
        {
            SetProperty(Attributes.Health, -demage);
            (long prevValue, long maxValue,long pictureValue, _) = GetProperty(Attributes.Health);
            _bubbleMsg.ShowHpBubble(true, prevValue, maxValue);
            if (prevValue <= 0)
            {
                //小于0之后的逻辑
                OnHpLessThanZero();
            }
        }
        protected virtual void OnHpLessThanZero()
        {
        }

        /// <summary>
        /// 锁定目标,正在攻击的时候，保证只有一个人攻击
        /// </summary>
        public void LockTarget(bool setLock)
        {
            // Locking forces the be-attack state and adds a random sad buff. Unlocking restores
            // the default state only if the character is still in that state, so a state entered
            // meanwhile is kept.
            AttackLock = setLock;
            if (setLock)
            {
                _stateMachine.ChangeState(eState.PriosnAlarmBeAttack, true);
                AddBuff(eBuffType.sad);
            }
            else
            {
                if (GetCurState() == eState.PriosnAlarmBeAttack)
                {
                    // The default state is the eState of the tEvent row named by the character
                    // type's act_default.
                    _stateMachine.ChangeState(Table<tEvent>.FindItemByID(TCharacterType.act_default).eState, true);
                }
            }
        }

        protected virtual void RiotStateChange(Event @event)
        {
        }

        private void OnSleepDayChange(Event @event)
        {
            // Only a crazy EntityPrison is checked; graduation, as decided by the player's
            // PrisonModel, ends the crazy state early.
            if (!this.IsCrazy) return;
            EntityPrison entityPrison = this as EntityPrison;
            if (entityPrison != null)
            {
                var prison = GamePlayer.MainPlayer.GetModel(typeof(PrisonModel)) as PrisonModel;
                bool isGraduate = prison.CheckIsGraduate(entityPrison.PrisonData);
                if (isGraduate)
                {
                    this.SetLeaveCrazy();
                }
            }
        }
        
        public void SetIntoCrazy(float time)
        {
            // Duration in seconds, measured by the per-frame accumulation in UpdateAniGroup; the
            // elapsed time restarts from 0 on every call.
            this._crazyTime = time;
            this._crazyTimer = 0;
            this.IsCrazy = true;
        }

        public void SetLeaveCrazy()
        {
            this.IsCrazy = false;
            // The flag is cleared before the state machine is told, so code running during
            // ExitCrazy already sees the character as not crazy.
            _stateMachine.ExitCrazy();
        }
        #endregion
        #endregion
        
        #region Move
        
        /// <summary>
        /// 移动到某位置
        /// </summary>
        /// <param name="pos">目标点</param>
        /// <param name="moveType">移动类型，影响当前移动的速度</param>
        /// <param name="addRandSpeed">速度随机扰动</param>
        public void MoveTo(Vector3 pos, MoveType moveType, uint moveAct, bool addRandSpeed = true)
        {
            // The requested position is kept unsnapped; the AILerp receives the nearest navmesh
            // point instead.
            TargetMovePos = pos;
            Vector3 endPos = pos;
            if(_modifier != null && TCharacterType.type == eCharacterType.Patient)
            {
                //模糊度，讲道理应该写在病人类型里面，但是病人类型是做成ui可配置了，所以暂时只能写死在这里
                if (GetCurState() == eState.PrisonRiot
                    || GetCurState() == eState.PrisonCheckIn
                    || GetCurState() == eState.PrisonGraduate
                    || GetCurState() == eState.PrisonFightGraduate
                    || GetCurState() == eState.PrisonRiotGraduate
                   )
                {
                    // These states walk unsmoothed. The int Range excludes its maximum, so eating
                    // and jailing use 0 or 1 iterations and other states 0 to 2, each with a
                    // random offset.
                    _modifier.iterations = 0;
                }
                else if(GetCurState() == eState.PrisonEat || GetCurState() == eState.PrisonJailing)
                {
                    _modifier.iterations = UnityEngine.Random.Range(0, 2);
                    _modifier.offset = UnityEngine.Random.Range(0.15f, 0.25f);
                }
                else
                {
                    _modifier.iterations = UnityEngine.Random.Range(0, 3);
                    _modifier.offset = UnityEngine.Random.Range(0.15f, 0.35f);
                }
            }
            // Paths are computed once by SearchPath and not re-planned automatically;
            // ChangeMovePos switches this to Dynamic.
            _aIPath.autoRepath.mode = AutoRepathPolicy.Mode.Never;

            //SendTo 由工作台触发，不执行移动操作，moveAct是动画，是反方向，需要特殊处理
            if (moveType == MoveType.Transfer || moveType == MoveType.BeSendTo)
            {
                // Both types stop movement, set the snapped destination and clear the path. Only
                // Transfer teleports, and it uses the raw position, not the navmesh point.
                SetMoveEnable(false);
                _aIPath.destination = NavHelper.FindNearestNavPos(endPos);
                _aIPath.SetPath(null);
                if (moveType == MoveType.Transfer)
                {
                    //收进或者拉出病床
                    GameObject.transform.position = endPos;
                }
            }
            else
            {
                // SqrMagnitude below 0.1 means the targets are less than about 0.316 apart. If the
                // agent is already moving with a path or pending search, the call returns without
                // restarting the path or the animation.
                endPos = NavHelper.FindNearestNavPos(endPos);
                // 检查终点是否变化
                if (Vector3.SqrMagnitude(_aIPath.destination - endPos) < 0.1f && _aIPath.canMove)
                {
                    // 是否正在移动？
                    if (_aIPath.hasPath || _aIPath.pathPending)
                    {
                        return;
                    }
                }
                // Order matters: speed and movement are enabled, the old path is dropped, the
                // destination is set, and only then is the search started and the walk animation
                // played.
                SetMoveSpeed(moveType, addRandSpeed);
                SetMoveEnable(true);
                _aIPath.SetPath(null);
                _aIPath.destination = endPos;
                _aIPath.SearchPath();
                PlayAniSelecter(moveAct);
            }
        }
        
        /// <summary>
        /// 更换目标点
        /// </summary>
        /// <param name="pos">新的目标点点</param>
        public void ChangeMovePos(Vector3 pos)
        {
            // No explicit search is started; Dynamic auto-repath lets the AILerp re-plan toward
            // the new snapped destination.
            TargetMovePos = pos;
            Vector3 endPos = pos;
            //更换目标点，会立刻刷新一次路径，根据目标点是否在navmesh上搜索得到最近的点
            endPos = NavHelper.FindNearestNavPos(endPos);
            _aIPath.destination = endPos;
            _aIPath.autoRepath.mode = AutoRepathPolicy.Mode.Dynamic;
        }


        /// <summary>
        /// 检查到达情况
        /// </summary>
        public bool CheckReach(MoveType moveType, Vector3 pos)
        {
            //传送模式直接返回true
            if(moveType == MoveType.Transfer)
            {
                // Transfer always counts as reached. Otherwise arrival is either the AILerp's
                // reached flag, or no path, no pending search and an infinite remaining distance.
                return true;
            }
            //剩余距离小于设定距离 或者 没有路径且没有计算中则可认为到达目的地
            return _aIPath.reachedDestination || (!_aIPath.hasPath && !_aIPath.pathPending && float.IsInfinity(_aIPath.remainingDistance));
        }

        /// <summary>
        /// 根据移动类型设置npc移动速度
        /// </summary>
        private void SetMoveSpeed(MoveType moveType, bool addRandSpeed = true)
        {
            // Keeps MoveSpeed and the AILerp speed equal, so readers of MoveSpeed see the speed
            // actually in use.
            MoveSpeed = GetSpeed(moveType, addRandSpeed);
            _aIPath.speed = MoveSpeed;
        }

        /// <summary>
        /// Jitter applies only to patients outside PrisonCheckIn: Walk gets -0.5..0.5, other types
        /// -1..0.5. Example: a converted walk speed of 2 becomes 1.5..2.5. Follow ignores jitter
        /// and needs this to be an EntityStaff. Unlisted types log and return 3.
        /// </summary>
        protected float GetSpeed(MoveType moveType, bool addRandSpeed = true)
        {
            float random = 0;
            if (addRandSpeed && TCharacterType.type == eCharacterType.Patient && this.GetCurState() != eState.PrisonCheckIn)
            {
                if (moveType == MoveType.Walk)
                {
                    random = UnityEngine.Random.Range(-0.5f, 0.5f);
                }
                else
                {
                    random = UnityEngine.Random.Range(-1f, 0.5f);
                }
            }
            switch (moveType)
            {
                case MoveType.Walk:
                    return (float)tAttribute.GetAttributeCovertedValue(Attributes.SpeedWalk,GetProperty(Attributes.SpeedWalk).Item1) + random;
                case MoveType.Run:
                    return (float)tAttribute.GetAttributeCovertedValue(Attributes.SpeedRun,GetProperty(Attributes.SpeedRun).Item1) + random;
                case MoveType.SendTo:
                    return (float)tAttribute.GetAttributeCovertedValue(Attributes.SpeedWalk,GetProperty(Attributes.SpeedWalk).Item1)+ random;
                case MoveType.Follow:
                    EntityStaff staff = this as EntityStaff;
                    return staff.GetAttachNpcSpeed();
                default:
                    ULogger.Error(ULogModule.None, "错误的取值类型");
                    return 3;
            }
        }
        
        /// <summary>
        /// 禁止移动旋转
        /// </summary>
        public void SetMoveEnable(bool canMove)
        {
            // Rotation and translation are always toggled together.
            _aIPath.enableRotation = canMove;
            _aIPath.canMove = canMove;
        }

        public bool CanMove()
        {
            return _aIPath.canMove;
        }
        #endregion

        #region play Animation
        
        /// <summary>
        /// Duration of the current group step, in the same units as Time.deltaTime.
        /// </summary>
        private float _playingTime;
        private float _playingTimer;
        private tAnimation _playingAniName;
        /// <summary>
        /// The previous animation, used for crossfade length and for the pose filter in group
        /// selection.
        /// </summary>
        private tAnimation _lastAniName;
        private tAnimationGroup _playingGroup;
        private int _playingGroupIndex;
        /// <summary>
        /// One-shot flag read by the next group pick and always cleared by it.
        /// </summary>
        protected bool _pickAnimationPose;

        //家具交互
        private tFurnitureAnimation _playingFurnitureAnimation;
        // 家具交互的挂载点，需要在物体根节点处挂lookpoint组件，在子节点挂动作effect，每次需要交互动作时：
        // 1. 播放家具effect 2.播放npc动作 3.挂载挂接效果
        public FurInteractPoint furInteractPoint;
        
        /// <summary>
        /// Effect of the buff whose label picked the current group; replaced or freed on every
        /// group pick.
        /// </summary>
        private Effect _buffEffect;
        
        /// <summary>
        /// 播放动画组
        /// </summary>
        /// <param name="groupId">chili，BuitInGid：枚举eAniGroup;工作动画组：表格Action group的tag</param>
        /// <returns>动画播放时长</returns>
        public float PlayAniGroup(uint groupId)
        {
            // Returns the total length of the chosen group, or 0 with an error when no row carries
            // the tag.
            _playingGroup = GetRandAnimationGroup(groupId);
            if (_playingGroup != null)
            {
                PlayGroupAni();
                return _playingGroup.GetLength();
            }
            ULogger.Error(ULogModule.None, $"@策划，动画组标签：{groupId}，表中没有满足的行");
            return 0;
        }

        //工作台动作
        public void PlayAniSelecter(uint selectId)
        {
            //转化为groupId
            uint groudId = tAniSelecter.GetAniGroupTag(TCharacterType.type, selectId, IsCrazy);
            PlayAniGroup(groudId);
            
        }
        
        //动作选择器动作
        public void PlayAniSelecter(uint[] selectId)
        {
            if (selectId == null || selectId.Length == 0)
            {
                return;
            }
            // One selector is picked at random; a null or empty array plays nothing.
            var groupId = tAniSelecter.GetAniGroupTag(TCharacterType.type, selectId.GetRandomElement(), IsCrazy);
            PlayAniGroup(groupId);
        }

        /// <summary>
        /// Steps through the group one animation at a time. Example: animationsTimes [2,1] with
        /// animTime 1.5 give steps of 3 and 1.5. After the last step a new weighted group with the
        /// same tag is picked, so a tag loops until replaced.
        /// </summary>
        protected void UpdateAniGroup()
        {
            if (IsCrazy)
            {
                _crazyTimer += Time.deltaTime;
                if (_crazyTimer >= _crazyTime)
                {
                    this.SetLeaveCrazy();
                }
            }
            if (_playingGroup != null)
            {
                _playingTimer += Time.deltaTime;
                if (_playingTimer >= _playingTime)
                {
                    _playingGroupIndex++;
                    if (_playingGroupIndex < _playingGroup.animations.Length)
                    {
                        PlayGroupAni();
                    }
                    else
                    {
                        //换新一组动作
                        _playingGroup = GetRandAnimationGroup(_playingGroup.tag);
                        PlayGroupAni();
                    }
                }
            }
        }

        private tAnimationGroup GetRandAnimationGroup(uint groupId)
        {
            tAnimationGroup playgroup = null;
            // The step index resets on every pick, even when no group is returned.
            _playingGroupIndex = 0;
            var allGroupType = Table<tAnimationGroup>.FinItemsByMatch("tag", (long) groupId);
            if (allGroupType == null || allGroupType.Length == 0) return playgroup;
            
            using CapList<int> weights = CapacitiblePool<CapList<int>>.Alloc(8);
            using CapList<tAnimationGroup> list = CapacitiblePool<CapList<tAnimationGroup>>.Alloc(8);
            // Collects unlabelled groups. With the pose flag set and exactly two groups for the
            // tag, only groups whose first animation shares the last animation's actionState are
            // kept. If none match, the flag is cleared and the function reruns once unfiltered.
            // The flag needs a previous animation.
            void RunNoneBuff()
            {
                foreach (var group in allGroupType)
                {
                    if (@group.label == eBuffType.none)
                    {
                        if (_pickAnimationPose && allGroupType.Length == 2)
                        {
                            int actionState = _lastAniName.actionState;
                            tAnimation animation = Table<tAnimation>.FindItemByID(group.animations[0]);
                            if (animation.actionState == actionState)
                            {
                                weights.Add(group.weight);
                                list.Add(group);
                            }
                        }
                        else
                        {
                            weights.Add(group.weight);
                            list.Add(group);
                        }
                    }
                }
                if (_pickAnimationPose && list.Count == 0)
                {
                    _pickAnimationPose = false;
                    RunNoneBuff();
                    return;
                }
                _pickAnimationPose = false;
            }

            // With buffs attached, groups labelled with an attached buff type are preferred;
            // unlabelled groups are used only when none of them match.
            if (AttachBuffs != null && AttachBuffs.Count > 0)
            {
                foreach (var group in allGroupType)
                {
                    if(AttachBuffType.Contains(group.label))
                    {
                        weights.Add(group.weight);
                        list.Add(group);
                    }
                }
                if(list.Count == 0)//如果有buff，但是没有可以播放的动画
                {
                    RunNoneBuff();
                }
            }
            else
            {
                RunNoneBuff();
            }
            
            // The weighted draw returns an index into weights, which stays parallel to list
            // because both are appended together.
            playgroup = list[MathExtensions.ProbabilityRandomRumber(weights)];
            ShowAnimationGroupBuff(playgroup);
            return playgroup;
        }

        private void ShowAnimationGroupBuff(tAnimationGroup group)
        {
            uint effectID = 0;
            // A labelled group takes its effect id from the attached buff of that label's type.
            if (group.label != eBuffType.none)
            {
                effectID = GetBuffByType(group.label).BuffConfig.effect;
            }

            // The previous effect is released on every pick, even when the new group has no
            // effect.
            if (_buffEffect != null)
            {
                // The old effect is freed and the field is cleared, so it is freed only once.
                _buffEffect.Free();
                _buffEffect = null;
            }
            if (effectID != 0)
            {
                // Loading is async. An effect arriving after WaitDestroy, or while the GameObject
                // is gone or inactive, is freed rather than attached.
                EffectT.CreateEffect(effectID, 0, LoaderMgr.Priority.EFFECT, true, false, false, false, (x) =>
                {
                    if (x)
                    {
                        if (!WaitDestroy && GameObject != null && GameObject.activeSelf)
                        {
                            x.transform.Attach(GameObject.transform);
                            _buffEffect = x;
                        }
                        else
                        {
                            x.Free();
                        }
                    }
                });
            }
        }
        
        private void PlayGroupAni()
        {
            tAnimation aniName = Table<tAnimation>.FindItemByID(_playingGroup.animations[_playingGroupIndex]);

            // Step length is the group's multiplier for this step times the animation's animTime,
            // and the timer restarts at 0.
            _playingTime = _playingGroup.animationsTimes[_playingGroupIndex] * aniName.animTime;
            _playingTimer = 0;
            PlayAni(aniName);
            // Movement follows the animation's canMove flag and changes only when the current
            // state differs.
            if (!aniName.canMove && CanMove())
            {
                //当前动画禁止移动，并且npc正在移动，停止移动
                SetMoveEnable(false);
            }
            if (aniName.canMove && !CanMove())
            {
                //当前动画允许移动，并且npc没有移动，开始移动
                SetMoveEnable(true);
            }
        }

        //buff，walk，act
        protected void PlayAni(tAnimation name)
        {
            // Stored so that RePlayAni can restart the clip after an Animator rebind.
            _playingAniName = name;
            RealPlayAni(name,0);
        }

        protected void RePlayAni()
        {
            if (_playingAniName == null)
            {
                return;
            }
            tAnimation ani = _playingAniName ;
            PlayAni(ani);
        }

        public void SimpleAniExitCrazy()
        {
        }

        /// <summary>
        /// The prop is resolved first, then the clip is played. A prop shows only when CanShowProp
        /// allows it; an unchanged path leaves the current prop as it is.
        /// </summary>
        protected void RealPlayAni(tAnimation name, float normalizeTime = 0f)
        {
            //1.查询当前道具的路径
            string propPath = string.Empty;
            if (CanShowProp(name.act))
            {
                propPath = tActionProp.GetActionPropPath(_tCharacterType.type, name.act);
            }
            //2.路径为空，隐藏交互道具，否则隐藏已有道具，显示当前道具
            if(string.IsNullOrEmpty(propPath))
            {
                HideProp();
            }
            else if(propPath != _propPath)
            {
                //路径不相等
                HideProp();
                //复制新的道具
                _propPath = propPath;
                Transform prop = GameObject.transform.Find(_propPath);
                if (prop == null)
                {
                    ULogger.Error(ULogModule.None, "道具路径配置错误" + _propPath);
                    // The path is cleared so that HideProp does not try to find a missing
                    // transform later.
                    _propPath = string.Empty;
                }
                else
                {
                    prop.gameObject.SetActivate(true);
                    // The prop's "point" child is exposed as PropAttachPoint for attaching other
                    // objects.
                    _propAttachPoint = prop.Find("point");
                }
            }


            if (_animator == null)
            {
                return;
            }

            //3.动画融合
            float invertTime = 0;
            // Blend length is normalized: 0.25 when the previous animTime is below 1, else 0.5 /
            // animTime (animTime 2 gives 0.25, 4 gives 0.125). The first clip, or the same clip
            // again, plays without a blend.
            if (this._lastAniName != null && this._lastAniName != name)
            {
                if (_lastAniName.animTime < 1)
                {
                    invertTime = 0.25f;
                }
                else
                {
                    invertTime = 0.5f / _lastAniName.animTime;
                }
            }

            if (invertTime <= 0)
            {
                _animator.Play(name.act);
            }
            else
            {
                _animator.CrossFade(name.act, invertTime, -1, 0f, 0f);
            }
            this._lastAniName = name;
        }

        /// <summary>
        /// Deactivates the prop at the stored path and clears both the path and the attach point;
        /// it does nothing when no prop is shown.
        /// </summary>
        private void HideProp()
        {
            if(!string.IsNullOrEmpty(_propPath))
            {
                GameObject.transform.Find(_propPath).gameObject.SetActivate(false);
                _propPath = string.Empty;
                _propAttachPoint = null;
            }
        }
        #endregion

        #region 交互

        /// <summary>
        /// 挂接到交互家具上
        /// </summary>
        public void AttachToFur(EntityFurniture fur, tFurnitureAnimation furnitureAnimationCfg)
        {
            // Stores the config for ReAttachToFur, then parents to the furniture bone named
            // motBone using the configured local position and rotation.
            this._playingFurnitureAnimation = furnitureAnimationCfg;
            Transform attachPoint = fur.GameObject.FindByType<Transform>(furnitureAnimationCfg.motBone);
            GameObject.transform.Attach(attachPoint);
            GameObject.transform.localPosition = furnitureAnimationCfg.location_action;
            GameObject.transform.localRotation = Quaternion.Euler(furnitureAnimationCfg.rotation_action);
        }
        
        /// <summary>
        /// 重新挂接到交互家具上
        /// </summary>
        public void ReAttachToFur(EntityFurniture fur)
        {
            // Needs a config from an earlier AttachToFur that UnAttachFur has not cleared.
            Transform attachPoint = fur.GameObject.FindByType<Transform>(_playingFurnitureAnimation.motBone);
            GameObject.transform.Attach(attachPoint);
            GameObject.transform.localPosition = _playingFurnitureAnimation.location_action;
            GameObject.transform.localRotation = Quaternion.Euler(_playingFurnitureAnimation.rotation_action);
        }

        /// <summary>
        /// 脱离移动养成的机器人
        /// </summary>
        /// <param name="byFurnitureUpgrade">是不是家具升级了之后机器人要脱离</param>
        public void UnAttachFur(bool byFurnitureUpgrade = false)
        {
            // The config is kept only for furniture upgrades, so that ReAttachToFur can attach to
            // the upgraded furniture.
            if (!byFurnitureUpgrade)
            {
                this._playingFurnitureAnimation = null;
            }
            if (GameObject.transform.parent == null)
            {
                return;
            }
            GameObject.transform.SetParent(null);
        }

        public bool CanShowProp(string act)
        {
            // A prop shows only with a configured row, a matching current state, game time inside
            // the window and, for where 0, a night value of 1.
            uint id = tActionProp.GetActionPropID(_tCharacterType.type, act);
            if (id == 0)
            {
                return false;
            }
            var prop = Table<tActionProp>.FindItemByID(id);
            if (this.GetCurState() != prop.eState)
            {
                return false;
            }
            long currTime = GameTimerManager.Instance.GetGameTimeInSeconds();
            // When start < end, the window is start..end inclusive. Otherwise it wraps: with start
            // 100 and end 20, time 50 is hidden while 10 or 150 show. Equal bounds take the else
            // branch, whose condition can never hold, so the prop always shows.
            if (prop.time[0] < prop.time[1])
            {
                if (currTime > prop.time[1] || currTime < prop.time[0])
                {
                    return false;
                }
            }
            else
            {
                if (currTime < prop.time[0] && currTime >= prop.time[1])
                {
                    return false;
                }
            }

            // Night is read from the lit materials; Approximately tolerates float error around 1.
            if (!Mathf.Approximately(GetMaterialsNightValue(), 1f) && prop.where == 0)
            {
                return false;
            }
            return true;
        }
        
        #endregion

        #region UI

        public void ShowBubbleProgress(bool isShow)
        {
            _bubbleMsg.SetRepairFloat(isShow);
        }
        
        /// <summary>
        /// Forwards the visibility, duration and per-attribute tuples to the bubble unchanged.
        /// </summary>
        public void ShowPrisonProgress(bool isShow,float showTime = 0,List<(Attributes,float,float,float)> attributes = null)
        {
            _bubbleMsg.ShowPrisonProcess(isShow, showTime,attributes);
        }
        
        public void ShowActionBubble(bool isShow, Sprite sprite=null)
        {
            _bubbleMsg.SetActionBubbleShow(isShow, sprite);
        }
        
        public void RefreshBubbleProgress(float time, float totalTime)
        {
            _bubbleMsg.RefreshProgressFloat(time,totalTime);
        }

        public void ShowNumText()
        {
            _bubbleMsg.ShowText();
        }

        public void ShowAlarmBubble(bool show)
        {
            _bubbleMsg.ShowAlarm(show);
        }
        
        public void ShowPrisonBubble(bool show, float value)
        {
            _bubbleMsg.ShowPrison(show, value);
        }

        public void ShowNumMoney(long value)
        {
            // The converted cash value is cast to int, which truncates any fraction before it is
            // shown.
            int showValue = (int)tAttribute.GetAttributeCovertedValue(Attributes.AddCash, value);
            string money = showValue.ToString();
            _bubbleMsg.ShowMoney(money);
        }
        
        // 与我无关的抛气泡，自己判断传入参数
        public void ShowTipsBubble(Dictionary<Attributes,long> attr)
        {
            // Null or empty attribute maps are skipped, so the bubble is never shown without
            // content.
            if (attr == null || attr.Count == 0)
            {
                return;
            }
            _bubbleMsg.ShowTips(attr);
        }

        public void ShowTalk(bool show, uint lan)
        {
            _bubbleMsg.ShowTalk(show, lan);
        }

        
        public void ShowActionResult(string spriteName)
        {
            _bubbleMsg.ShowActionResult(true, spriteName);
        }
        #endregion
        

        #region 游戏暂停 
        
        /// <summary>
        /// Repeated calls with the same value do nothing. Pausing saves whether the agent could
        /// move; resuming re-enables movement only if it could, so a stop set by an animation
        /// survives.
        /// </summary>
        public void Pause(bool pause, bool mad)
        {
            if (pause == IsPause)
            {
                return;
            }
            IsPause = pause;
            _stateMachine.Pause(pause);
            if (pause)
            {
                _movable = _aIPath.canMove;
                SetMoveEnable(false);
            }
            else
            {
                if (_movable)
                {
                    SetMoveEnable(true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Snapshot of the AILerp's canMove taken when pausing and read when resuming.
        /// </summary>
        private bool _movable;

        /// <summary>
        /// These accessors read through the state machine, which must be assigned before they are
        /// called.
        /// </summary>
        public eState GetCurState()
        {
            return _stateMachine.eCurrentState;
        }

        public int GetCurStateStepIndex()
        {
            return _stateMachine.CurrentState.StepIndex;
        }

        public BaseState GetCurBaseState()
        {
            return _stateMachine.CurrentState;
        }
        
        public string GetStateString()
        {
            return _stateMachine.GetActionString();
        }
    }
}
