/*
 * Represents one playing card on a UI canvas. init builds a face image and a back image as child
 * objects and shows one of them, and the card records its board placement (status, row, column,
 * slot) for the game to read. The setters start one frame-driven animation at a time (flip, move
 * or shake), which Update advances through the shared isRunning, aniType, tick and rotate fields;
 * a move may first wait in the startAction coroutine. setSelect saves the position and draw order
 * so setRestorePos can undo a drag, and setRestoreHistory applies a saved CardInfo. init must run
 * before any method that touches the face or back objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GzData;

public class Card : MonoBehaviour
{
    /// <summary>
    /// Animation kinds stored in aniType. Update has cases for flip, move and wrong.
    /// </summary>
    public const int ACTION_FLIP  = 0;
    public const int ACTION_MOVE  = 1;
    public const int ACTION_WRONG = 2;
    public const int ACTION_HINT = 3;

    /// <summary>
    /// Added in Awake and sized to 88 by 134 through GzUtil.setRectSize. isTouchInRect tests
    /// against its size and scale.
    /// </summary>
    private RectTransform mRect = null;

    private int mIndex;
    private int mNum ;
    private int mType;

    /// <summary>
    /// True while Update is animating. getIsRunning also counts a move that is still waiting out
    /// its delay.
    /// </summary>
    private bool isRunning;
    private bool isOpened;
    private bool isSelect;
    private int slotNum;
    private int row;
    private int col;
    private int status;
    
    private int aniType;
    /// <summary>
    /// The accumulated Y angle of a flip. It rests at 0 or 180 because Update wraps 360 back to 0.
    /// </summary>
    private float rotate= 0f;

    /// <summary>
    /// The face image child, shown when the card is open.
    /// </summary>
    private GameObject fObject;
    /// <summary>
    /// The back image child, shown when the card is closed.
    /// </summary>
    private GameObject rObject;
    /// <summary>
    /// Position and sibling index saved by setSelect. An mOriginIdx of -1 means nothing is saved.
    /// </summary>
    private Vector3 originPos;
    private Vector3 targetPos;
    private int mOriginIdx;
    /// <summary>
    /// The total X and Y distance of the current move, fixed when setMoveAction is called.
    /// </summary>
    private float dist_x;
    private float dist_y;
    private float mDuration;
    /// <summary>
    /// The delay of a pending move. It stays non-zero until startAction resumes, which keeps
    /// getIsRunning true in the meantime.
    /// </summary>
    private float mDelay;
    
    /// <summary>
    /// Seconds elapsed in the current move or shake, reset when each one starts.
    /// </summary>
    private float tick;
    /// <summary>
    /// The number of shake steps taken, which decides each step's direction and size.
    /// </summary>
    private int vibCnt;


    void Awake()
    {
        this.isRunning = false;
        mRect = this.gameObject.AddComponent<RectTransform>();
        GzUtil.setRectSize(false,mRect, 88f,134f);

        // A row, column, slot or origin index of -1 means the card is not placed anywhere, and
        // RESERVED is the starting status.
        this.row = -1;
        this.col = -1;
        this.status = (int)eCardStatus.RESERVED;
        this.slotNum = -1;
        this.mOriginIdx = -1;
    }

    void Destroy()
    {

    }
    /// <summary>
    /// Creates fresh face and back children on each call, both at half scale and native sprite
    /// size, then shows one of them through setOpen.
    /// </summary>
    public void init(int index, int type, int num, bool isOpen = false)
    {
        mIndex  = index;
        mType   = type;
        mNum    = num;
        isOpened= isOpen;

        string typeStr = this.getTypeStr(type);
        string numStr  = this.getCardStr(num);

        //fObject
        this.fObject = new GameObject();
        this.fObject.transform.SetParent(this.transform);
        this.fObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        this.fObject.transform.localPosition = Vector3.zero;
        Image frontImg = this.fObject.AddComponent<Image>();
        // The face sprite path is the number string followed by the type letter. For example, num
        // eNumberCard.ACE with type eTypeCard.SPA gives "cards/a_s" before GzUtil.addImageSuffix.
        frontImg.sprite = Resources.Load<Sprite>(GzUtil.addImageSuffix(string.Format("cards/{0}_{1}",numStr,typeStr)));
        frontImg.SetNativeSize();

        //rObject
        this.rObject = new GameObject();
        this.rObject.transform.SetParent(this.transform);
        this.rObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        this.rObject.transform.localPosition = Vector3.zero;
        Image backImg = this.rObject.AddComponent<Image>();
        // The back sprite path writes CARD_BACK_STYLE with two digits, so 3 gives "cards/03".
        backImg.sprite = Resources.Load<Sprite>(GzUtil.addImageSuffix(string.Format("cards/{0:D2}",GzCommon.CARD_BACK_STYLE)));
        backImg.SetNativeSize();

        this.setOpen(isOpen);
    }

    /// <summary>
    /// Reloads only the back sprite from the current GzCommon.CARD_BACK_STYLE, so a style changed
    /// after init reaches existing cards. The face is left untouched.
    /// </summary>
    public void setChangeStyle()
    {
        Image bgImg = null;
        string imgName = string.Empty;

        bgImg = this.rObject.GetComponent<Image>();
        imgName = string.Format("cards/{0:D2}",GzCommon.CARD_BACK_STYLE);

        if(bgImg && !string.IsNullOrEmpty(imgName) ){
            bgImg.sprite = Resources.Load<Sprite>(GzUtil.addImageSuffix(imgName));
            bgImg.SetNativeSize();
        }
    }
    /// <summary>
    /// Has the same effect as setRowColumn: the first argument is the column and the second is the
    /// row.
    /// </summary>
    public void setMatrix(int _x, int _y)
    {
        this.col = _x;
        this.row = _y;
    }

    /// <summary>
    /// Moving to DECK clears row and column. Other statuses keep them, so callers must set them
    /// separately.
    /// </summary>
    public void setStatus(int _s)
    {
        this.status = _s;

        if(_s == (int)eCardStatus.DECK){
            this.row = -1;
            this.col = -1;
        }
    }

    public void setRowColumn(int x, int y){
        this.col = x;
        this.row = y;
    }

    public void setSlotNum(int num)
    {
        this.slotNum = num;
    }

    /// <summary>
    /// Tints the face and the back alike, so the colour holds whichever side is showing.
    /// </summary>
    public void setColor(Color32 color)
    {
        Image b = this.fObject.GetComponent<Image>();
        if(b){
            b.color = color;
        }

        Image a = this.rObject.GetComponent<Image>();
        if(a){
            a.color = color;
        }
    }

    /// <summary>
    /// Uses world rotation, clearing both the card's turn and the face's 180° pre-turn from
    /// setFlip, along with the flip angle.
    /// </summary>
    public void resetRotate()
    {
        this.rotate = 0f;
        this.transform.rotation = Quaternion.Euler(0f,0f,0f);
        this.fObject.transform.rotation = Quaternion.Euler(0f,0f,0f);
    }

    public int getStatus()
    {
        return this.status;
    }

    public int getIndex()
    {
        return this.mIndex;
    }

    public int getOriginIndex()
    {
        return this.mOriginIdx;
    }

    public int getSiblingIndex()
    {
        return this.transform.GetSiblingIndex();
    }

    public Vector3 getPosition()
    {
        return this.transform.localPosition;
    }

    public Vector3 getOriginPosition()
    {
        return this.originPos;
    }

    public int getCardType()
    {
        return this.mType;
    }

    public int getCardNum()
    {
        return this.mNum;
    }

    /// <summary>
    /// True while an animation runs or while a delayed move is waiting, because mDelay stays
    /// non-zero until startAction resumes.
    /// </summary>
    public bool getIsRunning()
    {
        bool b = true;
        if(this.isRunning == false && this.mDelay == 0f){
            b = false;
        }

        return b;
    }

    public int getRow(){
        return this.row;
    }

    public int getColumn(){
        return this.col;
    }

    public int getSlotNum()
    {
        return this.slotNum;
    }

    public bool getIsOpen(){
        return this.isOpened;
    }

    public bool getIsSelect()
    {
        return this.isSelect;
    }

    /// <summary>
    /// eTypeCard.DIA, SPA and HAT map to "d", "s" and "h". Any other value, including out-of-range
    /// ones, maps to "c".
    /// </summary>
    private string getTypeStr(int type)
    {
        string str = string.Empty;
        switch(type)
        {
        case (int)eTypeCard.DIA:
            str = "d";
            break;
        case (int)eTypeCard.SPA:
            str = "s";
            break;
        case (int)eTypeCard.HAT:
            str = "h";
            break;
        default:
            str = "c";
            break;
        }

        return str;
    }

    /// <summary>
    /// ACE, JACK, QUEEN and KING map to letters. Any other number is written in decimal without
    /// padding, so 7 gives "7".
    /// </summary>
    private string getCardStr(int num)
    {
        string str = string.Empty;
        switch(num)
        {
        case (int)eNumberCard.ACE: 
            str = "a";
            break;
        case (int)eNumberCard.JACK:
            str = "j";
            break;
        case (int)eNumberCard.QUEEN:
            str = "q";
            break;
        case (int)eNumberCard.KING:
            str = "k";
            break;
        default:
            str = string.Format("{0:D}",num);
            break;
        }
        return str;
    }

    /// <summary>
    /// Only the closing path zeroes the rotations, so a later flip starts from a flat card. Opening
    /// keeps whatever rotation the flip left.
    /// </summary>
    public void setOpen(bool isOpen)
    {
        this.isOpened = isOpen;

        if(isOpen)
        {
            this.fObject.SetActive(true);
            this.rObject.SetActive(false);
        }
        else
        {
            this.fObject.transform.rotation = Quaternion.Euler(0f,0f,0f);
            this.transform.rotation = Quaternion.Euler(0f,0f,0f);
            this.fObject.SetActive(false);
            this.rObject.SetActive(true);
        }
    }

    public void setFlip()
    {
        // Ignored while another animation runs or a delayed move waits; the turning itself happens
        // in Update, 20° per frame.
        if(this.getIsRunning()) return;

        this.aniType = Card.ACTION_FLIP;
        // The face child is turned 180° about Y. Once the card itself has turned 180°, the two
        // turns add up to a full turn and the face reads unmirrored.
        this.fObject.transform.rotation = Quaternion.Euler(0f,180f,0f);
        this.isRunning = true;
    }

    public void setMoveAction(Vector3 pos, float duration, float delay=0f)
    {
        // Ignored while an animation runs or a delayed move waits; the move is not queued.
        if(this.getIsRunning()) return;

        this.aniType = Card.ACTION_MOVE;
        this.targetPos = pos;
        this.mDuration = duration;
        this.mDelay = delay;
        // The distances are measured from the position at call time, not after the delay. The
        // final frame snaps to targetPos regardless.
        Vector3 cPos = this.transform.localPosition;
        this.dist_x = pos.x - cPos.x;
        this.dist_y = pos.y - cPos.y;

        StartCoroutine(startAction(delay));
    }

    IEnumerator startAction( float delay)
    {
        yield return new WaitForSeconds(delay);
        this.mDelay = 0f;
        // Moved to the last sibling so the moving card draws above the others.
        this.transform.SetAsLastSibling();
        this.isRunning = true;
        this.tick = 0f;
    }

    /// <summary>
    /// Unlike setFlip and setMoveAction, this does not check getIsRunning. It replaces whatever
    /// animation is running, and the shake returns to the position the card held at this call.
    /// </summary>
    public void setWrongAction(float duration)
    {
        this.aniType = Card.ACTION_WRONG;
        this.mDuration = duration;
        this.targetPos = this.transform.localPosition;

        this.vibCnt = 0;
        this.tick = 0f;
        this.isRunning = true;

    }

    /// <summary>
    /// When isDrop is set, this also clears the selection and the 1.2 selection scale.
    /// </summary>
    public void setPosition(Vector3 pos, bool isDrop = false)
    {
        this.transform.localPosition = pos;

        if(isDrop == true){
            this.isSelect = false;
            this.setScale(new Vector3(1f, 1f, 1f));
        }
    }

    public void setScale(Vector3 scale){
        this.transform.localScale = scale;
    }

    //Child Event
    public void setSelect()
    {
        // The position and index are saved before the card is enlarged, so setRestorePos can put
        // it back after a drag. The 1.2 scale marks the selected card.
        this.originPos = this.transform.localPosition;
        this.mOriginIdx = this.transform.GetSiblingIndex();
        
        this.setScale(new Vector3(1.2f, 1.2f, 1.2f));
        this.isSelect = true;
    }

    public void bringToFront()
    {
        this.transform.SetAsLastSibling();

    }
    /// <summary>
    /// Unlike setRestorePos, this keeps the saved origin position and index.
    /// </summary>
    public void setUnSelect()
    {
        this.isSelect = false;

        this.setScale(new Vector3(1f, 1f, 1f));
    }

    public void setSiblingIndex()
    {
        // Skipped when nothing has been saved, that is, when mOriginIdx is -1.
        if(this.mOriginIdx != -1){
            this.transform.SetSiblingIndex(this.mOriginIdx);
        }
    }
    
    /// <summary>
    /// Undoes setSelect, then clears the saved origin so that later calls to setSiblingIndex do
    /// nothing.
    /// </summary>
    public void setRestorePos()
    {
        this.setPosition(this.originPos);
        this.setScale(new Vector3(1f, 1f, 1f));
        this.transform.SetSiblingIndex(this.mOriginIdx);

        this.originPos = Vector3.zero;
        this.mOriginIdx = -1;
        this.isSelect = false;
    }

    public void setRestoreHistory(CardInfo info)
    {
        // Status is set before row and column because setStatus clears them for DECK, so the saved
        // row and column are what remain.
        this.setStatus(info.status);
        this.setSlotNum(info.slotNum);
        this.setRowColumn(info.col, info.row);
        this.setOpen(info.isOpened);

        Vector3 pos = new Vector3(info.x, info.y, info.z);
        this.setPosition(pos);
        this.setScale(new Vector3(1f, 1f, 1f));
        // Rotation is reset after setOpen so that a card restored open also lies flat.
        this.resetRotate();

        this.transform.SetSiblingIndex(info.originIndex);
    }

    
    void Update()
    {
        if(!this.isRunning) return;

        switch(this.aniType)
        {
        case Card.ACTION_WRONG:
            this.tick += Time.deltaTime;
            Vector3 cPos = this.transform.localPosition;
            if(this.tick >= this.mDuration){
                this.isRunning = false;

                this.vibCnt = 0;
                this.transform.localPosition = this.targetPos;
            }
            else{
                // Each frame moves the card 10 units left or right in turn, with half steps at
                // vibCnt 0 and 5. The steps -5, +10, -10, +10, -10, +5 bring it back to the start
                // after six frames, and later frames swing between the start and 10 units left.
                // Once tick reaches mDuration it snaps back to targetPos.
                bool isHalfStep = false;
                if(this.vibCnt == 0 || this.vibCnt == 5) isHalfStep = true;
                float shakeDistance = 10f;
                int dir = this.vibCnt % 2 == 0 ? -1 : 1;
                this.transform.localPosition = new Vector3(cPos.x + (shakeDistance*dir*(isHalfStep ? 0.5f : 1f)), cPos.y, cPos.z);
                this.vibCnt ++;
            }
            break;
        case Card.ACTION_MOVE:
            // Each frame moves by the share of the duration that elapsed. For example, a 0.5 s
            // move with a 0.1 s frame covers 20% of dist_x and dist_y. The frame that reaches
            // mDuration snaps to targetPos instead, which absorbs rounding.
            float lastTick = this.tick;
            this.tick += Time.deltaTime;
            if(this.tick >= this.mDuration){
                this.isRunning = false;
                this.transform.localPosition = this.targetPos;
            }
            else{
                float moveX = ((this.tick - lastTick) / this.mDuration) * this.dist_x;
                float moveY = ((this.tick - lastTick) / this.mDuration) * this.dist_y;

                Vector3 pos = this.transform.localPosition;
                this.transform.localPosition = new Vector3(pos.x + moveX, pos.y + moveY, pos.z);
            }
            break;
        case Card.ACTION_FLIP:
            // Checked half a 20° step ahead, so the swap falls on the step that passes the card's
            // edge: the face shows from 90° and the back from 270°. A flip stops at the next
            // multiple of 180 after 9 frames.
            if((this.rotate + 10f) % 90f == 0)
            {
                if((this.rotate + 10f) % 270f == 0){
                    this.fObject.SetActive(false);
                    this.rObject.SetActive(true);
                }else{
                    this.fObject.SetActive(true);
                    this.rObject.SetActive(false);
                }
            }
            this.rotate += 20f;

            // A flip ends at each multiple of 180. At 360 the angle wraps to 0, and setOpen(true)
            // then shows the face.
            if(this.rotate % 180f == 0){
                this.isRunning = false;
                this.rotate = this.rotate % 360f == 0 ? 0f : this.rotate;
                this.setOpen(true);
            }
            this.transform.localRotation = Quaternion.Euler(0f,this.rotate,0f);
            break;
        }
    }

    /// <summary>
    /// Converts a screen point into design units of 640 by 1136, measured from the screen centre.
    /// When the screen is relatively wider than the design, the height is matched to 1136;
    /// otherwise the width is matched to 640. The rgW and rgH terms cancel, leaving pos*rate minus
    /// half the scaled screen. For example, on a 720 by 1280 screen the rate is 640/720, so the
    /// centre (360, 640) maps to (0, 0).
    /// </summary>
    private Vector2 convertPos(Vector2 pos)
    {
        float w = Screen.width;//720
        float h = Screen.height;//1280
        float designW = 640f;
        float designH = 1136f;
        float rate = 1f;
        float rateW = w/designW;
        float rateH = h/designH;
        if(rateW >= rateH){
            rate = designH/h;
        }
        else{
            rate = designW/w;
        }
        float rW = w*rate;
        float rH = h*rate;
        float rgW = (rW - designW);
        float rgH = (rH - designH);
        float pW = (pos.x*rate) - ((rW/2) - (rgW/2));
        float pH = (pos.y*rate) - ((rH/2) - (rgH/2));
        return new Vector2(pW-(rgW/2), pH-(rgH/2));
    }

    /// <summary>
    /// Hit-tests against the card's rect centred on localPosition, with its size multiplied by
    /// localScale and the edges inclusive. The point must be in the same space as localPosition.
    /// For example, an 88-wide rect at scale 1.2 spans 105.6 units.
    /// </summary>
    private bool isTouchInRect(Vector2 touch)
    {
        if(this.mRect == null)
        {
            return false;
        }

        Vector2 rectSize = this.mRect.rect.size;
        Vector2 rectPos  = this.mRect.localPosition;
        Vector2 rectScale= this.mRect.localScale;
        

        if(touch.x >= (rectPos.x - (rectSize.x * rectScale.x)/2) && 
           touch.x <= (rectPos.x + (rectSize.x * rectScale.x)/2) &&
           touch.y >= (rectPos.y - (rectSize.y * rectScale.y)/2) && 
           touch.y <= (rectPos.y + (rectSize.y * rectScale.y)/2))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the card to a face-down, unplaced RESERVED state. It stops Update's animation by
    /// clearing isRunning and setting aniType to -1.
    /// </summary>
    public void reset(Vector3 pos){
        this.setOpen(false);
        this.setStatus((int)eCardStatus.RESERVED);
        this.setPosition(pos);
        this.setRowColumn(-1, -1);
        this.setSlotNum(-1);
        this.resetRotate();

        this.isRunning = false;
        this.aniType = -1;
    }

    /// <summary>
    /// Destroys the whole card GameObject, including the face and back children.
    /// </summary>
    public void destroy(){
        Destroy(this.gameObject);
    }
}
