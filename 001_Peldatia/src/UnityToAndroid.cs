/*
 * Static wrappers that call methods of one Java class through Unity's AndroidJavaClass, each
 * passing a fixed Java method name and its arguments. The Java class object is created once, when
 * this type is first used. Every wrapper goes through UnityCallJava, which calls the named static
 * method without reading a return value.
 */
using UnityEngine;

public class UnityToAndroid
{
    static AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.yj.adlib.InterfaceManager");
    public static void UnityCallJava(string methodName, params object[] args)
    {
        // The Java class must declare a static method with this name and parameters matching args.
        androidJavaClass.CallStatic(methodName, args);
    }


    /// <summary>
    /// get所有权限
    /// </summary>
    public static void initSDK()
    {
        UnityCallJava("CSToJava_initSdk");
        
    }
    /// <summary>
    /// C# method names differ from the Java names they call; here checkRealName calls
    /// CSToJava_getRealName.
    /// </summary>
    public static void checkRealName()
    {
        UnityCallJava("CSToJava_getRealName");
    }
    public static void getChannel()
    {
        UnityCallJava("CSToJava_getChannel");
    }
    public static void setChannel(string channelName)
    {
        UnityCallJava("CSToJava_setChannel", channelName);
    }
    /// <summary>
    /// 强制实名认证
    /// </summary>
    public static void isShowRealNameView()
    {
        UnityCallJava("CSToJava_verifyAuthentication");
    }

    /// <summary>
    /// 播放视频广告
    /// </summary>
    public static void showRewardVideoAd()
    {
        UnityCallJava("CSToJava_showRewardVideoAd");
    }


    /// <summary>
    /// 数据上报 
    /// </summary>
    /// <param name="key"></param>
    /// <param name="data"></param>
    public static void trackEvent(string key , string data)
    {
        UnityCallJava("CSToJava_trackEvent", key,data);
    }

    /// <summary>
    /// 事件统计
    /// </summary>
    /// <param name="key"></param>
    public static void timeEvent(string key)
    {
        UnityCallJava("CSToJava_timeEvent", key);
    }


    /// <summary>
    /// 显示防沉迷按钮
    /// </summary>
    public static void isProtectionBtnVisible()
    {
        UnityCallJava("CSToJava_isShowNeedsProtectionBtn");
    }

    /// <summary>
    /// 打开防沉迷窗口
    /// </summary>
    public static void openProtectionWindow()
    {
        UnityCallJava("CSToJava_openProtectionWindow");
    }


    /// <summary>
    /// 用户注册数据上报
    /// </summary>
    public static void trackRegister()
    {
        UnityCallJava("CSToJava_trackRegister");
    }

    /// <summary>
    /// 展示插屏广告
    /// </summary>
    public static void showInterAd()
    {
        UnityCallJava("CSToJava_showInterAd");
    }
    /// <summary>
    /// 展示全屏视频广告
    /// </summary>
    public static void showFullVideoAd()
    {
        UnityCallJava("CSToJava_showFullVideoAd");
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public static void onExit()
    {
        UnityCallJava("CSToJava_onExit");
    }


    /// <summary>
    /// 用户登陆数据上报
    /// </summary>
    public static void trackLogin()
    {
        UnityCallJava("CSToJava_trackLogin");
    }
    /// <summary>
    /// 事件上报
    /// </summary>
   
    public static void trackingEvent(string key)
    {
        // Calls the same Java method name as trackEvent but passes only the key, so it relies on a
        // one-argument Java method of that name.
        UnityCallJava("CSToJava_trackEvent", key);
    }
}
