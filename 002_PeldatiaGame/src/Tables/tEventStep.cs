using System;
namespace Peldatia.Game.Tables{
	/// <summary>
	/// Wrapper that holds every tEventStep row.
	/// </summary>
	[Serializable]
	public class tEventStepSc:ScTable
	{
		public tEventStep[] items;
	}

    

    /// <summary>
    /// Controller行为的具体参数
    /// 表2
    /// </summary>
    [Serializable]
    public class tEventStep : TableItem
	{
		/// <summary>
		/// Controller行为
		/// </summary>
		public eActionType behavior;

		/// <summary>
		/// 目标点类型
		/// </summary>
		public eTargetType target_type;

		/// <summary>
		/// 移动方式
		/// </summary>
		public MoveType go_way;

		/// <summary>
		/// 游客游荡到终点后行为 0待机 1消失 2反向
		/// </summary>
		public eOnReachEnd onReachEnd;

		/// <summary>
		/// 朝向
		/// </summary>
		public int faceTo;

		/// <summary>
		/// 走到目标完成后，生成并发协议码
		/// </summary>
		public eMsgCode code;

		/// <summary>
		/// 动作
		/// </summary>
		public uint moveAct;

		/// <summary>
		/// 离开或生成点 0默认 1楼梯 2三角梯  在这里由默认走向何处
		/// </summary>
		public int room_takeway;

		/// <summary>
		/// 房间内的点类型
		/// </summary>
		public eRoomPoint roomPoint;

		/// <summary>
		/// 点类型备选权重 设置多个时随机取，不设置不执行该选项  若在对应场景没有该种插座点且前置步骤未能生成合法点，则不会向下执行  生成该种点时，注意游客进入场景时是从生成点进入！ 0楼梯点 1结束点并且销毁 2固定点位 3工位柜子 4工位 5休息区 6出生区 7道具区 8售货机 9排队区 10娱乐区(游乐设施游玩区) 11装饰物(布景区) 12娱乐区二级点(游乐设施队列区) 13服务区 14三角梯点 15鬼屋终点 在指定场景指定房间中生成目的点策略该点
		/// </summary>
		public int point_takeway;

		/// <summary>
		/// 等待完成掉落道具生成 默认0 跳过 1开启
		/// </summary>
		public int line_way;

		/// <summary>
		/// 等待目标状态动画， element和mot(为空默认text_act_loop_normal，值为目标状态动画名,动画名,被取走状态名)
		/// </summary>
		public uint[] wait_act;

		/// <summary>
		/// 等待状态特效
		/// </summary>
		public uint wait_effect;

		/// <summary>
		/// 物品被取后完成动作
		/// </summary>
		public uint[] way_over;

		/// <summary>
		/// 状态阶段等待超时时间，默认为0，大于0则开启
		/// </summary>
		public int wait_way;

		/// <summary>
		/// 计时时点，为0从进入点开始计时，为1从触发对话开始计时，优化体验
		/// </summary>
		public int time_source;

		/// <summary>
		/// 当一次对话中需要有多个文案依次弹出时，需要配置间隔时间
		/// </summary>
		public float[] queueCd;

		/// <summary>
		/// 多文案间隔
		/// </summary>
		public float queuingInterval;

		/// <summary>
		/// 交互时间
		/// </summary>
		public float interactTime;

		/// <summary>
		/// 交互动作
		/// </summary>
		public uint interactMove;

		/// <summary>
		/// 循环
		/// </summary>
		public eLoopType loop;

		/// <summary>
		/// 完成条件
		/// </summary>
		public eEndCondition endCondition;

		/// <summary>
		/// Room type to use for this step, read as the table stores it.
		/// </summary>
		public eRoomType room_type;

		/// <summary>
		/// 家具类型
		/// </summary>
		public uint[] furType;

		/// <summary>
		/// 项选点权重（数组内为随机权重）
		/// </summary>
		public int select;

		/// <summary>
		/// type 0 用于标记 1 点击交互 2 自动
		/// </summary>
		public int interactType;

		/// <summary>
		/// 图片资源id
		/// </summary>
		public string icon;


        /// <summary>
        /// 加的玩家属性。   count_msg=0,count_level=1,count_moral=2,count_rest=3,count_scandal=4,count_hungry=5,count_enjoy=6
        /// </summary>
        public eProduct product;

        /// <summary>
        /// 需求特效id
        /// </summary>
        public uint effect;

		/// <summary>
		/// 特效结束时附带特效
		/// </summary>
		public uint effectEnd;

        ///<summary>
        /// 需求互动的状态类型对应的panel界面消耗与资源索引
        ///</summary>
        public string[] consumResult;

		/// <summary>
		/// 0 减十  1 加十
		/// </summary>
		public int change;

		/// <summary>
		/// 需求互动n个问号气泡游客
		/// </summary>
		public eNeedStaff staff;
		/// <summary>
		/// 问号气泡类型 气泡怪、找工作者、
		/// </summary>
		public eCharacterType staffType;

		/// <summary>
		/// 进度条 0关 1开
		/// </summary>
		public int bar_on;
		/// <summary>
		/// 进度条拿取数量
		/// </summary>
		public int takeAmount;
		/// <summary>
		/// 颜色气泡
		/// </summary>
		public int colorbubbleOn;
		/// <summary>
		/// 打谁
		/// </summary>
		public eCharacterType attackTarget;
		/// <summary>
		/// 现场寻找方式
		/// </summary>
		public eSearch search;
		/// <summary>
		/// 攻击状态列表
		/// </summary>
		public eState[] enemyState;
		/// <summary>
		/// 攻击未集中火力时，重选目标
		/// </summary>
		public bool reSearch;
		/// <summary>
		/// 锁定当前对话状态
		/// </summary>
		public bool lockTarget;
		
	}
}
