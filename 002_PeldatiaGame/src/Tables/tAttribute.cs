/*
 * Describes how each attribute type is displayed: its scale factors, decimal count, unit and
 * icons. Static helpers build a lookup from attribute type to row once, together with the list of
 * rows whose stutas flag is set. They convert a raw long by dividing it by times, and for the UI
 * also multiplying by uiTimes. The result is formatted with the row's decimal count, the localized
 * unit is appended, and some helpers wrap it in rich-text color tags. All formatters share one
 * static NumberFormatInfo and set its decimal count before each format.
 */
using System.Collections.Generic;
using System.Globalization;

using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Peldatia.Game.Tables
{
	using System;

	[Serializable]
	public class tAttributeSc:ScTable
	{
		public tAttribute[] items;
	}
	
	/// <summary>
	/// 数值属性的关系表
    /// 表12
	/// </summary>
	[Serializable]
	public class tAttribute : TableItem<tAttribute>
	{
		/// <summary>
		/// 属性值
		/// </summary>
		public Attributes type;

		/// <summary>
		/// 属性显示倍数
		/// </summary>
		public float times;

		/// <summary>
		/// UI，数值显示倍数
		/// </summary>
		public float uiTimes;

		/// <summary>
		/// 小数点显示位数
		/// </summary>
		public int decimals;

		/// <summary>
		/// 客户端根据当前数值是否显示小数
		/// </summary>
		public bool convertTimes;

		/// <summary>
		/// 属性显示的单位
		/// </summary>
		public uint unit;

		/// <summary>
		/// 属性显示icon
		/// </summary>
		public string icon;

		/// <summary>
		/// 属性显示icon
		/// </summary>
		public string iconAct;

		/// <summary>
		/// 属性UIicon聚焦状态
		/// </summary>
		public string iconFocus;

		/// <summary>
		/// ui属性图标的低参数状态（红色提示）
		/// </summary>
		public string iconLowAttribute;

		/// <summary>
		/// 属性名称
		/// </summary>
		public uint name;

		/// <summary>
		/// 前端可能要用的颜色值
		/// </summary>
		public string color;

		/// <summary>
		/// UI属性进度条图标的名称
		/// </summary>
		public string progress;

		public float changeTime;

		public bool stutas;

		/// <summary>
		/// 需要属性的飘窗显示的属性
		/// </summary>
		public uint attribute;



        /// <summary>
        /// Init fills _allDic and _stutasAttribute together, so finding either one null triggers
        /// one full build of both.
        /// </summary>
        static Dictionary<Attributes, tAttribute> _allDic;
		static List<tAttribute> _stutasAttribute;
		static List<Attributes> _attributeTypeList;

		/// <summary>
		/// Throws KeyNotFoundException for an attribute type that has no row.
		/// </summary>
		public static tAttribute GetByAttributeType(Attributes attribute)
		{
			if(_allDic == null)
			{
				Init();
			}
			return _allDic[attribute];
		}

		public static IReadOnlyList<tAttribute> GetstutasAttribute
		{
			get
			{
				if(_stutasAttribute == null)
				{
					Init();
				}
				return _stutasAttribute;
			}
		}

		/// <summary>
		/// 是否是难度属性
		/// </summary>
		/// <returns>难度属性列表</returns>
		public static IReadOnlyList<Attributes> GetStatusAttributeType()
		{
			if (_attributeTypeList == null)
			{
				_attributeTypeList = new List<Attributes>();
				foreach (var item in GetstutasAttribute)
				{
					_attributeTypeList.Add(item.type);
				}
			}
			
			return _attributeTypeList;
		}

		/// <summary>
		/// 获取转化原始数值为服务器显示值
		/// </summary>
		public static float GetAttributeCovertedValue(Attributes attribute, long value)
		{
			// Server-side value: raw 1500 with times 100 gives 15.
			return value / GetByAttributeType(attribute).times;
		}
		
		/// <summary>
		/// 获取转化原始数值为ui显示值
		/// </summary>
		public static double GetAttributeCovertedUiValue(Attributes attribute, long value)
		{
			var attr = GetByAttributeType(attribute);
			// Casts to double before dividing. Raw 1500 with times 100 and uiTimes 2 gives 30.
			return ((double) value / attr.times) * attr.uiTimes;
		}
			
		public static string GetAttributeUnit(Attributes attribute)
		{
			var attr = GetByAttributeType(attribute);
			if (attr.unit != 0)
			{
				return LanguageUtility.ToWords(attr.unit);
			}
			return "";
		}

		/// <summary>
		/// Built with new NumberFormatInfo(), so it uses culture-independent separators: "." for
		/// decimals and "," for groups of three.
		/// </summary>
		private static NumberFormatInfo _numberFormatInfo = new NumberFormatInfo();
		public static string AttributeValueConverToString(Attributes attribute, long value)
		{
			double convertValue = GetAttributeCovertedUiValue(attribute, value);
			// Values of 1000 or more show no decimals. With decimals 2, 12.3 shows as "12.30", and
			// 1234.6 shows as "1,235".
			_numberFormatInfo.NumberDecimalDigits = convertValue>= 1000 ? 0 : GetByAttributeType(attribute).decimals;
			return convertValue.ToString("N", _numberFormatInfo) + GetAttributeUnit(attribute);
		}

		/// <summary>
		/// 错误的带负数的的显示方式，改成正确方式
        /// 保留小数点位数的转化整数为对应显示值字符串显示
		/// </summary>
		public static string AttributeValueConverToOperatorNegativeString(Attributes attribute, long value)
		{
			double convertValue = GetAttributeCovertedUiValue(attribute, value);
			_numberFormatInfo.NumberDecimalDigits = convertValue >= 1000 ? 0 : GetByAttributeType(attribute).decimals;
			var standard = "0.";
            // With decimals 2, the custom format is "0.00;-0.00", so -3.5 shows as "-3.50".
            var source = standard + new string('0', _numberFormatInfo.NumberDecimalDigits)  + ";-0." + new string('0', _numberFormatInfo.NumberDecimalDigits);
            return convertValue.ToString(source, _numberFormatInfo) + GetAttributeUnit(attribute);
        }

		public static string AttributeValueConverToOperatorString(Attributes attribute, long value)
		{
			double convertValue = GetAttributeCovertedUiValue(attribute, value);
			_numberFormatInfo.NumberDecimalDigits = convertValue >= 1000 ? 0 : GetByAttributeType(attribute).decimals;
			var standard = "+0.";
			// Uses the positive section for zero as well, so with decimals 2 the value 3.5 gives
			// "+3.50", 0 gives "+0.00" and -3.5 gives "-3.50".
			var source = standard + new string('0', _numberFormatInfo.NumberDecimalDigits) + ";-0." + new string('0', _numberFormatInfo.NumberDecimalDigits);
			return convertValue.ToString(source, _numberFormatInfo) + GetAttributeUnit(attribute);
		}

		/// <summary>
		/// 带颜色的增量显示，用于屏幕弹壁
		/// </summary>
		public static string AttributeValueToOperatorColorPositiveString(Attributes attributes, long value)
		{
			var result = AttributeValueConverToOperatorString(attributes, value);

			// For UseTime the colors are swapped, so an increase is red and a decrease is green. A
			// zero change gives an empty string.
			if (value > 0)
			    result = attributes == Attributes.UseTime ? $"<color=#FF2424>{result}</color>" : $"<color=#48FF1E>{result}</color>";     
            else if (value < 0)
				result = attributes == Attributes.UseTime ? $"<color=#48FF1E>{result}</color>" : $"<color=#FF2424>{result}</color>";      
            else
				result = "";

			return result;
		}

		/// <summary>
		/// 带颜色的增量显示，用于属性变化显示
		/// </summary>
		public static string AttributeValueToOperatorColorString(Attributes attributes, long value)
		{
            var result = AttributeValueConverToOperatorString(attributes, value);
						
            // Unlike the method above, a zero change keeps the uncolored "+0" text, and UseTime
            // gets no swap.
            if (value > 0)
                result = $"<color=#48FF1E>{result}</color>";     
            else if (value < 0)
                result = $"<color=#FF2424>{result}</color>";

	        return result;
		}

		/// <summary>
		/// Reads Table&lt;tAttribute&gt;.TableValues, so the table must be loaded before the first
		/// lookup. A repeated type makes Add throw.
		/// </summary>
		private static void Init()
		{
			_allDic = new Dictionary<Attributes, tAttribute>(16);
			_stutasAttribute = new List<tAttribute>(8);
			foreach (var item in Table<tAttribute>.TableValues)
			{
				_allDic.Add(item.type, item);
				if (item.stutas)
				{
					_stutasAttribute.Add(item);
				}
			}
		}
	}
}
