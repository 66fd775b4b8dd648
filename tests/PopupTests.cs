/*
 * Builds common, theme and option popups and taps their buttons to check the tags passed to the
 * callback, the button layout, which choice sprites are lit, and that a destroyed popup stops
 * answering. NewPopup gives every popup a 640 x 1136 size and the same message. Button finds a
 * child button by its tag, and Lit reads the sprite names of a run of consecutive tags, so a whole
 * row of choices is compared in one assertion.
 */
using System.Collections.Generic;
using System.Linq;
using GzData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopupTests : SceneTest
{
    /// <summary>
    /// The first button title gets tag 0, and otherTitles follow in order with tags 1, 2 and so on.
    /// </summary>
    static GzPopup NewPopup(int type, string title, GzFunc.GzCallbackFuncN callback, string btnTitle, params string[] otherTitles)
    {
        GzPopup popup = new GameObject("Popup").AddComponent<GzPopup>();
        popup.init(null, type, 640f, 1136f, title, "Message", callback, btnTitle, otherTitles);
        return popup;
    }

    /// <summary>
    /// First throws when no child carries the tag, so a missing button fails the test instead of
    /// returning null.
    /// </summary>
    static GzSpriteBtn Button(GzPopup popup, int tag) => popup.GetComponentsInChildren<GzSpriteBtn>().First(b => b.getTag() == tag);

    static string[] Lit(GzPopup popup, int firstTag, int count) =>
        Enumerable.Range(firstTag, count).Select(tag => Button(popup, tag).GetComponent<Image>().sprite.name).ToArray();

    [Fact]
    public void MessageButtonsGiveTheirTagsAndCloseGivesMinus99()
    {
        List<(GameObject sender, int tag)> got = new List<(GameObject, int)>();
        // Cancel is tag 0 and OK is tag 1; the close button answers with -99.
        GzPopup popup = NewPopup(GzPopup.kPopupCommon, "Title", (sender, tag) => got.Add((sender, tag)), "Cancel", "OK");
        Tap(Button(popup, 1).transform.position);
        Tap(Button(popup, -99).transform.position);
        Assert.Equal(new[] { 1, -99 }, got.Select(g => g.tag));
        // The sender handed to the callback is the tapped button's own GameObject.
        Assert.Same(Button(popup, 1).gameObject, got[0].sender);

        int calls = 0;
        popup.destroy();
        popup = new GameObject("Popup").AddComponent<GzPopup>();
        // This init takes a callback with no parameters, and both the OK button and the close
        // button call it.
        popup.init(null, GzPopup.kPopupCommon, 640f, 1136f, "Title", "Message", () => calls++, "OK");
        Tap(Button(popup, 0).transform.position);
        Tap(Button(popup, -99).transform.position);
        Assert.Equal(2, calls);
    }

    [Fact]
    public void ButtonsAreLaidOutByTheirNumberAndAnEmptyTitleDrawsNoHeader()
    {
        // common/popup is 830 x 560 and common/btn_empty 240 x 80.
        GzPopup one = NewPopup(GzPopup.kPopupCommon, string.Empty, (s, t) => { }, "A");
        // One button is centred at x 0. With a 560-high popup, y -210 lies 70 units above the
        // popup's bottom edge at -280.
        Assert.Equal(new Vector2(0f, -210f), (Vector2)Button(one, 0).getPosition());
        // An empty title string makes the popup create no Title child at all.
        Assert.DoesNotContain(one.GetComponentsInChildren<Transform>(), t => t.name == "Title");

        GzPopup two = NewPopup(GzPopup.kPopupCommon, "Title", (s, t) => { }, "A", "B");
        // Two buttons sit at plus and minus a quarter of the 830 width: 830 / 4 = 207.5.
        Assert.Equal(new Vector2(-207.5f, -210f), (Vector2)Button(two, 0).getPosition());
        Assert.Equal(new Vector2(207.5f, -210f), (Vector2)Button(two, 1).getPosition());
        Assert.Contains(two.GetComponentsInChildren<Transform>(), t => t.name == "Title");

        GzPopup three = NewPopup(GzPopup.kPopupCommon, "Title", (s, t) => { }, "A", "B", "C");
        // Three or more buttons are stacked in a centred column, one 80-unit button height apart:
        // -210, -290, -370.
        Assert.Equal(new[] { -210f, -290f, -370f }, Enumerable.Range(0, 3).Select(i => Button(three, i).getPosition().y));
        Assert.Equal(0f, Button(three, 2).getPosition().x);
    }

    [Fact]
    public void ThemeLightsTheCurrentStyleAndATapLightsTheTappedSlot()
    {
        // Styles are counted from 1 and slots from tag 200, so style 3 lights tag 202, the third
        // slot.
        GzCommon.CARD_BACK_STYLE = 3;
        List<int> tags = new List<int>();
        GzPopup popup = NewPopup(GzPopup.kPopupTheme, "Theme", (sender, tag) => tags.Add(tag), "OK");
        Assert.Equal(new[] { "bt_off", "bt_off", "bt_on", "bt_off", "bt_off" }, Lit(popup, 200, 5));

        // The callback only records the tag. The theme popup moves the lit slot to 204 by itself.
        Tap(Button(popup, 204).transform.position);
        Assert.Equal(new[] { 204 }, tags);
        Assert.Equal(new[] { "bt_off", "bt_off", "bt_off", "bt_off", "bt_on" }, Lit(popup, 200, 5));
    }

    // Draw and Scoring light their second choice when their flag is on, Sound and Handed their first.
    [Theory]
    [InlineData(-1)]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void OptionChoicesAreLitFromEachFlag(int flagOn)
    {
        // Each run sets at most one flag, and -1 leaves them all off. The panels hold tags 300 to
        // 307 in pairs: draw, scoring, sound, handed.
        GzCommon.is3Card = flagOn == 0;
        GzCommon.isVegas = flagOn == 1;
        GzCommon.isSound = flagOn == 2;
        GzCommon.isLeftSide = flagOn == 3;
        GzPopup popup = NewPopup(GzPopup.kPopupOption, "Options", (s, t) => { }, "OK");
        // The first choice is lit when "panel is Draw or Scoring" differs from "panel's flag is
        // on". For example, with flagOn 2, the sound panel has false != true, so its first choice
        // is lit.
        string[] expected = Enumerable.Range(0, 4).SelectMany(panel =>
            (panel < 2) != (panel == flagOn) ? new[] { "bt_on", "bt_off" } : new[] { "bt_off", "bt_on" }).ToArray();
        Assert.Equal(expected, Lit(popup, 300, 8));
    }

    [Fact]
    public void OptionTapGivesPanelAndChoiceAndSelectImgBtnRelightsThePair()
    {
        List<int> tags = new List<int>();
        GzPopup popup = null;
        // The variable is declared first so the lambda can use it. The option popup relights a
        // pair only when the callback calls selectImgBtn with the sender.
        popup = NewPopup(GzPopup.kPopupOption, "Options", (sender, tag) => { tags.Add(tag); popup.selectImgBtn(sender); }, "OK");
        // Tags 304 and 305 are the sound pair, and sound is on by default, so the first is lit.
        Assert.Equal(new[] { "bt_on", "bt_off" }, Lit(popup, 304, 2));
        Tap(Button(popup, 305).transform.position);
        Assert.Equal(new[] { 305 }, tags);
        Assert.Equal(new[] { "bt_off", "bt_on" }, Lit(popup, 304, 2));
    }

    [Fact]
    public void DestroyedPopupAndItsButtonsNoLongerAnswer()
    {
        int calls = 0;
        GzPopup popup = NewPopup(GzPopup.kPopupCommon, "Title", (s, t) => calls++, "OK");
        GzSpriteBtn ok = Button(popup, 0);
        Vector3 at = ok.transform.position;
        popup.destroy();
        Tap(at);
        Assert.Equal(0, calls);
        // Unity's bool conversion of a destroyed object is false, so this checks that both the
        // popup and its button were destroyed.
        Assert.False(popup || ok);
    }
}
