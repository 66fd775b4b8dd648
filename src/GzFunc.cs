using UnityEngine;

/// <summary>
/// Callback types of the popups and buttons: none, the sender and its tag, or those and data.
/// </summary>
public static class GzFunc
{
    public delegate void GzCallbackFunc();
    public delegate void GzCallbackFuncN(GameObject sender, int tag);
    public delegate void GzCallbackFuncND(GameObject sender, int tag, object data);
}
