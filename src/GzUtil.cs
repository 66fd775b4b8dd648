using System;
using UnityEngine;

public static class GzUtil
{
    /// <summary>
    /// Sets the rect's size to w x h, or with isAdd grows it by w x h.
    /// </summary>
    public static void setRectSize(bool isAdd, RectTransform rect, float w, float h)
    {
        Vector2 size = isAdd ? rect.sizeDelta : Vector2.zero;
        rect.sizeDelta = new Vector2(size.x + w, size.y + h);
    }

    /// <summary>
    /// Screens above the 640x1136 design size load the "_hd" image set.
    /// </summary>
    public static string addImageSuffix(string path)
    {
        bool isHD = Math.Min(Screen.width / 640f, Screen.height / 1136f) > 1f;
        return isHD ? path + "_hd" : path;
    }
}
