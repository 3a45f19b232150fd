/*
 * Runs idle wandering for an NPC: it picks a start point, walks there, waits a random time from
 * queueCd, and moves on, until the step's interactTime has passed. EventStepConfig.point_takeway
 * chooses where points come from. Mode 1 uses laps around one open RoomContainer region's idle
 * points. Modes 2 and 3 use random points in the room. Mode 4 uses the room's next idle point.
 * Modes 5 and 6 use one pass along a random wall or hole group in the prisoner's patient region,
 * adding Press at each point. Points are built lazily through IdlePoints, and OnEnter must call
 * GetRandomStart before GetNext, since it sets the indices GetNext advances. An optional looping
 * effect is spawned on arrival and replaced by an end effect when the actor leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// NPC待机行为:此处的待机表现的都是相互跟随
    /// 考虑到名称易于辨识 NPC待机事件改为IdleRegion,
    /// 避免和玩家本身负责的idle表现混淆 自定义：路线表现
    /// </summary>
    public class EntityAction_Idle : EntityAction
    {
        //目标点
        Vector3 _targetPos;
        /// <summary>
        /// Facing for the current point; for modes 4 to 6 it holds the point's euler angles.
        /// </summary>
        Vector3 _targetForward;
        //根下标
        int _rootIndex;
        //索引结束位置
        int _posEndIndex;
        //索引位置
        int _posIndex;
        /// <summary>
        /// Time spent waiting at the current point; compared against _endIdleTime.
        /// </summary>
        float _waitTime;
        float _endIdleTime;  //等待随机时间
        /// <summary>
        /// For mode 1 this marks that the lap has wrapped back to index 0; for modes 5 and 6 it
        /// marks that the current target is the last wall point.
        /// </summary>
        bool _finishFirstRound;//完成第一轮
        /// <summary>
        /// Keyed by region order for mode 1 and only key 0 for modes 5 and 6; null until IdlePoints
        /// builds it.
        /// </summary>
        Dictionary<int, Transform[]> _idlePoints;
        float _runningTimer;  //运行时间 用于中断事件
        Effect _effectRun; //播放特效

        #region override
        protected override void OnEnter(int param)
        {
            // The first wait length is rolled here and re-rolled after each wait in OnUpdate.
            _endIdleTime = GetRanTime();
            EAction = eAction.Move;
            _targetPos = GetRandomStart(out bool suc);
            if (suc)
            {
                Actor.MoveTo(_targetPos, EventStepConfig.go_way, EventStepConfig.moveAct, true);
            }
            else
            {
                EAction = eAction.End;
                EActionCode = eActionCode.Failure;
            }
        }

        public override eActionCode OnUpdate(float dt)
        {
            // A failed start stays failed; nothing is moved and no timer advances.
            if (EActionCode == eActionCode.Failure)
            {
                return EActionCode;
            }

            switch (EAction)
            {
                case eAction.Wait:
                    _waitTime += dt;
                    if (_waitTime > _endIdleTime)
                    {
                        _targetPos = GetNext();
                        Actor.MoveTo(_targetPos, EventStepConfig.go_way, EventStepConfig.moveAct, true);
                        EAction = eAction.Move;
                        _waitTime = 0;
                        _endIdleTime = GetRanTime();
                        // Only swaps in the end effect when a looping effect exists; the callback
                        // re-checks both because the effect loads later and the action may have
                        // been freed in between.
                        if (_effectRun != null && EventStepConfig.effectEnd != 0)
                        {
                            EffectT.CreateEffect(EventStepConfig.effectEnd, 0, LoaderMgr.Priority.EFFECT, true, true, false, true, (Effect x) =>
                            {
                                if (Actor != null && _effectRun != null)
                                {
                                    x.transform.position = _effectRun.transform.position;
                                    x.transform.rotation = _effectRun.transform.rotation;
                                    _effectRun.Free();
                                    _effectRun = null;
                                }
                                else
                                {
                                    x.Free();
                                }
                            });
                        }

                    }
                    break;
                case eAction.Move:
                    if (Actor.CheckReach(EventStepConfig.go_way, _targetPos))
                    {
                        EAction = eAction.Wait;
                        Actor.SetMoveEnable(false);
                        //特殊判断动作 站位排队的朝向=预设好朝向
                        if (EventStepConfig.faceTo == 1)
                        {
                            Actor.GameObject.transform.LookAt(_targetPos + _targetForward, Vector3.up);
                        }

                        // Each wall point adds a share of Press. Example: with 4 points the actor
                        // arrives at indices 0, 1, 2 and 3 for 0.25 each, which totals 1, and then
                        // gets the extra 1 at the last point.
                        if (EventStepConfig.point_takeway == 5 || EventStepConfig.point_takeway == 6)
                        {
                            (Actor as EntityPrison).AddPress(1f / IdlePoints[0].Length);
                            if (_finishFirstRound)
                            {
                                (Actor as EntityPrison).AddPress(1f);
                                //播墙壁面对背景方向                            
                                Actor.GameObject.transform.localEulerAngles = _targetForward;
                                // Arriving at the last wall point ends the action at once, before
                                // the running-time check below.
                                EAction = eAction.End;
                                return eActionCode.Finish;
                            }
                            else
                            {
                                //播静止 idle
                                Actor.PlayAniGroup(EventStepConfig.interactMove);
                            }

                        }
                        else
                        {
                            //播静止 idle
                            Actor.PlayAniGroup(EventStepConfig.interactMove);
                            //播静止挂载特效
                            if (EventStepConfig.effect != 0 && _effectRun == null)
                            {
                                EffectT.CreateEffect(EventStepConfig.effect, 0, LoaderMgr.Priority.EFFECT, true, false, false, false, (Effect x) =>
                                {
                                    if (Actor != null)
                                    {
                                        x.transform.position = Actor.GameObject.transform.position;
                                        x.transform.rotation = Actor.GameObject.transform.rotation;
                                        _effectRun = x;
                                    }
                                    else
                                    {
                                        x.Free();
                                    }
                                });
                            }
                        }
                    }
                    break;
            }
            // Counts every state, so the action ends after interactTime seconds even in the middle
            // of a walk or a wait.
            _runningTimer += dt;
            if (_runningTimer > EventStepConfig.interactTime)
            {//中断结束
                return eActionCode.Finish;
            }
            return eActionCode.Running;
        }

        #endregion    
        float GetRanTime()
        {
          // The wait length is a random pick from the configured queueCd values.
          return  EventStepConfig.queueCd.GetRandomElement();
        }

        /// <summary>
        /// Clears the walk state and frees any looping effect. Nulling _idlePoints makes the next
        /// use rebuild the points.
        /// </summary>
        protected override void OnFree()
        {
            _idlePoints = null;
            _targetPos = Vector3.zero;
            _rootIndex = 0;
            _posEndIndex = 0;
            _posIndex = 0;
            _waitTime = 0;
            _endIdleTime = 0;
            _finishFirstRound = false;
            _runningTimer = 0;
            if (_effectRun != null)
            {
                _effectRun.Free();
                _effectRun = null;
            }
            base.OnFree();
        }
        /// <summary>
        /// 设置站位点
        /// </summary>
        void SetIdlePoints()
        {
            var num = EventStepConfig.point_takeway; //取点方式
            switch (num)
            {
                case 1://mapRegion:排队围墙周围站位  
                    {
                        // Collects every region entity whose data is an Open RoomContainer; the
                        // dictionary keys are their positions in this list, 0 to n-1.
                        var regions = EntityManager.GetEntitiesByType(Entity.EntityType.Region);
                        List<EntityRegion> rooms = new List<EntityRegion>(8);
                        foreach (var i in regions)
                        {
                            var data = GamePlayer.GetModel<SceneModel>().GetRegionData(i.ConfigId);
                            if (data != null && data.RegionConfig().level == RegionType.RoomContainer
                            && data.state == BuildStates.Open)
                            {
                                rooms.Add(i as EntityRegion);
                            }
                        }
                        _idlePoints = new Dictionary<int, Transform[]>(8);
                        int index = 0;
                        foreach (var i in rooms)
                        {
                            _idlePoints.Add(index, i.RegionIdlePoints);
                            index++;
                        }
                    }
                    break;
                case 2://mapNpc: 站在房间内不同位置
                case 3://mapPrisonerLine: 院内跟随
                    // Modes 2 and 3 draw from the room directly, so only the missing room is
                    // reported and _idlePoints stays null.
                    if (Room is null)
                    {
                        ULogger.Error(ULogModule.None, $"查找房间失败tEventStepConfig.room_takeway{EventStepConfig.room_takeway}.room_type{EventStepConfig.room_type}");
                        return;
                    }
                    break;
                case 5: //左墙壁待机
                case 6:  //右墙壁待机
                    {
                        // Assumes the actor is an EntityPrison. Mode 5 reads the "Wall" child and
                        // mode 6 the "Hole" child of its patient region.
                        var patientRegion = EntityManager.GetEntityByConfigId((Actor as EntityPrison).PatientRegion);
                        var dir = EventStepConfig.point_takeway == 5 ? "Wall" : "Hole";
                        // Range over ints excludes the maximum. Example: three groups give r 0 to
                        // 2, so the path is like "Wall/g1".
                        var r = UnityEngine.Random.Range(0, patientRegion.GameObject.FindByPath(dir).transform.childCount);
                        var path = dir + "/g" + r.ToString();
                        var wall = patientRegion.GameObject.FindByPath(path);
                        var childCount = wall.transform.childCount;
                        _idlePoints = new Dictionary<int, Transform[]>(1);
                        _idlePoints.Add(0, new Transform[childCount]);
                        for (var i = 0; i < wall.transform.childCount; i++)
                        {
                            // The group's children are copied in hierarchy order, which is the
                            // order the actor visits them.
                            _idlePoints[0][i] = wall.transform.GetChild(i);
                        }

                    }
                    break;
                case 4://  room Follow:根据房间配置，墙壁待机 1：任何房间内，2：隔离室内
                    break;

            }
        }
        /// <summary>
        /// 待机站位点
        /// </summary>
        /// <value></value>
        public Dictionary<int, Transform[]> IdlePoints
        {
            get
            {
                // The build runs again on each access while _idlePoints is null, which is the case
                // for modes 2, 3 and 4.
                if (_idlePoints is null)
                {
                    SetIdlePoints();
                }
                return _idlePoints;
            }
            protected set
            {
                _idlePoints = value;
            }
        }
        /// <summary>
        /// 得到一个开始点
        /// </summary>
        /// <param name="suc"></param>
        /// <returns></returns>
        Vector3 GetRandomStart(out bool suc)
        {
            suc = true;
            var pickPosType = EventStepConfig.point_takeway; //取点方式
            switch (pickPosType)
            {
                case 1://mapRegion:排队围墙周围站位 
                    {
                        if (IdlePoints.Count == 0)
                        {
                            suc = false;
                            return Vector3.zero;
                        }
                        // Picks one region and one start slot at random.
                        _rootIndex = GameKits.Math.GetRandomUniqueNumbers(0, IdlePoints.Count - 1, 1)[0]; //跟随数一格之中
                        _posIndex = GameKits.Math.GetRandomUniqueNumbers(0, IdlePoints[_rootIndex].Length - 1, 1)[0];
                        // The lap ends on the slot just before the start, wrapping around.
                        // Example: 5 points starting at 3 ends at 2, and starting at 0 ends at 4.
                        _posEndIndex = _posIndex > 0 ? _posIndex - 1 : IdlePoints[_rootIndex].Length - 1; //来不及到达起始点 结束点就是前一位
                        _finishFirstRound = false;
                        return IdlePoints[_rootIndex][_posIndex].position;
                    }
                case 5:
                case 6:  //墙壁待机
                    {
                        _finishFirstRound = false;
                        _posIndex = 0;
                        // Modes 5 and 6 always begin at the first child of the chosen group.
                        _targetForward = IdlePoints[0][_posIndex].transform.localEulerAngles;
                        return IdlePoints[0][_posIndex].position;
                    }
                case 2: //mapNpc: 站房间内 站位点排队模式 
                    if (Room is null)
                    {
                        suc = false;
                        return Vector3.zero;
                    }
                    return Room.RoomIdlePoints.GetRandomPoint();
                case 3: //mapPrisonerLine: 站房间内 跟随模式
                    if (Room is null)
                    {
                        suc = false;
                        return Vector3.zero;
                    }
                    return Room.RoomFollowPoints.GetRandomPoint();
                case 4://墙壁待机模式
                    {
                        if (Room is null)
                        {
                            suc = false;
                            return Vector3.zero;
                        }
                        // Also fills _targetForward with the point's facing.
                        return Room.RoomIdlePoints.GetNextPoint(out _targetForward);

                    }
            }
            // Any point_takeway value not listed fails the start.
            suc = false;
            return Vector3.zero;
        }
        /// <summary>
        /// 得到下一个移动目标点
        /// </summary>
        /// <returns></returns>
        Vector3 GetNext()
        {
            var num = EventStepConfig.point_takeway; //取点方式
            switch (num)
            {
                case 1://mapRegion:排队围墙周围站位    
                    {
                        //next
                        if (!_finishFirstRound)
                        {
                            // Example with 5 points, start 3 and end 2: 3 to 4, then wrap to 0 and
                            // mark the round, then 1 and 2. At 2 a fresh start is drawn.
                            if (_posIndex < IdlePoints[_rootIndex].Length - 1)
                            {
                                _posIndex++;
                            }
                            else
                            {
                                if (_posIndex != _posEndIndex)
                                {
                                    _posIndex = _posIndex == 0 ? _posIndex + 1 : 0;
                                    _finishFirstRound = true;
                                }
                                else
                                {
                                    // Here the start was 0, so the lap already ends on the last
                                    // slot; the same point is returned once more and the next call
                                    // draws a new start.
                                    _finishFirstRound = true;
                                }
                            }
                        }
                        else
                        {
                            if (_posIndex < _posEndIndex)
                            {
                                _posIndex++;
                            }
                            else
                            {
                                // Points are rebuilt only when more usable regions are open than
                                // are currently stored; either way a new random start begins the
                                // next lap.
                                if (HasNewRegion())
                                {
                                    SetIdlePoints();
                                    return GetRandomStart(out _);
                                }
                                else
                                {
                                    return GetRandomStart(out _);
                                }
                            }
                        }
                        return IdlePoints[_rootIndex][_posIndex].position;
                    }
                case 2: //mapNpc: 站房间内 站位点排队模式 
                    return Room.RoomIdlePoints.GetRandomPoint();

                case 3: //mapPrisonerLine: 站房间内 跟随模式
                    return Room.RoomFollowPoints.GetRandomPoint();
                case 5: //左墙壁待机 
                case 6: //右墙壁待机
                    {
                        _posIndex++;
                        // The actor moving past the last point returns zero. This is normally not
                        // reached, since arrival at the last point ends the action first.
                        if (_posIndex >= IdlePoints[0].Length)
                        {
                            return Vector3.zero;
                        }
                        else
                        {
                            // Flags the final point so the Move state ends the action on arrival
                            // there.
                            if (_posIndex + 1 >= IdlePoints[0].Length)
                            {
                                _finishFirstRound = true;
                            }
                        }
                        _targetForward = IdlePoints[0][_posIndex].transform.localEulerAngles;
                        return IdlePoints[0][_posIndex].position;
                    }
                case 4://墙壁待机模式
                    // Mode 4 gives no further points, so later walks head to the origin.
                    return Vector3.zero;
            }
            return Vector3.zero;
        }

        bool HasNewRegion()
        {
            //检查是否增加新地块,清空数据，重新获取站位
            int actusize = 0;
            // Counts open RoomContainer regions whose entity has at least one idle point. The
            // stored count includes regions without points, so only real growth triggers a
            // rebuild.
            foreach (var i in GamePlayer.GetModel<SceneModel>().CurSceneData.regions)
            {
                if (i.Value.RegionConfig().level == RegionType.RoomContainer && i.Value.state == BuildStates.Open)
                {
                    var entity = EntityManager.GetEntityByConfigId(i.Key) as EntityRegion;
                    if (entity.RegionIdlePoints != null && entity.RegionIdlePoints.Length > 0)
                    {
                        actusize++;
                    }
                }
            }
            if (actusize > IdlePoints.Count)
            {
                return true;
            }
            return false;
        }
    }
}
