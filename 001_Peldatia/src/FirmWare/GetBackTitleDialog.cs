using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The system dialogs that UIPatcherView opens and SystemTips looks up by name in Assembly-CSharp,
// which forwards them here.

/// <summary>What a system dialog shows and what its buttons do.</summary>
public class GetBackDailogInfo
{
    public Action onClick;
    public Action onCloseListener;
    public string mTitleTxt;
    public string mContentTxt;
    public string mBtnDesc;
    public string mBannerSpriteName;
    public bool btnInput = true;

    /// <summary>The button's own action: the dialog closes.</summary>
    public void Execute()
    {
    }
}

/// <summary>What a modal dialog shows; onClick gets the number of the button pressed.</summary>
public class GetBackModalInfo
{
    public Action<int> onClick;
    public string mTitleTxt;
    public string mContentTxt;
    public string btnString1;
    public string btnString2;
}

/// <summary>A dialog with a title, a text and its buttons; each button closes it.</summary>
public static class GetBackTitleDialog
{
    /// <summary>Whether the "don't ask again" choice is ticked in the open dialog.</summary>
    public static bool hasSelect;

    public static void Show1Btn(GetBackDailogInfo info)
    {
        var dialog = Open(info.mTitleTxt, info.mContentTxt);
        AddButton(dialog, "Button", info.mBtnDesc, info.onClick);
    }

    public static void Show2Btn(GetBackDailogInfo info)
    {
        Show1Btn(info);
        var dialog = GameObject.Find(nameof(GetBackTitleDialog));
        AddButton(dialog, "Close", "X", info.onCloseListener);
        AddButton(dialog, "Select", "", () => hasSelect = !hasSelect).GetComponent<DialogButton>().closes = false;
    }

    public static GameObject ShowModal(GetBackModalInfo info)
    {
        var dialog = Open(info.mTitleTxt, info.mContentTxt);
        AddButton(dialog, "Button1", info.btnString1, () => info.onClick?.Invoke(1));
        AddButton(dialog, "Button2", info.btnString2, () => info.onClick?.Invoke(2));
        return dialog;
    }

    /// <summary>Extra data a dialog page carries, such as a store link; none here.</summary>
    public static string GetData(int index)
    {
        return null;
    }

    static GameObject Open(string title, string content)
    {
        hasSelect = false;
        var dialog = new GameObject(nameof(GetBackTitleDialog));
        dialog.AddComponent<Canvas>();
        AddText(dialog, "Title", title);
        AddText(dialog, "Content", content);
        return dialog;
    }

    static GameObject AddButton(GameObject dialog, string name, string text, Action onClick)
    {
        var button = AddText(dialog, name, text);
        var handler = button.AddComponent<DialogButton>();
        handler.onClick = onClick;
        return button;
    }

    static GameObject AddText(GameObject parent, string name, string text)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.AddComponent<Text>().text = text;
        return go;
    }
}

/// <summary>A dialog button: a touch runs its action and closes the dialog.</summary>
public class DialogButton : MonoBehaviour, IPointerClickHandler
{
    public Action onClick;
    public bool closes = true;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (closes) Destroy(transform.parent.gameObject);
        onClick?.Invoke();
    }
}
