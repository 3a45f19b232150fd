/*
 * Keeps the time behaviors of the current scene in a rotating queue and picks the one that applies
 * now. Init asks the player's SceneModel for the current scene id and passes it to
 * InitTimeBehavior. That method enqueues every shown table row of the scene, sorts the ids by
 * start second, then scans for a patient behavior whose window holds the current game time and
 * stores it in currTimeBehavior. AutoRefillQueue backs the queue with a list whose Dequeue moves
 * the head to the back, so ids cycle and are never lost.
 */
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Peldatia.Game
{
    public class HomePageModel : Model
    {
        /// <summary>
        /// Ids of tTimeBehavior rows, ordered by start second once InitTimeBehavior has run.
        /// </summary>
        public AutoRefillQueue<uint> timeBehaviorQueue = new AutoRefillQueue<uint>();
        /// <summary>
        /// Null until a patient row is found in its window; when no window matches later, it is not
        /// cleared and keeps the last row found.
        /// </summary>
        public Tables.tTimeBehavior currTimeBehavior; //-- Current Time Behavior -- 

        public HomePageModel(GamePlayer player) : base(player)
        {
        }

        public override void Init()
        {
            base.Init();
            var model = player.GetModel(typeof(SceneModel)) as SceneModel;
            InitTimeBehavior(model.CurSceneData.sceneId);
        }

        public void EnqueueTimeBehavior(uint id)
        {
            timeBehaviorQueue.Enqueue(id);
        }

        public void DequeueTimeBehavior()
        {
            timeBehaviorQueue.Dequeue();
        }

        /// <summary>
        /// Ids are appended to whatever the queue already holds, so a second call for the same
        /// scene adds each id again.
        /// </summary>
        public void InitTimeBehavior(uint sceneId)
        {
            foreach (var time in Table<Tables.tTimeBehavior>.TableValues)
            {
                if (time.scene == sceneId && time.isShow)
                {
                    timeBehaviorQueue.Enqueue(time.id);
                }
            }
            SortTimeBehavior();
            GetPrisonCurrBehavior();
        }

        //-- 获取 当前监狱 行为 -- 
        private  void GetPrisonCurrBehavior()
        {
            // Every entry is checked with no early exit, so when several patient windows hold the
            // current time the last in sorted order wins; e.g. windows [0,600) and [300,900) at
            // second 400 pick the second.
            for (int i = 0; i < timeBehaviorQueue.Count; i++)
            {
                if (TimeBehaviorInTime(i))
                {
                    var t = Table<Tables.tTimeBehavior>.FindItemByID(timeBehaviorQueue.Get(i));
                    if (t.npc == eCharacterType.Patient)
                    {
                        if (currTimeBehavior == null || currTimeBehavior.id != t.id)
                        {
                            currTimeBehavior = t;
                        }
                    }
                }
            }
        }

        public void SortTimeBehavior()
        {
            // Sorts the live backing list in place by each row's time[0]; List.Sort is not stable,
            // so rows with equal start seconds may change relative order.
            timeBehaviorQueue.GetAll().Sort((x, y) => {
                var a = Table<Tables.tTimeBehavior>.FindItemByID(x);
                var b = Table<Tables.tTimeBehavior>.FindItemByID(y);
                if (a.time[0] < b.time[0])
                {
                    return -1;
                }
                else if (a.time[0] > b.time[0])
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
        }

        /// <summary>
        /// Half-open window test on the head id: true when time[0] &lt;= now &lt; time[1]; e.g.
        /// window [3600,7200) matches 3600 but not 7200.
        /// </summary>
        public bool TimeBehaviorPeekInTime()
        {
            var item = Table<Tables.tTimeBehavior>.FindItemByID(timeBehaviorQueue.Peek());
            var time = GameTimerManager.Instance.GetGameTimeInSeconds();
            return item.time[0] <= time && time < item.time[1];
        }

        /// <summary>
        /// An int argument binds to this overload and is treated as a queue position, while a uint
        /// binds to the table-id overload below.
        /// </summary>
        public bool TimeBehaviorInTime(int index)
        {
            var item = Table<Tables.tTimeBehavior>.FindItemByID(timeBehaviorQueue.Get(index));
            var time = GameTimerManager.Instance.GetGameTimeInSeconds();
            return item.time[0] <= time && time < item.time[1];
        }

        public bool TimeBehaviorInTime(uint id)
        {
            var item = Table<Tables.tTimeBehavior>.FindItemByID(id);
            var time = GameTimerManager.Instance.GetGameTimeInSeconds();
            return item.time[0] <= time && time < item.time[1];
        }

        public void CheckCurrTimeBehavior()
        {
            GetPrisonCurrBehavior();
        }
    }

    public class AutoRefillQueue<T>
    {
        private List<T> _items = new List<T>();

        public void Enqueue(T item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// On an empty list this only logs; the following _items[0] then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T Dequeue()
        {
            if (_items.Count == 0)
            {
                ULogger.DbgWithColor(ULogModule.None, Color.red, "Cannot dequeue from an empty queue.");
            }
            // The head is re-added at the tail, so Count never shrinks; with [5,8,9] Dequeue
            // returns 5 and leaves [8,9,5].
            T item = _items[0];
            _items.RemoveAt(0);
            _items.Add(item);
            return item;
        }

        public T Peek()
        {
            if (_items.Count == 0)
            {
                ULogger.DbgWithColor(ULogModule.None, Color.red, "Cannot peek an empty queue.");
            }
            return _items[0];
        }

        public T Get(int index)
        {
            return _items[index];
        }

        /// <summary>
        /// Hands out the list itself rather than a copy, which is how SortTimeBehavior reorders the
        /// queue.
        /// </summary>
        public List<T> GetAll()
        {
            return _items;
        }

        public int Count => _items.Count;
    }
}
