/*
 * Decides when a configured alarm should fire and tracks the patients caught up in each fired
 * alarm. AlarmTrigger keeps per-trigger state across calls: whether it is inside one of the
 * configured time windows, the time of the last call, and the time built up since the last hit.
 * Hit must be called over and over with a rising time value. AlarmEvent holds a pooled list of
 * EntityPrison, starts the alarm on each one, and drops entities as they finish.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class AlarmTrigger
    {
        public tAlarm config;
        private bool _inTimeArea = false;      //是否曾经达到过触发时间段
        private long _lastTime = 0;            //上次计算的时间
        private long _nextCheckTimer = 0;      //时间段内距离下一次检查时间
        public AlarmTrigger(tAlarm c)
        {
            config = c;
        }

        /// <summary>
        /// Entering a window fires at once only when isImmediatelyCheck is set. After that, elapsed
        /// time builds up. For example, with conditionFrequency 10 and calls at 0, 4, 8 and 12, the
        /// count reaches 12 at the fourth call, which returns true and keeps 2 for the next round.
        /// </summary>
        public  bool Hit(long curTime)
        {
            bool val = false;
            int timeLeft = 0;
            if (InTimeArea(curTime, ref timeLeft))
            {
                if (!_inTimeArea)  //第一次达到触发区间
                {
                    _inTimeArea = true;   
                    _lastTime = curTime;
                    _nextCheckTimer = 0;
                    if (config.isImmediatelyCheck)
                    {
                        val = true;
                    }
                }
                else//已经曾经达到过
                {
                    _nextCheckTimer += curTime - _lastTime;
                    _lastTime = curTime;
                    if (_nextCheckTimer >= config.conditionFrequency)
                    {
                        val = true;
                        _nextCheckTimer -= config.conditionFrequency;   //剩余的多出来时间，下次检查继续可以使用
                    }
                }
            }
            else //没有达到触发时间段
            {
                // Leaving the window clears the flag, so the next entry counts as a first arrival
                // again and the built-up time restarts at zero.
                _inTimeArea = false;
            }
            return val;
        }

        /// <summary>
        /// Both window bounds are inclusive, and the first window that matches wins. On a match,
        /// the start of that window is written into timeleft.
        /// </summary>
        private bool InTimeArea(long curTime, ref int timeleft)
        {
            foreach (var item in config.GetConditionTimeArea())
            {
                if (curTime >= item[0] && curTime <= item[1])
                {
                    timeleft = item[0];
                    return true;
                }
            }
            return false;
        }
    }

    public class AlarmEvent
    {
        public uint eventIndexId;     //唯一标识
        public CapList<EntityPrison> entities;      //触发对象
        public tAlarm alarm;                        //报警配置
        public AlarmEvent(uint id, CapList<EntityPrison> ps, tAlarm alarm)
        {
            this.eventIndexId = id;
            this.entities = ps;
            this.alarm = alarm;
        }

        public void Clear()
        {
            // The list goes back to the pool, but entities still points at it, so Start or
            // PrisonFinish must not be called after Clear.
            CapacitiblePool<CapList<EntityPrison>>.Free(this.entities);
            alarm = null;
        }

        public void Start()
        {
            foreach (var item in entities)
            {
                item.StartAlarm(alarm, eventIndexId);
            }
        }

        /// <summary>
        /// Returns true once the last entity is removed. It also returns true when the list was
        /// already empty, or when the given entity was not in it but the list is empty.
        /// </summary>
        public bool PrisonFinish(EntityPrison entityPrison)
        {
            entities.Remove(entityPrison);
            if (entities.Count <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
