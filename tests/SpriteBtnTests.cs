/*
 * Exercises GzSpriteBtn through the touch handler that SceneTest places in every scene. Taps and
 * drags are fed in as mouse frames at world points, and the callbacks write the sender's name and
 * tag into calls. The tests cover the three callback forms of init, the drag distance that cancels
 * a press, touches that begin off the button, disabling, and the press and select feedback of the
 * common, overlap and color types. They also cover the hit area and scaling, caption setters on a
 * popup button, and the events GzTouchHandler raises. Every new button sits at the origin, so
 * earlier ones are hidden or deactivated before the next tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GzData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpriteBtnTests : SceneTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this list always starts empty.
    /// </summary>
    readonly List<string> calls = new List<string>();

    // A 240 x 80 button at the origin: btn_empty, pressed btn_select.
    GzSpriteBtn NewButton(int type)
    {
        GameObject node = new GameObject("Button");
        GzSpriteBtn btn = node.AddComponent<GzSpriteBtn>();
        // Every callback from this button records "Button 7", its name and tag.
        btn.init(node.transform, "Button", "common/btn_empty", "common/btn_select", 7, type, (sender, tag) => calls.Add(sender.name + " " + tag));
        return btn;
    }

    /// <summary>
    /// Three frames: press at the origin, move dx along x while held, then release at that point.
    /// </summary>
    static void Drag(float dx)
    {
        Touch(true, Vector3.zero);
        Touch(true, new Vector3(dx, 0f, 0f));
        Touch(false, new Vector3(dx, 0f, 0f));
    }

    /// <summary>
    /// onButton is private and is reached only through the method name given to init. Its tag
    /// starts at -1 so the test can see it change.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public int tag = -1;
        void onButton(int value) { tag = value; }
    }

    [Fact]
    public void ATapCallsTheTaggedTheParameterlessOrTheTargetsCallback()
    {
        GzSpriteBtn tagged = NewButton(GzSpriteBtn.kButtonTypeCommon);
        Tap(Vector3.zero);
        Assert.Equal(new[] { "Button 7" }, calls);

        // Hiding the first button keeps the next tap at the origin from reaching it as well.
        tagged.setVisible(false);
        GameObject node = new GameObject("Plain");
        node.AddComponent<GzSpriteBtn>().init(node.transform, "Plain", "common/btn_empty", string.Empty, 8, 0, () => calls.Add("plain"));
        Tap(Vector3.zero);
        Assert.Equal("plain", calls.Last());

        node.SetActive(false);
        Receiver target = new GameObject("Target").AddComponent<Receiver>();
        node = new GameObject("Sender");
        // This form sends the tag to the named method on the target object instead of calling a
        // delegate.
        node.AddComponent<GzSpriteBtn>().init(node.transform, "Sender", "common/btn_empty", string.Empty, 9, 0, target.gameObject, "onButton");
        Tap(Vector3.zero);
        Assert.Equal(9, target.tag);
    }

    [Fact]
    public void ADragOfTwentyUnitsStillClicksAndOnePastItCancelsThePress()
    {
        GzSpriteBtn btn = NewButton(GzSpriteBtn.kButtonTypeColor);
        // A 20-unit move stays within the allowed distance, so release still clicks.
        Drag(20f);
        Assert.Single(calls);

        Touch(true, Vector3.zero);
        // A pressed color button is tinted to red 96. Moving 30 units cancels the press: the tint
        // returns to 255 and onButtonTouch is cleared before release.
        Assert.Equal(96, ((Color32)btn.GetComponent<Image>().color).r);
        Touch(true, new Vector3(30f, 0f, 0f));
        Assert.Equal(255, ((Color32)btn.GetComponent<Image>().color).r);
        Assert.False(GzCommon.onButtonTouch);
        Touch(false, new Vector3(30f, 0f, 0f));
        Assert.Single(calls);
    }

    [Fact]
    public void ATouchThatBeganOffTheButtonDoesNothing()
    {
        NewButton(GzSpriteBtn.kButtonTypeCommon);
        // The press begins 200 units away, outside the 120-unit half-width, so moving onto the
        // button and releasing there does nothing.
        Touch(true, new Vector3(200f, 0f, 0f));
        Touch(true, Vector3.zero);
        Touch(false, Vector3.zero);
        Assert.Empty(calls);
    }

    [Fact]
    public void ADisabledButtonIgnoresTouchesAndReleasesTheButtonTouch()
    {
        GzSpriteBtn btn = NewButton(GzSpriteBtn.kButtonTypeColor);
        // A disabled color button turns gray, and a press on it leaves onButtonTouch false.
        btn.setEnabled(false);
        Assert.Equal(Color.gray, btn.GetComponent<Image>().color);
        Touch(true, Vector3.zero);
        Assert.False(GzCommon.onButtonTouch);
        Touch(false, Vector3.zero);
        Assert.Empty(calls);

        btn.setEnabled(true);
        Assert.Equal(Color.white, btn.GetComponent<Image>().color);
        Tap(Vector3.zero);
        Assert.Single(calls);
    }

    [Fact]
    public void SpriteButtonsShowThePressedSpriteWhileDisabled()
    {
        GzSpriteBtn btn = NewButton(GzSpriteBtn.kButtonTypeCommon);
        // The common type shows its pressed sprite as the disabled look.
        btn.setEnabled(false);
        Assert.Equal("btn_select", btn.GetComponent<Image>().sprite.name);
        btn.setEnabled(true);
        Assert.Equal("btn_empty", btn.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void EachTypeShowsItsPressAndSelectFeedback()
    {
        GzSpriteBtn swap = NewButton(GzSpriteBtn.kButtonTypeCommon);
        Touch(true, Vector3.zero);
        Assert.Equal("btn_select", swap.GetComponent<Image>().sprite.name);
        Touch(false, Vector3.zero);
        Assert.Equal("btn_empty", swap.GetComponent<Image>().sprite.name);

        swap.setVisible(false);
        // The overlap type adds a child image holding the pressed sprite while held and removes it
        // on release. Selecting, tapping and deselecting leaves just the one image.
        GzSpriteBtn overlap = NewButton(GzSpriteBtn.kButtonTypeOverlap);
        Touch(true, Vector3.zero);
        Assert.Equal("btn_select", overlap.GetComponentsInChildren<Image>().Last().sprite.name);
        Touch(false, Vector3.zero);
        Assert.Single(overlap.GetComponentsInChildren<Image>());
        overlap.setSelect(true);
        Tap(Vector3.zero);
        overlap.setSelect(false);
        Assert.Single(overlap.GetComponentsInChildren<Image>());

        GzSpriteBtn color = NewButton(GzSpriteBtn.kButtonTypeColor);
        // Selection tints to 196, and a tap does not clear it.
        color.setSelect(true);
        Assert.Equal(196, ((Color32)color.GetComponent<Image>().color).r);
        Tap(Vector3.zero);
        Assert.True(color.getIsSelect());
        Assert.Equal(196, ((Color32)color.GetComponent<Image>().color).r);
    }

    [Fact]
    public void ContentSizeSetsTheHitAreaAndScalesCompound()
    {
        GzSpriteBtn btn = NewButton(GzSpriteBtn.kButtonTypeCommon);
        // The hit area follows the content size: half-width 50, so x 100 misses and x 40 hits.
        btn.setContentSize(100f, 40f);
        Tap(new Vector3(100f, 0f, 0f));
        Assert.Empty(calls);
        Tap(new Vector3(40f, 0f, 0f));
        Assert.Single(calls);

        // Scales multiply: 2 x 2 = 4, then 1 by 0.5. Width becomes 100 x 4 = 400 and height 40 x 4
        // x 0.5 = 80.
        btn.setScale(2f);
        btn.setScale(2f);
        btn.setScaleXY(1f, 0.5f);
        Assert.Equal(new Vector2(400f, 80f), btn.getContentSize());
    }

    [Fact]
    public void CaptionSettersReachThePopupButtonsCaption()
    {
        GzPopup popup = new GameObject("Popup").AddComponent<GzPopup>();
        popup.init(null, GzPopup.kPopupCommon, 640f, 1136f, "Title", "Message", (s, t) => { }, "OK");
        // The popup's OK button has tag 0, and its caption is a Text child.
        GzSpriteBtn btn = popup.GetComponentsInChildren<GzSpriteBtn>().First(b => b.getTag() == 0);
        btn.setText("Deal");
        btn.setFontSize(40);
        btn.setLineSpacing(1.5f);
        Text caption = btn.GetComponentInChildren<Text>();
        Assert.Equal(("Deal", 40, 1.5f), (caption.text, caption.fontSize, caption.lineSpacing));
    }

    [Fact]
    public void TouchHandlerRaisesTheEventsWithTheObjectUnderThePress()
    {
        NewButton(GzSpriteBtn.kButtonTypeCommon);
        List<string> seen = new List<string>();
        // The sender is null when no button lies under the press, and Unity's bool conversion
        // turns that into "none".
        Action<GameObject, Vector2> began = (sender, pos) => seen.Add($"began {(sender ? sender.name : "none")} {pos.x} {GzCommon.onButtonTouch}");
        Action<Vector2> moved = pos => seen.Add($"moved {pos.x}");
        Action<GameObject, Vector2> ended = (sender, pos) => seen.Add($"ended {(sender ? sender.name : "none")} {pos.x}");
        GzTouchHandler.OnTouchBegan += began;
        GzTouchHandler.OnTouchMoved += moved;
        GzTouchHandler.OnTouchEnded += ended;
        Touch(true, Vector3.zero);
        Touch(true, new Vector3(5f, 0f, 0f));
        Touch(false, new Vector3(5f, 0f, 0f));
        Tap(new Vector3(300f, 0f, 0f));
        // The events are static, so the handlers are removed before they can reach later tests.
        GzTouchHandler.OnTouchBegan -= began;
        GzTouchHandler.OnTouchMoved -= moved;
        GzTouchHandler.OnTouchEnded -= ended;
        // Screen x is world x plus half the screen width, 320 here, which gives 320, 325 and 620.
        // onButtonTouch is already set when the press on the button is reported. The tap raises no
        // moved event because its press and release share one point.
        Assert.Equal(new[] { "began Button 320 True", "moved 325", "ended Button 325", "began none 620 False", "ended none 620" }, seen);
    }
}
