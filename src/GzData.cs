namespace GzData
{
    /// <summary>
    /// Game-wide settings that the cards, popups and buttons read, and the touch state they share.
    /// </summary>
    public static class GzCommon
    {
        // Card back style, 1..5, as the theme slots and cards/01..05 run.
        public static int CARD_BACK_STYLE = 1;
        public static bool is3Card = false;
        public static bool isVegas = false;
        public static bool isSound = true;
        public static bool isLeftSide = false;
        // True while a sprite button holds the touch.
        public static bool onButtonTouch = false;
    }

    public enum eCardStatus
    {
        RESERVED,
        DECK,
    }

    // Any other type is a club.
    public enum eTypeCard
    {
        DIA,
        SPA,
        HAT,
    }

    // 2..10 are their own numbers.
    public enum eNumberCard
    {
        ACE = 1,
        JACK = 11,
        QUEEN = 12,
        KING = 13,
    }

    /// <summary>
    /// A card's saved state, put back by Card.setRestoreHistory on undo.
    /// </summary>
    public class CardInfo
    {
        public int status;
        public int slotNum;
        public int col;
        public int row;
        public bool isOpened;
        public float x;
        public float y;
        public float z;
        public int originIndex;
    }
}
