/*
 * Calls GetBackTitleDialog.Show2Btn and LoadingMaskManager.ShowInputBlocker through reflection on
 * the "Assembly-CSharp" assembly, naming those types only by string. ShowTips creates a
 * GetBackDailogInfo, fills its public fields by name and passes it to Show2Btn. LockInput passes
 * one null argument and returns the Action it gets back.
 */
using System;
using System.Reflection;

namespace Peldatia.FirmWare
{
    public class SystemTips
    {
        public static void ShowTips(string title, string content, string btnContent, Action onClick)
        {
            Assembly assembly = Assembly.Load("Assembly-CSharp");
            Type exportType = assembly.GetType("GetBackTitleDialog");
            var dailogInfoType = assembly.GetType("GetBackDailogInfo");
            // Any type, method or field not found gives null here, and the calls below then throw.
            MethodInfo methodInfo = exportType.GetMethod("Show2Btn", BindingFlags.Static | BindingFlags.Public);
            object info = Activator.CreateInstance(dailogInfoType);
            // The dialog's button runs the caller's onClick.
            info.GetType().GetField("onClick").SetValue(info, onClick);
            info.GetType().GetField("mTitleTxt").SetValue(info, title);
            info.GetType().GetField("mContentTxt").SetValue(info, content);
            info.GetType().GetField("mBtnDesc").SetValue(info, btnContent);
            methodInfo.Invoke(null, new object[] { info });
        }

        public static Action LockInput()
        {
            Type exportType = Type.GetType("LoadingMaskManager, Assembly-CSharp");
            MethodInfo methodInfo = exportType.GetMethod("ShowInputBlocker", BindingFlags.Static | BindingFlags.Public);
            return (Action)methodInfo.Invoke(null, new object[] { null });
        }
    }
}
