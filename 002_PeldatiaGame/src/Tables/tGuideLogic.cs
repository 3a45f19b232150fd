/*
 * Describes guide logic rows: tGuideLogicSc carries them in items, and each tGuideLogic holds the
 * settings for one entry. Most of these are plain serialized fields for bubbles, effects, masks,
 * UI clicks and drags. The only logic is CrazyTalk, which parses the crazyTalk string into a
 * jagged uint array on first read and keeps it in a non-serialized cache.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Vector2 = System.Numerics.Vector2;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tGuideLogicSc:ScTable
    {
        public tGuideLogic[] items;
    }
    
    [System.Serializable]
    public class tGuideLogic: TableItem
    {
        public string description;            
        public bool pauseGame;
        public GuideFunc funcType; //功能类型
        public SceneEventEndType endEvent;    //结束条件
        public string crazyTalk;
        /// <summary>
        /// [NonSerialized] keeps the parsed cache out of serialization, so only the crazyTalk
        /// string is stored.
        /// </summary>
        [NonSerialized]
        private uint[][] _crazyTalk;
        public uint[][] CrazyTalk
        {
            get
            {
                // An empty or null crazyTalk leaves the cache null and the getter returns null
                // each time, so callers must handle a missing value.
                if (_crazyTalk == null && !String.IsNullOrEmpty(crazyTalk))
                {
                    _crazyTalk = this.crazyTalk.ToObject<uint[][]>();
                }

                return _crazyTalk;
            }
        }                //对话
        public int[] playAudio;               //bgm音效
        public float avoidFalseClickTime;     //避免误点传达
        public int maskStatus;                //遮罩提示
        public GuideBubbleType bubbleType;    //需要灰色遮罩
        public int[] longBubbleType;
        public uint[] bubbleRoleId;              //角色路径
        public int animation;                 //动画播放
        public float delay;                   //延迟时间
        public string bubbleImage;               //对话气泡
        public HomePageState mainUi;
        /// <summary>
        /// UnityEngine.Vector2 is spelled out here and below because the file's using alias makes
        /// the bare name Vector2 mean System.Numerics.Vector2.
        /// </summary>
        public UnityEngine.Vector2 bubbleTextImagePos;            //文本气泡位置
        public UnityEngine.Vector2 bubbleTextImageSize;
        public UnityEngine.Vector2 bubbleTextPos;
        public UnityEngine.Vector2 bubbleTextSize;
        public uint[] bubbleTextLanId;           //多语言文本
        public float bubbleTextDelay;                 //文本速度
        public float bubbleTextSpeed;                 //文本速度
        public uint[] effectIdArray;                  //动效
        public UnityEngine.Vector2[] effectPosArray;
        public uint[] effectPosType;
        
        
        public UiMatchType uiMatchType;       //ui匹配类型
        public int clickTimes;                        //点击次数
        public string uiComPath;                 //ui组件路径
        public int uiDragEffectIndex;                 //UI拖拽动效序号
        public UnityEngine.Vector2 uiDragTargetPoint;             //UI拖动目标
        public uint uiDragTargetPosType;              //UI拖动目标类型
        /// <summary>
        /// The initializer sets 1 before row data is applied, so a row that leaves this field out
        /// keeps 1 rather than 0.
        /// </summary>
        public float uiDragDuration = 1f;                  //UI拖动时间
        public float uiDragTargetRect;                //UI拖动检测半径
        public int uiClikCondition;             //点击规则
        public int uiDragCondition;             //拖拽规则
        public bool followTarget;                    //手指跟随点
        
        public SceneClickObjType sceneClickObjType;   //单击物体类型
        public uint roomAregionId;                // 房间物体配置
        public bool clickRegion;                      //是否区域点击
        public int maskType;                          //底部镂空
        public string maskImg;                   // 底部镂空预制体
        public int maskAutoSize;                      //自适应范围大小
        public int maskSizeW;                        //手动调整范围大小
        public int maskSizeH;                        //手动调整范围大小
        public float maskRadius;                  //镂空反向
        public UnityEngine.Vector2 offect;                        //镂空偏移

        public float cgId;            //cgId
        public int accelerate;        //加速
        public int[] startTime;            //星期开始时间
        public int[] endTime;              //星期结束时间
    }
}
