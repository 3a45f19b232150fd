/*
 * Day-night light rows keep their start and end times as JSON strings and parse them into jagged
 * long arrays on first access.
 */
using System;
using Peldatia.Game;
namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tSenceDayNight : TableItem
	{
		public String time; //开始时间
		public SceneLightType type; //场景光照类型
		public String color; //场景光照颜色
		public float accuracy; //场景光照过度用
		public float brightness; //亮度
		public float ratio; //光照区域比率
		public String duringTime; //结束时间
		
		private long[][] _time;
		private long[][] _duringTime;

        #region TABLE_EXTEND_CODE
        public long[][] Time {
			get {
				// Parsed once and cached in the private field. If the parse yields null, the next
				// access parses again.
				if (_time == null) {
					_time = JsonExtensions.ToObject<long[][]>(time);
				}
				return _time;
			}
		}
		public long[][] DuringTime {
			get {
				// Same lazy parse as Time, applied to the end-time string.
				if (_duringTime == null) {
					_duringTime = JsonExtensions.ToObject<long[][]>(duringTime);
				}
				return _duringTime;
			}
		}
        #endregion
    }
}
