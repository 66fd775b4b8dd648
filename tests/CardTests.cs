using GzData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CardTests : SceneTest
{
    static Card NewCard(int type = (int)eTypeCard.DIA, int num = (int)eNumberCard.ACE, bool isOpen = false)
    {
        Card card = new GameObject("Card").AddComponent<Card>();
        card.init(0, type, num, isOpen);
        return card;
    }

    // The face, then the back, shown or not.
    static Image[] Images(Card card) => card.GetComponentsInChildren<Image>(true);

    /// <summary>
    /// The default GetComponentInChildren skips inactive objects, so this gives whichever of the
    /// face and back is currently active.
    /// </summary>
    static Image Shown(Card card) => card.GetComponentInChildren<Image>();

    [Fact]
    public void InitDrawsFaceAndBackThatRestyleAndTint()
    {
        GzCommon.CARD_BACK_STYLE = 3;
        Card open = NewCard((int)eTypeCard.SPA, 10, true);
        Assert.Equal("10_s", Shown(open).sprite.name);
        Assert.Equal("03", Images(open)[1].sprite.name);
        Card closed = NewCard();
        Assert.Same(Images(closed)[1], Shown(closed));

        GzCommon.CARD_BACK_STYLE = 5;
        open.setChangeStyle();
        Assert.Equal("05", Images(open)[1].sprite.name);

        open.setColor(new Color32(10, 20, 30, 255));
        // Green 20 comes back unchanged through Color and Color32, since 20 / 255 * 255 rounds to
        // 20.
        foreach (Image image in Images(open)) Assert.Equal(20, ((Color32)image.color).g);
    }

    [Theory]
    [InlineData((int)eTypeCard.DIA, (int)eNumberCard.ACE, "a_d")]
    [InlineData((int)eTypeCard.SPA, (int)eNumberCard.JACK, "j_s")]
    [InlineData((int)eTypeCard.HAT, (int)eNumberCard.QUEEN, "q_h")]
    [InlineData(3, (int)eNumberCard.KING, "k_c")]
    [InlineData((int)eTypeCard.HAT, 7, "7_h")]
    public void FaceNamesEachNumberAndSuitAndOtherTypesAreClubs(int type, int num, string face)
    {
        Assert.Equal(face, Images(NewCard(type, num))[0].sprite.name);
    }

    [Fact]
    public void FlipTurnsTwentyDegreesAFrameAndEndsFaceUp()
    {
        Card card = NewCard();
        card.setFlip();
        Player.Frame();
        // The first frame turns the card 20 degrees about y, so the quaternion's y is sin(10°),
        // about 0.1736, compared to four places.
        Assert.Equal(Quaternion.Euler(0f, 20f, 0f).y, card.transform.localRotation.y, 4);
        int frames = 1;
        for (; card.getIsRunning() && frames < 50; frames++) Player.Frame();
        // 180 degrees at 20 a frame gives 9 frames, counting the one already run.
        Assert.Equal(9, frames);
        Assert.True(card.getIsOpen());
        Assert.Same(Images(card)[0], Shown(card));
    }

    [Fact]
    public void FlipAndMoveAreIgnoredWhileAnAnimationRuns()
    {
        Card card = NewCard();
        card.setFlip();
        card.setMoveAction(new Vector3(100f, 0f, 0f), 0.1f);
        // The move requested during the flip is dropped, so x stays 0.
        Frames(20);
        Assert.Equal(0f, card.getPosition().x);

        card.setMoveAction(new Vector3(100f, 0f, 0f), 0.5f);
        Frames(2);
        card.setFlip();
        Frames(60);
        Assert.Equal(100f, card.getPosition().x);
    }

    [Fact]
    public void DelayedMoveWaitsAsRunningThenComesToFrontAndLandsExactly()
    {
        Card card = NewCard();
        NewCard();
        card.setMoveAction(new Vector3(100f, 50f, 0f), 0.2f, 0.1f);
        // 0.05 s is still inside the 0.1 s delay: the card counts as running but has not moved or
        // come to the front yet.
        Player.Frame(0.05f);
        Assert.True(card.getIsRunning());
        Assert.Equal(0f, card.getPosition().x);
        Assert.Equal(1, card.getSiblingIndex());

        // By 0.14 s the delay has passed, so the card is at the front (index 2) and part way
        // along.
        Frames(3, 0.03f);
        Assert.InRange(card.getPosition().x, 1f, 99f);
        Assert.Equal(2, card.getSiblingIndex());
        // After 0.44 s in all, well past the delay plus the 0.2 s move, the card rests exactly on
        // the target.
        Frames(10, 0.03f);
        Assert.False(card.getIsRunning());
        Assert.Equal(100f, card.getPosition().x);
        Assert.Equal(50f, card.getPosition().y);
    }

    [Fact]
    public void WrongMoveShakesThenPutsTheCardBack()
    {
        Card card = NewCard();
        card.setPosition(new Vector3(10f, 0f, 0f));
        card.setWrongAction(0.1f);
        // The shake goes 5 to the left of 10 first, then 5 to the right.
        Player.Frame(0.02f);
        Assert.Equal(5f, card.getPosition().x);
        Player.Frame(0.02f);
        Assert.Equal(15f, card.getPosition().x);
        Frames(5, 0.02f);
        Assert.False(card.getIsRunning());
        Assert.Equal(10f, card.getPosition().x);
    }

    [Fact]
    public void DragSelectsMovesAndRestoresPositionAndOrder()
    {
        Card card = NewCard();
        NewCard();
        card.setPosition(new Vector3(5f, 5f, 0f));
        card.setSelect();
        Assert.Equal(1.2f, card.transform.localScale.x, 4);
        card.bringToFront();
        card.setPosition(new Vector3(200f, 100f, 0f));
        Assert.Equal(2, card.getSiblingIndex());
        card.setSiblingIndex();
        Assert.Equal(1, card.getSiblingIndex());
        card.bringToFront();

        card.setRestorePos();
        Assert.Equal(5f, card.getPosition().x);
        Assert.Equal(1, card.getSiblingIndex());
        Assert.Equal(1f, card.transform.localScale.x);
        Assert.False(card.getIsSelect());

        card.setSelect();
        // Passing true with the position also ends the selection and its 1.2 scale.
        card.setPosition(new Vector3(300f, 0f, 0f), true);
        Assert.False(card.getIsSelect());
        Assert.Equal(1f, card.transform.localScale.x);
        card.setSelect();
        card.setUnSelect();
        Assert.False(card.getIsSelect());
        Assert.Equal(1f, card.transform.localScale.x);
    }

    [Fact]
    public void StateKeepsGridSlotAndStatusResetsAndUndoes()
    {
        Card card = NewCard(isOpen: true);
        card.setMatrix(2, 5);
        card.setSlotNum(3);
        card.setStatus((int)eCardStatus.RESERVED);
        Assert.Equal(2, card.getColumn());
        Assert.Equal(5, card.getRow());
        card.setStatus((int)eCardStatus.DECK);
        // Going to DECK clears the grid cell to -1.
        Assert.Equal(-1, card.getColumn());
        Assert.Equal(-1, card.getRow());

        // originIndex 0 puts the card back at sibling index 0.
        card.setRestoreHistory(new CardInfo { status = (int)eCardStatus.RESERVED, slotNum = 4, col = 1, row = 6, isOpened = false, x = 7f, y = 8f, originIndex = 0 });
        Assert.Equal(1, card.getColumn());
        Assert.Equal(6, card.getRow());
        Assert.Equal(4, card.getSlotNum());
        Assert.False(card.getIsOpen());
        Assert.Equal(8f, card.getPosition().y);
        Assert.Equal(0, card.getSiblingIndex());

        card.setStatus((int)eCardStatus.DECK);
        card.setMatrix(2, 5);
        card.setFlip();
        card.reset(new Vector3(1f, 2f, 0f));
        Assert.False(card.getIsOpen() || card.getIsRunning());
        Assert.Equal((int)eCardStatus.RESERVED, card.getStatus());
        Assert.Equal(-1, card.getColumn());
        Assert.Equal(-1, card.getSlotNum());
        Assert.Equal(2f, card.getPosition().y);

        card.destroy();
        Assert.False(card);
    }
}
