/*
 * Scene item that starts hidden and appears when Start is called, either at once or after a short
 * blink, and reports whether a time falls inside its show window from SetData.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
	public class EntitySpItem : Entity
	{
		int _openType = 0;
		private long _showTime;
		private long _hideTime;
		private Sequence _sequence;
		public bool IsVisible
        {
            get { return GameObject.activeSelf; }
        }
		public override void BindObject(GameObject go)
		{
			base.BindObject(go);
			go.SetActivate(false);
		}

		public override void Update(float delta)
		{
			base.Update(delta);
		}

		public void SetData(int openType, long showTime, long hideTime)
        {
			_openType = openType;
			_showTime = showTime;
			_hideTime = hideTime;
		}

		public void Start()
		{
			if (_openType == 0)
			{
				EngineExtensions.SetActivate(GameObject, true);
			}
			else
			{
				_sequence = DOTween.Sequence();
				// Four hide-and-show cycles of 0.1 seconds each, about 0.8 seconds in all, then
				// OnComplete leaves the item visible.
				for (int i = 0; i < 4; i++)
				{
					_sequence.AppendInterval(0.1f);
					_sequence.AppendCallback(() => { EngineExtensions.SetActivate(GameObject, true); });
					_sequence.AppendInterval(0.1f);
					_sequence.AppendCallback(() => { EngineExtensions.SetActivate(GameObject, false); });
				}
				_sequence.OnComplete(() => { EngineExtensions.SetActivate(GameObject, true); });
				_sequence.SetAutoKill();
				_sequence.Play();
			}
		}

		public bool InShowTime(long time)
        {
			// A hide time before the show time means the window wraps past the end of the range.
			// For example, show 20 and hide 6 give true at 22 and false at 10.
			if (_hideTime < _showTime)
			{
				if (time < _showTime && time >= _hideTime)
				{
					return false;
				}
				return true;
			}
			else
			{
				if (time >= _showTime && time < _hideTime)
				{
					return true;
				}
				return false;
			}
		}
	}

}
