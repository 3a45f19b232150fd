/*
 * Drives one actor through a step at a piece of furniture or a room target. It reserves an
 * interaction point, walks the actor there, optionally waits for a staff member, runs a timed
 * interaction, then applies the configured product and releases the point. OnUpdate is a state
 * machine over EAction: Wait picks the target and starts the move, Move waits for arrival,
 * CheckStaff waits on the staff point, Interact counts time, and CheckEndCondition waits for an
 * outside EndStep. _furniture and _index hold the reserved point across frames until ReleasePoint
 * sets it back to Idle, and OnExit runs EndInteract if an interaction is still in progress, so its
 * product is still applied.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Peldatia.Game
{
    /// <summary>
    /// 到家具上交互
    /// </summary>
    public class EntityAction_Interact : EntityAction
    {
        /// <summary>
        /// 家具交互点信息
        /// </summary>
        private EntityFurniture _furniture;

        /// <summary>
        /// Index of the reserved point on _furniture; the same index selects the matching entry in
        /// StaffInteractPointStates.
        /// </summary>
        private int _index;
        /// <summary>
        /// World position the actor was sent to; Move checks arrival against it, and Wait resets it
        /// to zero before choosing a target.
        /// </summary>
        private Vector3 _movePos;
        private tFurniturePrefab _furniturePrefab;
        /// <summary>
        /// Animation row for this furniture type, point index and interaction type; it supplies the
        /// start location, the action pose, and the role and furniture animations.
        /// </summary>
        private tFurnitureAnimation _furnitureAnimation;
        /// <summary>
        /// Accumulates dt only while in Interact; FallBackReCall, a Loop cycle and OnExit set it
        /// back to zero.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Interaction length from GetInteractTime, set in IntoInteract and also used to scale the
        /// progress-bar rates.
        /// </summary>
        private float _interactTime;
        /// <summary>
        /// Staff entity captured from the staff point while a Need_Wait step waits; CheckStaffExist
        /// tests only this reference.
        /// </summary>
        private EntityNPC _interactStaff;
        /// <summary>
        /// True once a staff member has been captured, so CheckStaff tests for a lost staff member
        /// only after one has appeared.
        /// </summary>
        private bool _getterStaff;

        protected override void OnEnter(int param)
        {
            base.OnEnter(param);
            // Starting in Wait makes the first OnUpdate choose the target and issue the move.
            EAction = eAction.Wait;
        }

        public override eActionCode OnUpdate(float dt)
        {
            switch (EAction)
            {
                case eAction.Wait:
                    _movePos = Vector3.zero;
                    switch (EventStepConfig.target_type)
                    {
                        case eTargetType.Room:
                            // A room target takes its position from GetTargetPos, discards both
                            // out values and reserves no furniture point.
                            _movePos = GetTargetPos(out _, out _);
                            break;
                        case eTargetType.Fur:
                            // GetTakingInteractPoint fills _furniture and _index by reference, and
                            // the point is marked Taking before the walk begins.
                            if (GetTakingInteractPoint(ref _furniture, ref _index))
                            {
                                SetInteractPointStatus(_furniture, _index, FurInteractPointStates.Taking);
                                var table = Table<tFurniture>.FindItemByID(_furniture.ConfigId);
                                _furniturePrefab = Table<tFurniturePrefab>.FindItemByID(table.prefab);
                                _furnitureAnimation = GetFurnitureAnimation(table.furniture_id, _index,
                                    EventStepConfig.interactType);
                                // location_start is local to the furniture, so it is converted to
                                // world space before being used as the move target.
                                _movePos = _furnitureAnimation.location_start;
                                _movePos = Room.InteractPointToWorldPostion(_furniture, _movePos);
                            }
                            else
                            {
                                // With no free point the step fails instead of sending the actor
                                // to Vector3.zero.
                                ULogger.Error(1, $"进入到家具交互但是没有取到空闲的交互点位 {EventStepConfig.id}");
                                EActionCode = eActionCode.Failure;
                                EAction = eAction.End;
                                // Returning here skips the MoveTo below, while base.OnUpdate still
                                // reports the Failure code.
                                return base.OnUpdate(dt);
                            }

                            break;
                        default:
                            ULogger.Error(1, "未实现的目标类型");
                            break;
                    }

                    // Runs for every target type, including an unknown one.
                    Actor.MoveTo(_movePos, EventStepConfig.go_way, EventStepConfig.moveAct);
                    EAction = eAction.Move;
                    // A BeSendTo move immediately emits a nurse request for this room.
                    // entityPrison is null when the actor is not an EntityPrison.
                    if (EventStepConfig.go_way == MoveType.BeSendTo)
                    {
                        EventEmitter.Emit(new PatientStaffEventEvent()
                        {
                            entityPrison = Actor as EntityPrison,
                            characterType = eCharacterType.Nurse,
                            roomId = Room.RoomData.roomId,
                            reSendOnBreak = false,
                            priority = eEventPriority.Low
                        });
                    }

                    break;
                case eAction.Move:
                    // A BeSendTo move never completes here; for those moves ReachInteractPoint
                    // runs only through the public BeSendToInteractPoint.
                    if (Actor.CheckReach(EventStepConfig.go_way, _movePos)
                        // 非是伴随行进的类型到达以后就不用在行进了
                        && EventStepConfig.go_way != MoveType.BeSendTo)
                    {
                        ReachInteractPoint();
                    }

                    break;
                case eAction.CheckStaff:
                    // The interaction starts once the staff point is InUse, or on the first
                    // CheckStaff frame for Need_Inqueue steps. IntoInteract switches to Interact,
                    // so this happens only once.
                    if (_furniture.StaffInteractPointStates[_index].pointStates == FurInteractPointStates.InUse|| EventStepConfig.staff == eNeedStaff.Need_Inqueue)
                    {
                        Actor.ShowActionBubble(false);
                        IntoInteract();
                    }

                    // The `_interactStaff == null` test keeps the first staff entity seen on a
                    // Taking point, and later frames do not replace it.
                    if (EventStepConfig.staff == eNeedStaff.Need_Wait
                        && _interactStaff == null
                        && _furniture.StaffInteractPointStates[_index].pointStates == FurInteractPointStates.Taking)
                    {
                        _interactStaff = _furniture.StaffInteractPointStates[_index].entity;
                        _getterStaff = true;
                    }

                    // If the captured staff member becomes null or inactive, the actor drops back
                    // to Move, where the next reach check reruns ReachInteractPoint and calls for
                    // staff again. The point stays reserved.
                    if (_getterStaff && !CheckStaffExist())
                    {
                        FallBackReCall();
                    }

                    break;
                case eAction.Interact:
                    _timer += dt;
                    // The bubble bar is refreshed only when bar_on is 1 and the product is not one
                    // of those whose progress IntoInteract shows through ShowPrisonProgress.
                    if (EventStepConfig.bar_on == 1)
                    {
                        if (EventStepConfig.product != eProduct.AddFurAtt
                            && EventStepConfig.product != eProduct.UseSelfItem
                            && EventStepConfig.product != eProduct.AddFurAtt)
                        {
                            Actor.RefreshBubbleProgress(_interactTime, _timer);
                        }
                    }

                    // The comparison is strict. With _interactTime 3, EndInteract runs on the
                    // first frame where the accumulated time passes 3. On Loop steps EndInteract
                    // resets _timer and keeps the Interact state.
                    if (_timer > _interactTime)
                    {
                        EndInteract();
                    }

                    // This check still runs in the frame EndInteract ran. Steps that are not
                    // Need_Wait always pass it.
                    if (!CheckStaffExist())
                    {
                        FallBackReCall();
                    }

                    break;
                case eAction.CheckEndCondition:
                    // While waiting for an outside EndStep, losing the captured staff member also
                    // sends the actor back to Move.
                    if (!CheckStaffExist())
                    {
                        FallBackReCall();
                    }

                    break;
            }

            return base.OnUpdate(dt);
        }

        /// <summary>
        /// Plays only the step's move animation and leaves state and position as they are.
        /// </summary>
        public void AttachToStaff()
        {
            Actor.PlayAniSelecter(EventStepConfig.moveAct);
        }

        /// <summary>
        /// Stops movement, then either calls for staff and switches to CheckStaff, or starts the
        /// interaction at once when no staff is needed. In both cases the actor is placed at the
        /// action pose and the wait animation is played.
        /// </summary>
        private void ReachInteractPoint()
        {
            var tFurniture = Table<tFurniture>.FindItemByID(_furniture.ConfigId);
            // Guide-scene events fire only when this furniture's id equals the intValue of global
            // row 40001. The same test recurs in EndInteract.
            if (tFurniture.furniture_id == Table<tGlobal>.FindItemByID(40001).intValue)
            {
                EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.PatientReachFur;
                EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
            }

            Actor.SetMoveEnable(false);
            if (EventStepConfig.staff != eNeedStaff.NotNeed)
            {
                // The point moves from Taking to CallStaff and records the actor as its occupant.
                SetInteractPointStatus(_furniture, _index, FurInteractPointStates.CallStaff, Actor);
                EAction = eAction.CheckStaff;
                // Only Need_Wait shows the waiting bubble and emits a request for staffType.
                // Need_Inqueue goes straight into CheckStaff, which starts the interaction on its
                // next frame.
                if (EventStepConfig.staff == eNeedStaff.Need_Wait)
                {
                    Actor.ShowActionBubble(true, AtlasMgr.GetSprite("ui_bubble_icon_time"));
                    EventEmitter.Emit(new PatientStaffEventEvent()
                    {
                        entityPrison = Actor as EntityPrison,
                        characterType = EventStepConfig.staffType,
                        roomId = Room.RoomData.roomId,
                        reSendOnBreak = false,
                        priority = eEventPriority.Low
                    });
                }

                if (tFurniture.furniture_id == Table<tGlobal>.FindItemByID(40001).intValue)
                {
                    EventCollection.GuideSceneStartEvent.target = Actor;
                    EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.PatientStartCheckIn;
                    EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
                }
            }
            else
            {
                IntoInteract();
            }

            // The actor is placed at the action location and rotation relative to the furniture,
            // whichever branch was taken above.
            var location = _furnitureAnimation.location_action;
            var rotation = _furnitureAnimation.rotation_action;
            Room.SetPersonPosAndRotationInRoom(Actor, _furniture, location, rotation);

            // When wait_act and furType are parallel arrays of equal length, the wait animation is
            // chosen by where this furniture's id sits in furType. For example, furType {101, 205}
            // with furniture id 205 selects wait_act[1].
            if (EventStepConfig.wait_act != null && EventStepConfig.furType != null &&
                EventStepConfig.wait_act.Length == EventStepConfig.furType.Length)
            {
                Actor.PlayAniSelecter(EventStepConfig.wait_act[Array.IndexOf(EventStepConfig.furType,
                    Table<tFurniture>.FindItemByID(_furniture.ConfigId).furniture_id)]);
            }
            else
            {
                Actor.PlayAniSelecter(EventStepConfig.wait_act);
            }


            // A non-empty actionFur means the furniture itself animates, so the actor is attached
            // to it.
            if (!string.IsNullOrEmpty(_furnitureAnimation.actionFur))
            {
                Actor.AttachToFur(_furniture, _furnitureAnimation);
            }
        }

        /// <summary>
        /// Entry point for BeSendTo moves, whose arrival the Move state deliberately ignores.
        /// </summary>
        public void BeSendToInteractPoint()
        {
            ReachInteractPoint();
        }

        // 检查交互需要的员工是否还在房间内
        bool CheckStaffExist()
        {
            if (EventStepConfig.staff == eNeedStaff.Need_Wait)
            {
                if (_interactStaff == null || !_interactStaff.IsActive)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns to Move without releasing the furniture point. It clears the captured staff and
        /// the timer so the next arrival restarts the staff call and the timing from zero.
        /// </summary>
        private void FallBackReCall()
        {
            EAction = eAction.Move;
            _getterStaff = false;
            _interactStaff = null;
            _timer = 0;
        }

        /// <summary>
        /// Marks the point InUse, hides the bubble, plays the role and furniture animations and the
        /// furniture effect, then switches to Interact and computes the duration. It also builds
        /// the attribute progress bars for AddFurAtt or UseSelfItem steps that have bar_on set.
        /// </summary>
        private void IntoInteract()
        {
            SetInteractPointStatus(_furniture, _index, FurInteractPointStates.InUse, Actor);
            Actor.ShowPrisonBubble(false, 0);
            if (_furnitureAnimation == null)
            {
                ULogger.Error(2,
                    $"没有找到家具动画资源, 家具类型id {_furniture.ConfigId}，容量 {_index}，角色类型 {Actor.TCharacterType.type}，是否疯的{Actor.IsCrazy}");
            }

            Actor.PlayAniGroup(_furnitureAnimation.actionRole);
            if (!string.IsNullOrEmpty(_furnitureAnimation.actionFur))
            {
                _furniture.RealPlayAni(_furnitureAnimation.actionFur, Actor);
            }

            _furniture.PlayFurEffect(_furniturePrefab.furEffect);

            EAction = eAction.Interact;
            // The duration is looked up by the furniture's furIndex, so it is known before the
            // rates below divide by it.
            _interactTime = GetInteractTime(_furniture.furIndex);
            // Each furniture attribute the actor has becomes a bar from current to current +
            // value, both as fractions of nTotalValue clamped to 0..1. For example, current 40,
            // total 100 and value 30 give 0.4 to 0.7, and with _interactTime 6 the rate is 0.3 / 6
            // * 0.02 = 0.001.
            if (EventStepConfig.product == eProduct.AddFurAtt && EventStepConfig.bar_on == 1)
            {
                var furnitureGrid =
                    GamePlayer.GetModel<SceneModel>().GetFurniture(Room.ConfigId, _furniture.furIndex);
                List<(Attributes attribute, float rate, float startPercent, float endPercent)> tempList =
                    new List<(Attributes attribute, float rate, float startPercent, float endPercent)>();
                foreach (var attribute in furnitureGrid.Attributes)
                {
                    // In the PrisonBasketball state, Sanity gets no bar.
                    if (EventConfig.eState == eState.PrisonBasketball && attribute.Key == Attributes.Sanity) continue;
                    if (Actor.HasProperty(attribute.Key))
                    {
                        var ado = Actor.GetProperty(attribute.Key);
                        var startPercent = Math.Clamp( ado.current / (float)ado.nTotalValue, 0, 1);
                        var endPercent = Math.Clamp((ado.current + attribute.Value) / (float)ado.nTotalValue, 0, 1);
                        var rate = (endPercent - startPercent) / _interactTime * 0.02f;
                        tempList.Add((attribute.Key, rate, startPercent, endPercent));
                    }
                }

                if (tempList.Count > 0)
                {
                    Actor.ShowPrisonProgress(true, _interactTime, tempList);
                }
            }
            // UseSelfItem bars use the bag item's status pairs, where status[0] is the attribute
            // and status[1] the amount. The room attribute value is added to each amount, but only
            // if the item's productRoom exists and is Open; otherwise the dictionary stays empty
            // and no bar appears.
            if(EventStepConfig.product == eProduct.UseSelfItem && EventStepConfig.bar_on == 1)
            {
                tItem tItem = Table<tItem>.FindItemByID(Actor.ItemIdInBag);
                List<(Attributes attribute, float rate, float startPercent, float endPercent)> tempList =
                    new List<(Attributes attribute, float rate, float startPercent, float endPercent)>();
                SceneModel model = GamePlayer.GetModel<SceneModel>();
                RoomData data = model.GetRoomDataByType(tItem.productRoom);
                Dictionary<Attributes, long> addProto = new Dictionary<Attributes, long>();
                if (data != null && data.state == BuildStates.Open)
                {
                    foreach (var status in tItem.GetStatus())
                    {
                        Attributes attri = (Attributes)status[0];
                        long a = model.GetAttributeInRoom(data, attri);
                        // TryAdd seeds zero on first sight, so an attribute listed twice is summed
                        // instead of throwing a duplicate-key error.
                        addProto.TryAdd(attri, 0);
                        addProto[attri] += a + status[1];
                    }
                }
                foreach (var attribute in addProto)
                {
                    if (Actor.HasProperty(attribute.Key))
                    {
                        var ado = Actor.GetProperty(attribute.Key);
                        var startPercent = Math.Clamp( ado.current / (float)ado.nTotalValue, 0, 1);
                        var endPercent = Math.Clamp((ado.current +attribute.Value) / (float)ado.nTotalValue, 0, 1);
                        var rate = (endPercent - startPercent) / _interactTime * 0.02f;
                        tempList.Add((attribute.Key, rate, startPercent, endPercent));
                    }
                }

                if (tempList.Count > 0)
                {
                    Actor.ShowPrisonProgress(true, _interactTime, tempList);
                }
            }

            // A GetRoomItem step whose room holds none of its item ends in the same frame it
            // starts.
            if (EventStepConfig.product == eProduct.GetRoomItem)
            {
                var roomModel = GamePlayer.GetModel<RoomModel>();
                if (roomModel.GetRoomItemNum(Room.ConfigId, roomModel.GetRoomItemId(Room.ConfigId)) == 0)
                {
                    EndInteract();
                }
            }
        }

        /// <summary>
        /// Applies the optional effect, the product and the reputation gain. A Loop step then
        /// resets the timer and stays in Interact with the point still held, so the product repeats
        /// every _interactTime. Otherwise it stops the furniture animation and effect and settles
        /// the step by endCondition.
        /// </summary>
        private void EndInteract()
        {
            void AddProduct(eProduct product)
            {
                switch (product)
                {
                    // Check-in pays in_income[1] times the income multiple of item in_income[0],
                    // then emits one income event per multiple unit, each carrying numMoney
                    // divided by the multiple. For example, 50 with multiple 3 pays 150 and emits
                    // three events of 50, flagged false, true, true.
                    case eProduct.CheckIn:
                        var entityPrison = Actor as EntityPrison;
                        var prisonModel =
                            GamePlayer.MainPlayer.GetModel(typeof(PrisonModel)) as PrisonModel;
                        prisonModel.PrisonCheckIn(entityPrison.PrisonData);
                        var tPatient = Table<tPatient>.FindItemByID(
                            entityPrison
                                .PrisonData
                                .tPatientId);

                        var incomeModel = GamePlayer.GetModel<InComeModel>();
                        var numMoney = tPatient.in_income[1] * incomeModel.CurrentIncomeMultiple;
                        BagController.AddItem(ItemChangeWay.PrisonGraduate, tPatient.in_income[0],numMoney);
                        AudioT.PlayGeneralAudio(5u);
                        for (int i = 0; i < incomeModel.CurrentIncomeMultiple; i++)
                        {
                            EventCollection.hoursIncomeEvent.sourceId = BagController.GetCashSourceId();
                            EventCollection.hoursIncomeEvent.value = numMoney / incomeModel.CurrentIncomeMultiple;
                            EventCollection.hoursIncomeEvent.multiple = i > 0;
                            EventCollection.hoursIncomeEvent.incomeType = InComeType.CheckIn;
                            EventEmitter.Emit(EventCollection.hoursIncomeEvent);
                        }

                        // The effect may finish loading after the actor is gone; in that case it
                        // is freed, otherwise it is moved to the actor's position.
                        EffectT.CreateEffect(8, LayerDefine.Effect, LoaderMgr.Priority.EFFECT, false, true, false, true, effect =>
                        {
                            if (Actor == null)
                            {
                                effect?.Free();
                            }
                            else
                            {
                                if(effect!=null)
                                    effect.transform.position = Actor.GameObject.transform.position;
                            }
                        });
                        Actor.ShowNumMoney(numMoney);
                        if (entityPrison.PatientConfig.patient_type == EPatientType.Special)
                        {
                            EventCollection.SpPatientCheckInEvent.entity = Actor;
                            EventEmitter.Emit(EventCollection.SpPatientCheckInEvent);
                        }

                        break;
                    case eProduct.AddRoomItem:
                        // One unit of the room's product item is added first; the step reports
                        // Failure if the room is full afterwards.
                        uint productId = GamePlayer.GetModel<SceneModel>().GetRoomData(Room.ConfigId).productItemId;
                        GamePlayer.GetModel<RoomModel>().ChangeProductNum(Room.ConfigId, productId, false, 1);
                        //回收交互物，，检查是否加满，是则交互失败，成功则交互成功
                        if (GamePlayer.GetModel<RoomModel>().IsMaxVolumn(Room.ConfigId))
                        {
                            EActionCode = eActionCode.Failure;
                        }

                        break;
                    case eProduct.GetRoomItem:
                        var isPrison = Actor is EntityPrison;
                        var pullResult = GamePlayer.GetModel<RoomModel>().PullRoomItem(Room.ConfigId,
                            isPrison, Actor.TCharacterType.product_take);
                        // An amount of zero means nothing was pulled, so the step reports Failure.
                        // With at least two consumResult entries, [1] is shown on failure and [0]
                        // on success.
                        if (pullResult.Item2 == 0)
                        {
                            EActionCode = eActionCode.Failure;
                            if (EventStepConfig.consumResult is { Length: >= 2 })
                                Actor.ShowActionResult(EventStepConfig.consumResult[1]);
                        }
                        else
                        {
                            // The last argument is true whenever the step's takeAmount is
                            // non-zero.
                            Actor.PullRoomItem(Room.ConfigId, pullResult.itemId, pullResult.amount,
                                EventStepConfig.takeAmount != 0);
                            if (EventStepConfig.consumResult is { Length: >= 2 })
                                Actor.ShowActionResult(EventStepConfig.consumResult[0]);
                        }

                        break;
                    case eProduct.AddFurAtt:
                        //增加属性
                        var furnitureGrid =
                            GamePlayer.GetModel<SceneModel>().GetFurniture(Room.ConfigId, _furniture.furIndex);
                        Dictionary<Attributes, long> addProto = new Dictionary<Attributes, long>();
                        foreach (var attribute in furnitureGrid.Attributes)
                        {
                            if (Actor.HasProperty(attribute.Key))
                            {
                                if (attribute.Key == Attributes.Sanity)
                                {
                                    var entity = Actor as EntityPrison;
                                    if (entity != null)
                                    {
                                        var bedId = Table<tGlobal>.FindItemByID(30008).intValue;
                                        // A prison actor waiting for a Sanity charge on furniture
                                        // whose typeId equals the global value read as bedId
                                        // clears that flag and is given its full nTotalValue
                                        // instead of the furniture value.
                                        if (entity.WaitingChargeSanity && furnitureGrid.typeId == bedId)
                                        {
                                            entity.SetWaitingChargeSanity(false);
                                            var max = Actor.GetProperty(attribute.Key).nTotalValue;
                                            Actor.SetProperty(attribute.Key, max);
                                            addProto.TryAdd(attribute.Key, 0);
                                            addProto[attribute.Key] += max;
                                        }
                                        else
                                        {
                                            Actor.SetProperty(attribute.Key, attribute.Value);
                                            addProto.TryAdd(attribute.Key, 0);
                                            addProto[attribute.Key] += attribute.Value;
                                        }
                                    }
                                }
                                else
                                {
                                    Actor.SetProperty(attribute.Key, attribute.Value);
                                    addProto.TryAdd(attribute.Key, 0);
                                    addProto[attribute.Key] += attribute.Value;
                                }
                            }
                        }

                        Actor.ShowTipsBubble(addProto);
                        Actor.ShowPrisonProgress(false);
                        break;
                    case eProduct.UseSelfItem:
                        //增加使用物属性
                        tItem tItem = Table<tItem>.FindItemByID(Actor.ItemIdInBag);
                        SceneModel model = GamePlayer.GetModel<SceneModel>();
                        RoomData data = model.GetRoomDataByType(tItem.productRoom);
                        Dictionary<Attributes, long> addItemProto = new Dictionary<Attributes, long>();
                        if (data != null && data.state == BuildStates.Open)
                        {
                            foreach (var status in tItem.GetStatus())
                            {
                                Attributes attri = (Attributes)status[0];
                                long a = model.GetAttributeInRoom(data, attri);
                                addItemProto.TryAdd(attri, 0);
                                addItemProto[attri] += a + status[1];
                            }
                        }

                        foreach (var attribute in addItemProto)
                        {
                            if (Actor.HasProperty(attribute.Key))
                            {
                                Actor.SetProperty(attribute.Key, attribute.Value);
                            }
                        }

                        Actor.ShowTipsBubble(addItemProto);
                        Actor.PullRoomItem(0, 0, 0, false);
                        break;
                    case eProduct.EndMad:
                        (Actor as EntityPrison).SetLeaveCrazy();
                        break;
                    // AddFurAtt is applied first. Then, for each status_change row whose attribute
                    // is not id 3 and whose current value is below statu[3], SetProperty receives
                    // the gap. For example, threshold 50 and current 35 pass 15. Buffs are cleared
                    // last.
                    case eProduct.ResetAtt:
                        AddProduct(eProduct.AddFurAtt);
                        EntityPrison entityPrison1 = (Actor as EntityPrison);
                        foreach (var statu in (entityPrison1).PatientConfig.GetStatus_change)
                        {
                            // 20250828 理智值指标不受后退步骤的影响
                            if (entityPrison1.GetProperty((Attributes)statu[0]).Item1 < statu[3]&&statu[0]!=3)
                            {
                                entityPrison1.SetProperty((Attributes)statu[0],
                                    statu[3] - entityPrison1.GetProperty((Attributes)statu[0]).Item1);
                            }
                        }

                        entityPrison1.ClearBuff();
                        break;
                    case eProduct.None:
                        break;
                    default:
                        ULogger.Error(1, "未处理的交互结果类型，检查配置是否正确");
                        break;
                }
            }

            // Only for EntityPrison actors, and only when the furniture type lists at least two
            // emotion values. emotion[0] is multiplied by the patient's emotion multiple, taken at
            // the lowest property times 100, and added as reputation for this furniture's room and
            // index.
            void AddFurnitureEmotion()
            {
                tFurnitureType tCurrentFurniture =
                    Table<tFurnitureType>.FindItemByID(_furnitureAnimation
                        .tFurnitureTypeId);
                if (tCurrentFurniture.emotion != null && tCurrentFurniture.emotion.Length >= 2)
                {
                    EntityPrison entityPrison = Actor as EntityPrison;
                    if(entityPrison == null)
                        return;
                    long emotionNum = tCurrentFurniture.emotion[0] * tPatient.GetEmotionMultiple( entityPrison.PatientConfig, entityPrison.GetLowestProperty()*100);
                    GamePlayer.GetModel<ReputationModel>()
                        .AddReputation(_furniture.roomId, _furniture.furIndex, emotionNum);
                }
            }
            if (EventStepConfig.effect != 0)
            {
                Transform attach = Actor.GameObject.transform;
                // The effect is attached to the actor's transform, captured before the load
                // callback runs.
                EffectT.CreateEffect(EventStepConfig.effect, 0, LoaderMgr.Priority.EFFECT, true, true, false, true, effect =>
                {
                    effect.transform.Attach(attach);
                });
            }

            // Product and reputation are applied before the Loop check, so a looping step gains
            // them again on every cycle.
            AddProduct(EventStepConfig.product);
            AddFurnitureEmotion();
            
            if (EventStepConfig.loop == eLoopType.Loop)
            {
                _timer = 0;
                return;
            }
            
            var tFurniture = Table<tFurniture>.FindItemByID(_furniture.ConfigId);
            if (tFurniture.furniture_id == Table<tGlobal>.FindItemByID(40001).intValue)
            {
                EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.PatientInteractFinish;
                EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
                EventCollection.GuideSceneStartEvent.target = Actor;
                EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.PatientCheckInFinish;
                EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
            }

            // Calls RealPlayAni with nulls, in pairs with the RealPlayAni call IntoInteract makes
            // when actionFur is set.
            if (!string.IsNullOrEmpty(_furnitureAnimation.actionFur))
            {
                _furniture.RealPlayAni(null, null);
            }

            Actor.ShowBubbleProgress(false);
            _furniture.StopFurEffect(false);
            switch (EventStepConfig.endCondition)
            {
                case eEndCondition.None:
                    EAction = eAction.End;
                    // A Failure set by a product survives; only otherwise does the step become
                    // Finish, and the point is released either way.
                    if (EActionCode != eActionCode.Failure)
                    {
                        EActionCode = eActionCode.Finish;
                    }

                    ReleasePoint();
                    break;
                // 交互步骤是否到达结束状态的条件
                case eEndCondition.NeedMsg:
                    // NeedMsg keeps the point reserved and waits in CheckEndCondition until
                    // EndStep releases it. This happens only if no product reported Failure.
                    if (EActionCode != eActionCode.Failure)
                    {
                        EAction = eAction.CheckEndCondition;
                    }

                    break;
            }

            // The staff side is told only when the step really finished, which happens only on the
            // None end condition without a failure.
            if (EActionCode == eActionCode.Finish)
            {
                if (EventStepConfig.staff == eNeedStaff.Need_Inqueue)
                {
                    EventCollection.PatientEndInteractWithStaffEvent.patientId = Actor.ConfigId;
                    EventCollection.PatientEndInteractWithStaffEvent.staffType = EventStepConfig.staffType;
                    EventEmitter.Emit(EventCollection.PatientEndInteractWithStaffEvent);
                }
            }
        }

        /// <summary>
        /// If the actor leaves the crazy state mid-interaction, the animation row is fetched again
        /// and the actor is re-placed and re-animated at the action pose. Furniture with actionFur
        /// also has its local transform set directly before the furniture animation restarts. Other
        /// states defer to the base handler.
        /// </summary>
        public override void OnExitCrazy()
        {
            if (EAction == eAction.Interact)
            {
                _furnitureAnimation = GetFurnitureAnimation(
                    Table<tFurniture>.FindItemByID(_furniture.ConfigId).furniture_id, _index,
                    EventStepConfig.interactType);
                var location = _furnitureAnimation.location_action;
                var rotation = _furnitureAnimation.rotation_action;
                Room.SetPersonPosAndRotationInRoom(Actor, _furniture, location, rotation);
                Actor.PlayAniGroup(_furnitureAnimation.actionRole);

                if (!string.IsNullOrEmpty(_furnitureAnimation.actionFur))
                {
                    Actor.GameObject.transform.localPosition = _furnitureAnimation.location_action;
                    Actor.GameObject.transform.localRotation = Quaternion.Euler(_furnitureAnimation.rotation_action);
                    _furniture.RealPlayAni(_furnitureAnimation.actionFur, Actor);
                }
            }
            else
            {
                base.OnExitCrazy();
            }
        }

        /// <summary>
        /// Outside completion, used to leave CheckEndCondition. It forces Finish and releases the
        /// point, even when a product had reported Failure.
        /// </summary>
        public void EndStep()
        {
            EAction = eAction.End;
            EActionCode = eActionCode.Finish;
            ReleasePoint();
        }

        private void ReleasePoint()
        {
            // The null check makes repeat calls harmless, since the first call clears _furniture.
            if (_furniture != null)
            {
                SetInteractPointStatus(_furniture, _index, FurInteractPointStates.Idle);
                _furniture = null;
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            // Leaving mid-interaction runs EndInteract, so the product is still applied and the
            // step still settles; otherwise only the reserved point is freed.
            if (EAction == eAction.Interact)
            {
                EndInteract();
            }
            else
            {
                if (_furniture != null)
                {
                    ReleasePoint();
                }
            }

            // Timer, staff flag and progress bar are reset on every exit, whichever branch ran.
            _timer = 0f;
            _getterStaff = false;
            Actor.ShowPrisonProgress(false);
        }

        protected override void OnFree()
        {
            // Drops the furniture and staff references so a freed action holds no scene objects.
            base.OnFree();
            _interactStaff = null;
            _furniture = null;
            _furniturePrefab = null;
        }
    }
}
