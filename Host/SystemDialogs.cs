using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The dialog and input blocker that SystemTips looks up in Assembly-CSharp by name.

/// <summary>What a system dialog shows; SystemTips binds onClick to Execute.</summary>
public class GetBackDailogInfo
{
    public Action onClick;
    public string mTitleTxt;
    public string mContentTxt;
    public string mBtnDesc;
    internal GameObject dialog;

    /// <summary>Closes the dialog the info is shown in.</summary>
    public void Execute()
    {
        UnityEngine.Object.Destroy(dialog);
    }
}

/// <summary>A modal dialog with a title, a text and one button.</summary>
public static class GetBackTitleDialog
{
    public static void Show2Btn(GetBackDailogInfo info)
    {
        info.dialog = new GameObject(nameof(GetBackTitleDialog));
        AddText(info.dialog, "Title", info.mTitleTxt);
        AddText(info.dialog, "Content", info.mContentTxt);
        var button = AddText(info.dialog, "Button", info.mBtnDesc);
        button.AddComponent<DialogButton>().onClick = info.onClick;
    }

    static GameObject AddText(GameObject parent, string name, string text)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.AddComponent<Text>().text = text;
        return go;
    }
}

/// <summary>The dialog's button: a touch on it runs the info's onClick.</summary>
public class DialogButton : MonoBehaviour, IPointerClickHandler
{
    public Action onClick;

    public void OnPointerClick(PointerEventData eventData) => onClick?.Invoke();
}

/// <summary>A full-screen blocker that swallows input until the returned action is called.</summary>
public static class LoadingMaskManager
{
    public static Action ShowInputBlocker(object owner)
    {
        var blocker = new GameObject("InputBlocker");
        return () => UnityEngine.Object.Destroy(blocker);
    }
}
