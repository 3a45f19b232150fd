using UnityEngine;

/// <summary>
/// Stands in for Reporter, the in-game log viewer plug-in whose prefab HomePageController creates
/// as "@Reporter" when GM is on; GMController's menu button calls doShow to open it.
/// </summary>
public class Reporter : MonoBehaviour
{
    public bool show;

    public void doShow()
    {
        show = true;
    }
}
