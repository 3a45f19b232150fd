// Stand-in infrastructure, not a Unity type: the host's finger on the UI. Click delivers a touch's
// pointer events the way StandaloneInputModule does (on a world object: the mouse messages, as Unity
// sends them to the collider under the pointer); Type types into an input field and ends the
// edit; Texts lists the texts a person would see.
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostInput
    {
        internal static GameObject s_Over;

        /// <summary>A tap on go: enter (go and its ancestors), down, up, click, exit. Down bubbles to
        /// the first ancestor that handles it, up goes to that object (or, with none, to the click
        /// handler), and click fires when the click handler is that same object. Input sees the touch
        /// too: the pointer is pressed on go, so the next frame's Update sees it go down over the UI,
        /// and it lifts after that Update.</summary>
        public static void Click(GameObject go)
        {
            if (go.GetComponentInParent<Canvas>() == null) { WorldTap(go); return; }
            var data = new PointerEventData(EventSystem.current)
            {
                position = go.transform.position, pointerCurrentRaycast = new RaycastResult { gameObject = go },
            };
            var chain = new List<GameObject>();
            for (var t = go.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            s_Over = go;
            Input.SetMouse(data.position, true);
            EngineLoop.AfterUpdate -= Lift;
            EngineLoop.AfterUpdate += Lift;
            foreach (var g in chain) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerEnterHandler);
            var press = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerDownHandler);
            press ??= ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
            foreach (var g in chain) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerExitHandler);
        }

        static void Lift()
        {
            EngineLoop.AfterUpdate -= Lift;
            Input.SetMouse(Input.mousePosition, false);
            s_Over = null;
        }

        /// <summary>A tap on a world object (none of its parents a Canvas), as Unity's mouse messages
        /// reach the collider under the pointer: the button goes down and OnMouseDown is sent before
        /// that frame's Update, then it comes up and OnMouseUp and OnMouseUpAsButton follow likewise.</summary>
        static void WorldTap(GameObject go)
        {
            foreach (var (pressed, messages) in new[] { (true, new[] { "OnMouseDown" }), (false, new[] { "OnMouseUp", "OnMouseUpAsButton" }) })
            {
                Input.SetMouse(go.transform.position, pressed);
                System.Action send = () =>
                {
                    foreach (var message in messages)
                        foreach (var mb in go.GetComponents<MonoBehaviour>())
                            if (mb != null && mb.isActiveAndEnabled) Messages.Send(mb, message, null);
                };
                EngineLoop.BeforeUpdate += send;
                try { EngineLoop.RunFrame(); }
                finally { EngineLoop.BeforeUpdate -= send; }
            }
        }

        /// <summary>Types text into the TMP_InputField or InputField on go: selects it (onSelect),
        /// sets the text (onValueChanged) and ends the edit (onEndEdit).</summary>
        public static void Type(GameObject go, string text)
        {
            if (go.GetComponents<TMP_InputField>() is { Length: > 0 } tmps)
            {
                var tmp = tmps[0];
                tmp.m_Editing = true;
                tmp.onSelect.Invoke(tmp.text);
                tmp.text = text;
                tmp.DeactivateInputField();
            }
            else if (go.GetComponents<InputField>() is { Length: > 0 } fields)
            {
                fields[0].text = text;
                fields[0].onEndEdit.Invoke(fields[0].text);
            }
        }

        /// <summary>The active, enabled Text and TMP_Text under root, with paths from root.</summary>
        public static IEnumerable<(string path, string text)> Texts(GameObject root)
        {
            foreach (var g in root.GetComponentsInChildren<Graphic>())
            {
                string s = g is Text t ? t.text : g is TMP_Text m ? m.text : null;
                if (s == null || !g.enabled) continue;
                var path = g.name;
                for (var p = g.transform.parent; p != null && p != root.transform.parent; p = p.parent) path = p.name + "/" + path;
                yield return (path, s);
            }
        }
    }
}
