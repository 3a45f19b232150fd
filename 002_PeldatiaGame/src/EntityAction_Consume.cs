/*
 * Runs a single consume-style step in a room: the actor walks to the room's target point, plays an
 * interaction animation for a set time, and then applies the result chosen by
 * EventStepConfig.product. OnEnter fails the action at once when there is no room. OnUpdate moves
 * through Wait (pick a point and start walking), Move (wait for arrival, start the animation and,
 * for SubRoomItem, show projected attribute bars) and Interact (count the time, then settle the
 * result). Results cover eating a room item for attribute gains, adding to a room's stock, taking
 * items into the actor's bag, dropping a staff member's bag into the room, using the actor's own
 * item, and carrying items to another room of a given type. Any failure sets EActionCode to
 * Failure; otherwise it is Finish once the interaction time has elapsed.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;
using System;
using System.Collections.Generic;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// 消耗相关操作-单口
    /// 前往房间
    /// 播放动作
    /// 消耗物品
    /// </summary>
    public class EntityAction_Consume : EntityAction
    {
        Vector3 _movePos;
        float _timer;
        float _interactTime;
        protected override void OnEnter(int param)
        {
            // Reset because OnExit does not clear _timer; Interact counts up from it.
            _timer = 0;
            EAction = eAction.Wait;
            // With no room there is nothing to walk to, so the action ends as failed before any
            // state runs.
            if (Room == null)
            {
                EAction = eAction.End;
                EActionCode = eActionCode.Failure;
                return;
            }
        }
        public override eActionCode OnUpdate(float dt)
        {
            switch (EAction)
            {
                case eAction.Wait:
                    // Zero is the fallback when the target type is not a room; the actor is still
                    // sent there and the error is only logged.
                    _movePos = Vector3.zero;
                    if (EventStepConfig.target_type == eTargetType.Room)
                    {
                        _movePos = GetTargetPos(out _, out _);
                    }
                    else
                    {
                        ULogger.Error(ULogModule.None, $"消耗交互不支持的目标类型:{EventStepConfig.target_type},主体应该是房间");

                    }

                    // The walk always uses MoveType.Walk, while arrival below is checked with
                    // EventStepConfig.go_way.
                    Actor.MoveTo(_movePos, MoveType.Walk, EventStepConfig.moveAct, true);
                    EAction = eAction.Move;
                    break;
                case eAction.Move:

                    if (Actor.CheckReach(EventStepConfig.go_way, _movePos))
                    {
                        Actor.SetMoveEnable(false);
                        EAction = eAction.Interact;
                        // Read once on arrival and reused both to size the progress bars and to
                        // end Interact.
                        _interactTime = GetInteractTime();
                        Actor.PlayAniGroup(EventStepConfig.interactMove);
                        //展示进度条
                        if (EventStepConfig.product == eProduct.SubRoomItem)
                        {
                            var roomModel = GamePlayer.GetModel<RoomModel>();
                            // Bars are shown only if the room still holds an item at arrival. The
                            // item is actually consumed later, when Interact finishes, and the
                            // stock is checked again then.
                            if (roomModel.GetRoomAllItem(Room.ConfigId) > 0)
                            {
                                var item = Table<tItem>.FindItemByID(roomModel.GetRoomItemId(Room.ConfigId));
                                var barInfos = new List<(Attributes att, float targetValue, float curValue, float targetpress)>();

                                var sceneModel = GamePlayer.GetModel<SceneModel>();
                                var roomData = sceneModel.GetRoomDataByType(item.productRoom);
                                var attadd = new Dictionary<Attributes, long>();
                                // Effects come only from items whose producing room exists and is
                                // Open. Otherwise attadd stays empty and no bars appear. Each
                                // entry of GetStatus is read as a pair: attribute id, then base
                                // amount.
                                if (roomData is not null && roomData.state == BuildStates.Open)
                                {
                                    foreach (var i in item.GetStatus())
                                    {
                                        var att = (Attributes)i[0];
                                        var sceneattadd = sceneModel.GetAttributeInRoom(roomData, att);
                                        // TryAdd followed by += lets repeated entries for the same
                                        // attribute add up instead of overwriting one another.
                                        attadd.TryAdd(att, 0);
                                        attadd[att] += sceneattadd + i[1];
                                    }
                                }

                                foreach (var kv in attadd)
                                {
                                    var att = kv.Key;
                                    var amount = (float)kv.Value;
                                    if (Actor.HasProperty(att))
                                    {
                                        var curPress = Actor.GetProperty(att);
                                        // current is the current amount and nTotalValue the cap; both
                                        // fractions are clamped to 0..1. For example 40/100 rising
                                        // by 30 goes from 0.4 to 0.7.
                                        var curPress2 = Math.Clamp(curPress.current / (float)curPress.nTotalValue, 0, 1);
                                        var targetPress = Math.Clamp((curPress.current + amount) / curPress.nTotalValue, 0, 1);
                                        // The per-tick bar step is the fraction gap spread over
                                        // the interaction time and scaled by 0.02. Example: from
                                        // 0.4 to 0.7 over 3 s gives 0.3 / 3 * 0.02 = 0.002.
                                        var speed = (targetPress - curPress2) / _interactTime * 0.02f;
                                        // The step is stored in the tuple's second slot, named
                                        // targetValue, followed by the current and target
                                        // fractions.
                                        barInfos.Add(new(att, speed, curPress2, targetPress));
                                    }
                                }
                                if (barInfos.Count > 0)
                                {
                                    Actor.ShowPrisonProgress(true, _interactTime, barInfos);
                                }
                            }

                        }
                    }
                    break;
                case eAction.Interact:

                    _timer += dt;
                    if (EventStepConfig.bar_on == 1)
                    {
                        Actor.RefreshBubbleProgress(_interactTime, _timer);
                    }
                    // Strictly greater than, so the result is settled on the first frame after the
                    // full interaction time. Finish is set first and individual products downgrade
                    // it to Failure.
                    if (_timer > _interactTime)
                    {
                        EActionCode = eActionCode.Finish;
                        switch (EventStepConfig.product)
                        {
                            case eProduct.SubRoomItem:  //扣除室内的物品,并反馈效果
                                {
                                    var roomModel = GamePlayer.GetModel<RoomModel>();
                                    // The stock is checked again because the room may have been
                                    // emptied while this actor was playing its animation.
                                    if (roomModel.GetRoomAllItem(Room.ConfigId) > 0)
                                    {
                                        var itemId = roomModel.GetRoomItemId(Room.ConfigId);
                                        var item = Table<tItem>.FindItemByID(itemId);
                                        // Removes one unit of the room's item before its effects
                                        // are applied.
                                        roomModel.ChangeProductNum(Room.ConfigId, itemId, false, -1);
                                        //计算效果值
                                        var sceneModel = GamePlayer.GetModel<SceneModel>();
                                        var roomData = sceneModel.GetRoomDataByType(item.productRoom);
                                        var attadd = new Dictionary<Attributes, long>();
                                        if (roomData is not null && roomData.state == BuildStates.Open)
                                        {
                                            foreach (var i in item.GetStatus())
                                            {
                                                var att = (Attributes)i[0];
                                                var sceneattadd = sceneModel.GetAttributeInRoom(roomData, att); //计算场景加成                                              
                                                attadd.TryAdd(att, 0);
                                                attadd[att] += sceneattadd + i[1];
                                            }
                                        }

                                        foreach (var kv in attadd)
                                        {
                                            if (Actor.HasProperty(kv.Key))
                                            {
                                                // Attributes the actor lacks are skipped here, but
                                                // the tips bubble below still lists every entry in
                                                // attadd.
                                                Actor.SetProperty(kv.Key, kv.Value);
                                            }
                                        }
                                        Actor.ShowTipsBubble(attadd);
                                        Actor.ShowPrisonProgress(false);
                                        // consumResult must hold at least two entries: index 0 is
                                        // shown on success and index 1 on failure.
                                        if (EventStepConfig.consumResult is not null && EventStepConfig.consumResult.Length >= 2)
                                        {
                                            Actor.ShowActionResult(EventStepConfig.consumResult[0]);
                                        }

                                        if (EventStepConfig.effect != 0)
                                        {
                                            var attach = Actor.GameObject.transform;
                                            // The effect is parented to the actor's transform in
                                            // the load callback, so it follows the actor once it
                                            // has loaded.
                                            EffectT.CreateEffect(EventStepConfig.effect, 0, LoaderMgr.Priority.EFFECT, true, true, false, true, (Effect x) =>
                                            {
                                                x.transform.Attach(attach);
                                            });
                                        }
                                    }
                                    else
                                    {
                                        EActionCode = eActionCode.Failure;
                                        //失败原因展示
                                        if (EventStepConfig.consumResult is not null && EventStepConfig.consumResult.Length >= 2)
                                        {
                                            Actor.ShowActionResult(EventStepConfig.consumResult[1]);
                                        }
                                    }
                                }
                                break;
                            case eProduct.AddRoomItem:
                                {
                                    var sceneData2 = GamePlayer.GetModel<SceneModel>();
                                    // Adds one unit of the room's own product item to its stock.
                                    var itemId = sceneData2.GetRoomData(Room.ConfigId).productItemId; //生产房要先扣除
                                    GamePlayer.GetModel<RoomModel>().ChangeProductNum(Room.ConfigId, itemId, false, 1);

                                }
                                break;
                            case eProduct.GetRoomItem: //从室内拿道具
                                {
                                    // Tells the room model whether the taker is a prisoner; the
                                    // amount requested is the actor type's product_take.
                                    var takeFromPrison = Actor is EntityPrison;
                                    var roomModel = GamePlayer.GetModel<RoomModel>();
                                    var take = roomModel.PullRoomItem(Room.ConfigId, takeFromPrison, Actor.TCharacterType.product_take); //拿走道具                                    
                                    if (take.amount == 0)
                                    {
                                        EActionCode = eActionCode.Failure;
                                    }
                                    else
                                    {
                                        // The last flag is true for any non-zero takeAmount in the
                                        // step config.
                                        Actor.PullRoomItem(Room.ConfigId, take.itemId, take.amount, EventStepConfig.takeAmount == 0 ? false : true);
                                    }
                                }
                                break;
                            case eProduct.SetRoomItem:// 放道具到房间
                                {
                                    if (Actor is EntityStaff staff)
                                    {
                                        // Moves the staff's whole bag stack into the room and then
                                        // clears the bag with zero id and amount.
                                        GamePlayer.GetModel<RoomModel>().ChangeProductNum(Room.ConfigId, staff.ItemIdInBag, false, staff.ItemInBag);
                                        staff.PullRoomItem(0, 0, 0);
                                    }
                                    else
                                    {
                                        ULogger.Error(ULogModule.None, "非员工类型不可以将道具放到房间，检查配表");
                                    }

                                }

                                break;
                            case eProduct.UseSelfItem:   //使用自带物品
                                {
                                    //计算效果值
                                    var item = Table<tItem>.FindItemByID(Actor.ItemIdInBag);
                                    var attadd = new Dictionary<Attributes, long>();
                                    foreach (var i in item.GetStatus())
                                    {
                                        var att = (Attributes)i[0];
                                        if (Actor.HasProperty(att))
                                        {
                                            Actor.SetProperty(att, i[1]);
                                            ///记录效果 供其他特殊事件调用
                                            attadd.TryAdd(att, 0);
                                            attadd[att] += i[1];
                                        }
                                    }
                                    Actor.ShowTipsBubble(attadd);
                                    // Empties the bag after use, the same way as SetRoomItem.
                                    Actor.PullRoomItem(0, 0, 0);
                                }
                                break;
                            case eProduct.MoveItemTo: //搬东西
                                {
                                    var takeFromPrison = Actor is EntityPrison;
                                    var roomModel = GamePlayer.GetModel<RoomModel>();
                                    // The destination rules come from the step config's first
                                    // way_over entry; only room_takeway 8, rooms by type, is
                                    // handled.
                                    var eventStep = Table<tEventStep>.FindItemByID(EventStepConfig.way_over[0]);
                                    List<EntityRoom> targetRooms = null;
                                    if (eventStep.room_takeway == 8)
                                    {
                                        targetRooms = EntityManager.GetEntitysRoomByType(eventStep.room_type);
                                    }
                                    else
                                    {
                                        ULogger.Error(ULogModule.None, $"不支持的搬家方式{eventStep.room_takeway}");
                                    }
                                    EntityRoom target = null;
                                    if (targetRooms is not null)
                                    {//目标房室是否存在
                                        foreach (var i in targetRooms)
                                        {
                                            // Picks the first Open room whose reserved count is
                                            // below its maximum; the room list order decides which
                                            // room wins.
                                            if (i.RoomData.state == BuildStates.Open && roomModel.GetRoomPreItemNum(i.ConfigId) < roomModel.GetRoomItemMax(i.ConfigId))
                                            {
                                                target = i;
                                                break;
                                            }
                                        }
                                    }

                                    if (target is null)
                                    {//目标房室不存在
                                        EActionCode = eActionCode.Failure;
                                        // This break leaves only the inner product switch; the
                                        // outer case then breaks as well, leaving Failure set.
                                        break;
                                    }
                                    //尝试拿取列宝物品

                                    var curCount = roomModel.GetRoomItemMax(target.ConfigId) - roomModel.GetRoomPreItemNum(target.ConfigId);  //实际存储量
                                    // Takes no more than the destination can still hold. Example:
                                    // product_take 5, max 10 and 8 reserved gives min(5, 2) = 2.
                                    var size = Mathf.Min(Actor.TCharacterType.product_take, curCount);
                                    var take = roomModel.PullRoomItem(Room.ConfigId, takeFromPrison, size);
                                    if (take.amount == 0)
                                    {
                                        EActionCode = eActionCode.Failure;
                                        break;
                                    }
                                    // Reserves the amount in the destination so other carriers see
                                    // the reduced space before this actor arrives.
                                    roomModel.PreAddRoomItem(target.ConfigId, take.itemId, take.amount);
                                    // Passes the destination's config id so the carried item knows
                                    // where it is going.
                                    Actor.PullRoomItem(Room.ConfigId, take.itemId, take.amount, EventStepConfig.takeAmount == 0 ? false : true, target.ConfigId);
                                }
                                break;
                            default:
                                ULogger.Error(ULogModule.None, $"未实现的交互结果类型 ,步骤id {EventStepConfig.id}");
                                break;
                        }
                    }
                    break;
            }
            return base.OnUpdate(dt);
        }
        protected override void OnExit()
        {
            base.OnExit();
        }
    }
}
