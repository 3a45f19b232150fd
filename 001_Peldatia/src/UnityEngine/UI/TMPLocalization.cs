/*
 * A TextMeshPro text component that can replace its text with a localized string. When the object
 * is enabled with localization switched on and a non-empty textID, OnEnable sets the text from
 * LanguageData.ToLanguageName. Localize does the same lookup on demand.
 */
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// 本地化文本组件 - TextMeshPro版本
    /// 保持原Text组件的所有功能，适配TMP
    /// </summary>
    [AddComponentMenu("UI/LocalizedTMP", 1000)]
    public class TMPLocalization : TextMeshProUGUI
    {
        public string textID; // 本地化文本ID
        public bool isLocalizationEnabled = false; // 是否启用本地化
        
        #region 生命周期方法
        
        protected override void Awake()
        {
            base.Awake();
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            // 启用时刷新文本（如果启用了本地化）
            if (isLocalizationEnabled && !string.IsNullOrEmpty(textID))
                this.text = LanguageData.ToLanguageName(textID);
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
        }
        
        #endregion
        
        #region 本地化方法
        
        /// <summary>
        /// 执行本地化操作
        /// </summary>
        public void Localize()
        {
            // The guard tests the displayed text, not textID or isLocalizationEnabled, so an empty
            // label is never localized by this call.
            if (string.IsNullOrEmpty(this.text))
                return;
                
            // 获取本地化后的文本
            var local = LanguageData.ToLanguageName(textID);
            // 更新组件显示的文本
            this.text = local;
        }
        
        #endregion
    }
}
