using System;
using UnityEngine;

/// <summary>
/// The scene's touch input. Turns the mouse, onto which Unity maps touches, into the static touch
/// events; a press first marks the GzSpriteBtn under it as touched. Positions are screen positions,
/// and the sender is the GameObject that the touch began on.
/// </summary>
public class GzTouchHandler : MonoBehaviour
{
    public static event Action<GameObject, Vector2> OnTouchBegan;
    public static event Action<Vector2> OnTouchMoved;
    public static event Action<GameObject, Vector2> OnTouchEnded;

    private GameObject touchedObject = null;
    private Vector2 lastPos;

    void Update()
    {
        Vector2 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0)) {
            Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            touchedObject = hit ? hit.gameObject : null;
            GzSpriteBtn btn = touchedObject ? touchedObject.GetComponent<GzSpriteBtn>() : null;
            if (btn) btn.isSpriteTouched(true);
            if (OnTouchBegan != null) OnTouchBegan(touchedObject, pos);
        } else if (Input.GetMouseButton(0) && Vector2.Distance(pos, lastPos) > 0f) {
            if (OnTouchMoved != null) OnTouchMoved(pos);
        } else if (Input.GetMouseButtonUp(0)) {
            if (OnTouchEnded != null) OnTouchEnded(touchedObject, pos);
            touchedObject = null;
        }
        lastPos = pos;
    }
}
