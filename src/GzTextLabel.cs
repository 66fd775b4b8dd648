using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text label built in code: a UI Text on the node that init gets, and the setters the popups
/// and buttons call.
/// </summary>
public class GzTextLabel : MonoBehaviour
{
    private Text mText = null;
    private RectTransform mRect = null;

    /// <summary>
    /// The label is w x h; align 0 puts the text on the left, 1 in the centre.
    /// </summary>
    public void init(Transform node, string str, int fontSize, bool isShadow, float w, float h, int align)
    {
        mText = node.gameObject.AddComponent<Text>();
        mRect = node.GetComponent<RectTransform>();
        GzUtil.setRectSize(false, mRect, w, h);
        mText.text = str;
        mText.fontSize = fontSize;
        mText.alignment = align == 0 ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
        if (isShadow) setShadow(2f, new Color32(0, 0, 0, 96));
    }

    public void setPosition(Vector3 pos)
    {
        mRect.localPosition = pos;
    }

    public void setDimensions(float w)
    {
        GzUtil.setRectSize(false, mRect, w, mRect.sizeDelta.y);
    }

    public void setFontColor(Color color)
    {
        mText.color = color;
    }

    public void setShadow(float distance, Color color)
    {
        Shadow shadow = mText.GetComponent<Shadow>();
        if (!shadow) shadow = mText.gameObject.AddComponent<Shadow>();
        shadow.effectDistance = new Vector2(distance, -distance);
        shadow.effectColor = color;
    }

    public void setFontAlign(TextAnchor align)
    {
        mText.alignment = align;
    }

    public void setText(string str)
    {
        mText.text = str;
    }

    public void setLineSpacing(float lineSpacing)
    {
        mText.lineSpacing = lineSpacing;
    }

    public void setFont(Font font)
    {
        mText.font = font;
    }

    public void setFontSize(int size)
    {
        mText.fontSize = size;
    }
}
