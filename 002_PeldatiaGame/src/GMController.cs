/*
 * Runs a debug (GM) panel whose buttons call straight into other game systems. On startup it
 * creates the GM view once and wires its button handlers in the creation callback; later startups
 * only reshow that same view, and OnExited hides it. The handlers cover bag grants and purchases,
 * the scene clock, time scale, prison entities and scene objects. The text input either adds an
 * item from an "id,count" pair or hands the text to GMParser as commands. State shared across
 * clicks is limited to a captured UI-visibility flag, the last parsed input id and count, and the
 * static IsGmAdOff switch.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Pathfinding;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Peldatia.Framework;
using Debug = UnityEngine.Debug;

namespace Peldatia.Game
{
    /// <summary>
    /// Keeps one view reference for its lifetime, so handlers are subscribed once even when the
    /// system is opened and exited repeatedly.
    /// </summary>
    public class GMController : Controller
    {
        /// <summary>
        /// Set true on the first startup; nothing else in this class reads it.
        /// </summary>
        private bool _isInitModel = false;

        public static bool gmFull;

        private UIGMView GMView { get; set; }
        /// <summary>
        /// Only ever set to true, by the Ad button; nothing here resets it.
        /// </summary>
        public static bool IsGmAdOff { get; private set; }
        
        /// <summary>
        /// Last id and count parsed by the Sure button from the input field; only that handler
        /// reads them.
        /// </summary>
        private uint InputItemId { get; set; }
        private uint InputItemNum { get; set; }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);

            if (!_isInitModel)
            {
                _isInitModel = true;
            }

            // Handlers are attached inside the creation callback, so they bind to the view
            // instance that later startups reuse.
            if (GMView == null)
            {
                UIManager.CreateView(eVIEW_ID.GM, view =>
                {
                    GMView = view as UIGMView;
                    InitGMViewUIEvent();
                    UIManager.ShowView(GMView.Uuid);
                });
            }
            else
            {
                // Handlers are already attached, so reopening just shows the view if it is hidden.
                if (!GMView.IsShowed)
                {
                    UIManager.ShowView(GMView.Uuid);
                }
            }
        }

        private void InitGMViewUIEvent()
        {
            GMView.BtnClose.onPointerClick += (a,b) => { ControllerManager.ExitSystem(SystemEntry.GMController); };
            // Amounts are fixed per click: 10,000,000 cash with no display effect, or 100,000
            // diamonds with a fly-icon effect.
            GMView.BtnCash.onPointerClick += (a, b) =>
            {
                BagController.AddItem(ItemChangeWay.GM,
                    BagController.GetItemIDByType(EItemType.Cash), 10000000, EShowType.None);
            };
            GMView.BtnDiamond.onPointerClick += (a, b) =>
            {
                BagController.AddItem(ItemChangeWay.GM,
                    BagController.GetItemIDByType(EItemType.Diamond), 100000, EShowType.FlyIcon);
            };

            // Passes the player's whole current cash count as the purchase amount for the cash
            // item.
            GMView.BtnPurchaseCash.onPointerClick += (a, b) =>
            {
                BagController.TryPurchase(ItemChangeWay.GM, BagController.GetItemIDByType(EItemType.Cash),
                    BagController.GetCashNum());
            };

            GMView.BtnPurchaseDiamond.onPointerClick += (a, b) =>
            {
                BagController.TryPurchase(ItemChangeWay.GM, BagController.GetItemIDByType(EItemType.Diamond), 100000);
            };

            // Star and Piggy each create a new empty GameObject carrying GMGizmos or GMGizmos2;
            // repeated clicks add more objects, and none are destroyed here.
            GMView.BtnStar.onPointerClick += (a, b) =>
            {
                var go = new GameObject();
                go.AddComponent<GMGizmos>();
            };
            // Each click shifts the current scene clock by +3600 or -3600.
            GMView.BtnTimeAdd.onPointerClick += (a, b) => { GameTimerManager.Instance.AddCurSceneTime(3600); };
            GMView.BtnTimeRed.onPointerClick += (a, b) => { GameTimerManager.Instance.AddCurSceneTime(-3600); };
            GMView.BtnExp.onPointerClick += (a, b) =>
            {
                // GMCalled is set before CallCar(false), so the flag is already true while that
                // call runs.
                var prisonModel = GamePlayer.GetModel<PrisonModel>();
                prisonModel.GMCalled = true;
                prisonModel.CallCar(false);
            };
            
            
            // Speed buttons pass 2, 4 or 1 to the timer manager; this is separate from Unity's
            // Time.timeScale toggled by BtnActivity.
            GMView.BtnTime2x.onPointerClick += (a, b) =>
            { GameTimerManager.Instance.SetSpeed(2); };
            GMView.BtnTime4x.onPointerClick += (a, b) =>
            { GameTimerManager.Instance.SetSpeed(4); };
            GMView.BtnTimeNormal.onPointerClick += (a, b) =>
            { GameTimerManager.Instance.SetSpeed(1); };
            GMView.BtnDark.onPointerClick += (a, b) => LightManager.NotifyUpdate(0);

            // The BtnUI closure captures isShow and keeps it between clicks; it starts true, so
            // the first click passes false and the next passes true.
            bool isShow = true;
            GMView.BtnUI.onPointerClick += (a, b) =>
            {
                isShow = !isShow;

                UIManager.SetUILayerUnderActive(eUILayerType.GM, isShow);
            };

            GMView.BtnSnack.onPointerClick += (a, b) =>
            {
                // Returns after the first prison whose ForceToFightInEditor reports true, so at
                // most one prison is forced per click.
                foreach (var item in EntityManager.GetEntitiesByType(Entity.EntityType.Prison))
                {
                    var entityPrison = item as EntityPrison;
                    if (entityPrison.ForceToFightInEditor())
                    {
                        return;
                    }
                }
            };
            GMView.BtnPet.onPointerClick += (a, b) =>
            {
                foreach (var item in EntityManager.GetEntitiesByType(Entity.EntityType.Prison))
                {
                    var entityPrison = item as EntityPrison;
                    entityPrison.SetIntoCrazy(20);
                }
            };
            GMView.BtnPetExp.onPointerClick += (a, b) =>
            {
                // Only Low gets a nonzero ratio (100), with Medium and High at 0; the batch runs
                // for the current scene's id.
                var (low, medium, high, transfer) = (100, 0, 0, 0);
                var randomRatio = new Dictionary<ERankLevel, int> { { ERankLevel.Low, low }, { ERankLevel.Medium, medium }, { ERankLevel.High, high } };
                var sceneModel = GamePlayer.GetModel<SceneModel>();
                sceneModel.PatientBatchGraduate(sceneModel.CurSceneData.sceneId, randomRatio);
            };
            GMView.BtnPiggy.onPointerClick += (a, b) =>
            {
                var go = new GameObject();
                go.AddComponent<GMGizmos2>();
            };
            // Toggles Unity's time scale between 1 and 3; any other current value, for example 2,
            // is set back to 1.
            GMView.BtnActivity.onPointerClick += (a, b) => Time.timeScale = Time.timeScale == 1f ? 3 : 1;
            GMView.BtnAd.onPointerClick += (a, b) => IsGmAdOff = true;
            // Each click flips the PrisonModel flag, so two clicks restore its previous value.
            GMView.BtnCompany.onPointerClick += (a,b) => GamePlayer.GetModel<PrisonModel>().GMGraOff = !GamePlayer.GetModel<PrisonModel>().GMGraOff;
            GMView.BtnFull.onPointerClick += (a,b) => GamePlayer.GetModel<PrisonModel>().GMGraOn = !GamePlayer.GetModel<PrisonModel>().GMGraOn;
            GMView.BtnHistory.onPointerClick += (a, b) => Debug.LogError("上报测试");
            GMView.BtnVIT.onPointerClick += (a, b) =>
            {
                // Merges the static meshes under "@Scene_Root" into static batches at runtime.
                StaticBatchingUtility.Combine(GameObject.Find("@Scene_Root"));
            };
            GMView.BtnMenu.onPointerClick += (a, b) => GameObject.Find("@Reporter").GetComponent<Reporter>().doShow();
            GMView.BtnChest.onPointerClick += (a, b) =>
            {
                // The prefix test is case-sensitive, so only renderers whose names start with
                // lowercase "shadow" are deactivated.
                MeshRenderer[] renders = GameObject.Find("@Scene_Root").GetComponentsInChildren<MeshRenderer>();
                foreach (var item in renders)
                {
                    if (item.name.StartsWith("shadow"))
                    {
                        item.gameObject.SetActivate(false);
                    }
                }
            };
            GMView.BtnSure.onPointerClick += (a, b) =>
            {
                var result = GMView.InputItem.text;
                // Accepts either an ASCII or a full-width comma: "1001,5" gives id 1001 and count
                // 5, while "move 1 2" has no comma and goes to GMParser.
                var para = result.Split(new[] { ',', '，' });
                if (para.Length == 2) //规范数值录入作AddItem测试
                {
                    // uint.Parse throws on a non-numeric or negative part, so such input ends the
                    // handler before any item is added.
                    InputItemId = uint.Parse(para[0]);
                    InputItemNum = uint.Parse(para[1]);

                    if (InputItemId == 0 || InputItemNum == 0)
                    {
                        ULogger.Error(2, "id或数量不能为0");
                        return;
                    }

                    // Goes through the main player's bag model with a zero screen position, rather
                    // than the BagController used by the other buttons.
                    var bagModel = GamePlayer.MainPlayer.GetBagModel();
                    bagModel.AddItem(ItemChangeWay.GM, InputItemId, InputItemNum, Vector2.zero);
                }
                else
                {
                    //作为语句解析
                    GMParser.HandleCommand(result);
                }
            };
            GMView.BtnRiot.onPointerClick += (a, b) =>
            {
                EventEmitter.Emit(EventCollection.StartRiotEvent);
            };
            GMView.BtnSubAtt.onPointerClick += (a,b) =>
            {
                // Passes -10000 for six attributes on every prison entity in turn.
                foreach (var item in EntityManager.GetEntitiesByType(Entity.EntityType.Prison))
                {
                    var entityPrison = item as EntityPrison;
                    entityPrison.SetProperty(Attributes.Sanity, -10000);
                    entityPrison.SetProperty(Attributes.Mood, -10000);
                    entityPrison.SetProperty(Attributes.Faith, -10000);
                    entityPrison.SetProperty(Attributes.Hunger, -10000);
                    entityPrison.SetProperty(Attributes.Safety, -10000);
                    entityPrison.SetProperty(Attributes.Comfortable, -10000);
                }
            };
            GMView.BtnCG.onPointerClick += (a,b) =>
            {
                // Plays the fountain CG at (-1000, -1000, -1000); the grant of 2 diamond-source
                // items with a popup runs in the completion callback.
                CGManager.StartCG("Model/Scene/S01/Prefabs/Other/FountainCG.prefab",Vector3.one * -1000,true,null,
                    () => { BagController.AddItem(ItemChangeWay.GM, BagController.GetDiamondSourceId(), 2, EShowType.Popup); }); 
            };
        }

        public override void OnExited()
        {
            base.OnExited();
            // Hides the view only if it exists and is showing; the instance is kept for the next
            // startup.
            if (GMView != null && GMView.IsShowed)
            {
                UIManager.HideView(GMView.Uuid);
            }
        }
    }
}
