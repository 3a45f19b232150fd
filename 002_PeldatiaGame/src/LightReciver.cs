/*
 * Registers with LightManager on Awake and unregisters when destroyed. Each colour update is
 * multiplied into every SpriteRenderer found under the object.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Peldatia.Game
{
    /// <summary>
    /// Tints child sprites with the global light colour. Only the Static type ignores IsLock.
    /// </summary>
    public class LightReciver : MonoBehaviour,ILightChange
    {
        public LightReciverType reciverType;
        private Tilemap _tilemap;
        private SpriteRenderer[] _spriteRenderers;
        /// <summary>
        /// Fixed to white, so the tint applied equals the light colour itself.
        /// </summary>
        private Color _initColor;

        public bool IsLock { get; set; }


        public void NotifyColorChange(Color color)
        {
            if (reciverType == LightReciverType.Static)
            {
                SetColor(color);
            }
            else
            {
                if (!IsLock)
                {
                    SetColor(color);
                }
            }
            
        }

        public void ResetColor()
        {
            SetColor(Color.white);
        }

        private void SetColor(Color color)
        {
            if (_spriteRenderers != null)
            {
                var tmpColor = _initColor * color;
                // Alpha is taken from _initColor, so lighting changes colour but never changes
                // transparency.
                tmpColor.a = _initColor.a;
                for (int i = 0,imax = _spriteRenderers.Length; i < imax; i++)
                {
                    _spriteRenderers[i].color = tmpColor;
                }
            }
        }

 
        void Awake()
        {
            // Inactive children are included; renderers are collected only once, so children added
            // later are not tinted.
            _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            _initColor = Color.white;
            LightManager.Register(this);
        }

        void OnDestroy()
        {
            // During a LightManager notify pass, this removal is queued until the pass finishes.
            LightManager.UnRegister(this);
        }
        
    }
}
