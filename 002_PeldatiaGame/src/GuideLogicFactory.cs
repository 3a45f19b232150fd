/*
 * Runs a guide group as a chain of asynchronous steps. Each guide logic id in the table row
 * becomes a task. Once its prefab pool is ready, the task takes a pooled logic object of the class
 * mapped from the row's function kind, binds a pooled GameObject to it and starts it. The task
 * list goes to AsyncHelper.Waterfall, whose final callback clears saved progress on success,
 * reports to the caller and may re-lock input. Shared static state holds the per-class object
 * pools, the running step of each group (which BreakGroup uses) and a count of running steps that
 * pause the game.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using Peldatia.Base;

namespace Peldatia.Game
{
	public class GuideLogicFactory
	{
		/// <summary>
		/// {0} takes the logic class's type name, so GuideLogic_SceneCg resolves to
		/// UI/Unit/Guide/GuideLogic_SceneCg.prefab.
		/// </summary>
		private const string _guidePrefabPathFormat = "UI/Unit/Guide/{0}.prefab";		

		/// <summary>
		/// Resolved once, when the class is first initialised, from the main player's models.
		/// </summary>
		private static GuideModel GuideModel { get; } = GamePlayer.MainPlayer.GetModel(typeof(GuideModel)) as GuideModel;
		private static Dictionary<GuideFunc, Type> GuideLogicFuncTypes { get; } = null;
		/// <summary>
		/// One stack of reusable instances per concrete logic class; the three GuideFunc values
		/// mapped to GuideLogic_UIClikDrag share a single pool.
		/// </summary>
		private static Dictionary<Type, Stack<GuideLogic_Base>> GuideLogicPools { get; } = new Dictionary<Type, Stack<GuideLogic_Base>>(8);
		/// <summary>
		/// Keyed by guide group id and holding the step currently running, so BreakGroup can stop
		/// it; at most one entry per group.
		/// </summary>
		private static Dictionary<uint, GuideLogic_Base> GroupRunningLogics { get; } = new Dictionary<uint, GuideLogic_Base>(8);


		static GuideLogicFactory()
		{
			// A funcType with no entry here makes the dictionary lookups in RunGuideGroup,
			// RunGuideLogic and FreeGuideLogic throw KeyNotFoundException.
			GuideLogicFuncTypes = new Dictionary<GuideFunc, Type>
			{
				[GuideFunc.UIComponentClik] = typeof(GuideLogic_UIClikDrag),
				[GuideFunc.UIComponentDrag] = typeof(GuideLogic_UIClikDrag),
				[GuideFunc.SceneClick] = typeof(GuideLogic_SceneClick),
				[GuideFunc.FreeSelect] = typeof(GuideLogic_FreeSelect),
				[GuideFunc.SceneCg] = typeof(GuideLogic_SceneCg),
				[GuideFunc.UITalk] = typeof(GuideLogic_UITalk),
				[GuideFunc.UILongPress] = typeof(GuideLogic_UIClikDrag),
				[GuideFunc.Follow] = typeof(GuideLogic_Follow),
			};
		}

		public static void RunGuideGroup(GuideGroupEventRecord eventRecord, Action<uint, int> onGuideGroupFinishCallback)
		{
			var taskList = CapacitiblePool<CapList<Action<Action<int>>>>.Alloc(eventRecord.TableData.guides.Length);

			int startIndex = 0;
			// The stored record is the index of the last step that succeeded, so a restartable
			// group resumes after it: record 2 gives startIndex 3. Without a record, or when
			// breakRestartType is not 1, startIndex stays 0.
			if (eventRecord.TableData.breakRestartType == 1 && GuideModel.GuideData.runningGuideLogicRecord.TryGetValue(eventRecord.TableData.id, out startIndex))
				startIndex++;

			for (int i = startIndex; i < eventRecord.TableData.guides.Length; i++)
			{
				// Per-iteration copy, so each closure keeps its own step index.
				int logicIndex = i;
				taskList.Add(cb =>
				{
					// 检查是否已领取.
					if (GuideModel.GuideData.finishedGuideGroupIds.Contains(eventRecord.TableData.id))
					{
						cb.Invoke((int)eGuideRetCode.AlreadyDone);
						return;
					}
					var guideLogic = Table<tGuideLogic>.FindItemByID(eventRecord.TableData.guides[logicIndex]);
					// The counter tracks running steps that pause the game; play is paused when it
					// reaches 1 and resumed when it drops back to 0.
					if (guideLogic.pauseGame)
						_pauseLogicCount++;
					if (_pauseLogicCount == 1)
						PauseGame(true);

					var prefabPath = GetGuidePrefabPath(GuideLogicFuncTypes[guideLogic.funcType]);
					Action<int> onPoolReady = (code) =>
					{
						GameAnalytics.NewBusinessEvent("guide", $"{{\"guide_desc\":\"{guideLogic.description}\",\"guide_id\":{guideLogic.id},\"guide_on\":\"开始\",\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
						// RunGuideLogic returns null if the mapped class cannot be instantiated as
						// GuideLogic_Base.
						GroupRunningLogics[eventRecord.TableData.id] = RunGuideLogic(eventRecord, guideLogic, (logicRetCode) =>
						{
							GroupRunningLogics.Remove(eventRecord.TableData.id);
							if (logicRetCode == (int)eGuideRetCode.Success)
							{
								GameAnalytics.NewBusinessEvent("guide", $"{{\"guide_desc\":\"{guideLogic.description}\",\"guide_id\":{guideLogic.id},\"guide_on\":\"正常完成\",\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
								// On success this step's index is saved, so a group with
								// breakRestartType 1 resumes after it next time.
								GuideModel.GuideData.SetRuningGuideLogicRecord(eventRecord.TableData.id, logicIndex);
							}
							if (guideLogic.pauseGame)
								_pauseLogicCount--;
							if (_pauseLogicCount == 0)
								PauseGame(false);

							cb.Invoke(logicRetCode);
						});
						// Input is unlocked once the first step run for the group starts running.
						if (logicIndex == startIndex)
							UIManager.UnlockInput("guide");
					};
					// With the prefab pool already initialised the step starts at once with code
					// 0; otherwise the pool is created with 2 objects and the step starts from its
					// load callback.
					if (GameObjectPool.PoolIsInit(prefabPath))
					{
						onPoolReady(0);
						return;
					}
					GameObjectPool.InitPool(prefabPath, 2, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Priority.UI, LoaderMgr.Channel.UI, callback: onPoolReady);
				});
			}			

			AsyncHelper.Waterfall(taskList, (code) =>
			{
				if (code == (int)eGuideRetCode.Success)
				{
					// The whole group succeeded, so the resume record for it is removed.
					GuideModel.GuideData.RemoveRunningGuideLogicRecord(eventRecord.TableData.id, true);
				}

				onGuideGroupFinishCallback.Invoke(eventRecord.TableData.id, code);
				// Input is locked again after the caller has been told the group finished.
				if (eventRecord.TableData.lockOnFinish)
				{
					UIManager.LockInput("guide", false);
				}
			});
		}
        static uint _pauseLogicCount = 0;
        /// <summary>
        /// Speed 0 together with pausing every system freezes play; speed 1 and unpausing restore
        /// it.
        /// </summary>
        private static void PauseGame(bool pause)
		{
			if (pause)
			{
				GameTimerManager.Instance.SetSpeed(0);
				ControllerManager.PauseAllSystem(true);
			}
			else
			{
				GameTimerManager.Instance.SetSpeed(1);
				ControllerManager.PauseAllSystem(false);
			}
		}

		/// <summary>
		/// Does nothing if the group has no running step; otherwise stops that step and forgets it.
		/// </summary>
		public static void BreakGroup(uint gid)
		{
			if (!GroupRunningLogics.TryGetValue(gid, out var logic))
				return;
			logic.BreakLogic();
			GroupRunningLogics.Remove(gid);
		}

		/// <summary>
		/// Reuses a pooled instance or creates one. It then sets the data, allocates the GameObject
		/// from the pool at the class's prefab path, binds components and initialises them, in that
		/// order. Initialising can already finish the step, as GuideLogic_UITalk does when its
		/// event is incomplete.
		/// </summary>
		private static GuideLogic_Base RunGuideLogic(GuideGroupEventRecord eventRecord, tGuideLogic logic, Action<int> onGuideLogicFinish)
		{
			GuideLogic_Base guideLogic = null;
			var logicType = GuideLogicFuncTypes[logic.funcType];
			if (!GuideLogicPools.TryGetValue(logicType, out var pool))
			{
				pool = new Stack<GuideLogic_Base>();
				GuideLogicPools.Add(logicType, pool);
			}
			if (pool.Count > 0)
			{
				guideLogic = pool.Pop();
			}
			else
			{
				guideLogic = Activator.CreateInstance(logicType) as GuideLogic_Base;
			}

			if (guideLogic == null)
				return null;

			guideLogic.SetLogicData(eventRecord, logic, onGuideLogicFinish);
			var go = GameObjectPool.Allocate(GetGuidePrefabPath(logicType));
			guideLogic.BindComponent(go);
			guideLogic.InitGuideLogicComponents();

			return guideLogic;
		}

		/// <summary>
		/// The pool is created on demand; the GameObject goes back to the GameObjectPool and the
		/// logic object to its class stack.
		/// </summary>
		public static void FreeGuideLogic(GuideFunc func, GuideLogic_Base res)
		{
			var logicType = GuideLogicFuncTypes[func];
			if (!GuideLogicPools.TryGetValue(logicType, out var pool))
			{
				pool = new Stack<GuideLogic_Base>();
				GuideLogicPools.Add(logicType, pool);
			}
			GameObjectPool.Recycle(res.GameObject);
			pool.Push(res);
		}

		public static string GetGuidePrefabPath(Type funcType)
		{
			return string.Format(_guidePrefabPathFormat, funcType.Name); ;
		}
	}
}
