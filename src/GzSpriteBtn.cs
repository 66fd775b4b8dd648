/*
 * Turns a GameObject into a sprite button with a 2D collider, driven by the shared static touch
 * events of GzTouchHandler rather than by Unity UI input. init loads the sprites, adds the Image
 * and collider, and records one of three click routes: a no-argument delegate, a tagged delegate,
 * or SendMessage to a target. Every button hears every touch event, but only one whose
 * isSpriteTouch flag was raised through isSpriteTouched reacts. That button presses on begin,
 * cancels if the touch drifts more than 20 units, and fires on end. The button type decides how
 * the pressed, selected and disabled looks are shown: colour tints, an overlaid select image, or a
 * sprite swap.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GzSpriteBtn : MonoBehaviour {

	/// <summary>
	/// Button type decides how setPressed, setSelect and setEnabled change the look. Color tints
	/// the images, and Overlap adds a select image for press and select but tints for lock. Any
	/// other value swaps sprites.
	/// </summary>
	public const int kButtonTypeCommon = 0;
	public const int kButtonTypeColor = 1;
	public const int kButtonTypeOverlap = 2;//common button + select image
	public const int kButtonTypeJelly = 3;

	/// <summary>
	/// Tint states used by changeColor: normal is white, enter is light grey, press is dark grey
	/// and lock is Color.gray.
	/// </summary>
	const int BUTTON_STATUS_NORMAL = 0;
	const int BUTTON_STATUS_ENTER = 1;
	const int BUTTON_STATUS_PRESS = 2;
	const int BUTTON_STATUS_LOCK = 3;

	private GameObject mGameObject;
	private Transform mTransform;
	private Button button;
	private Image img;
	/// <summary>
	/// Looked up on every access, this returns the first active GzTextLabel on this object or below
	/// it, or null. The text setters check for null before using it.
	/// </summary>
	private GzTextLabel childText { get { return GetComponentInChildren<GzTextLabel>(); } }
	private RectTransform rect;

	private GameObject pTarget;		//目标对像
	private GameObject selectNode;
	private int TAG;		//目标UID
	private string pCallback;	//目标回调

	private GzFunc.GzCallbackFunc callbackDelegate = null;
	private GzFunc.GzCallbackFuncN callbackNDelegate = null;

	Vector2 beginPos;

	Sprite norSprite;
	Sprite pressSprite;
	Sprite lockSprite;

	/// <summary>
	/// isSpriteTouch marks this button as the owner of the current touch. isClick is true between a
	/// press and its end or cancel. isSelect is the persistent selected state that is restored
	/// after each press.
	/// </summary>
	bool isSpriteTouch;
	bool isClick;
	bool isSelect;
	bool isEnabled;
	int btnType;

	bool isNeedCircle;

	public GameObject child;
	
	void Awake ()
	{
		// Static events hold this instance, so OnDestroy must remove the handlers or destroyed
		// buttons would still be invoked.
		GzTouchHandler.OnTouchBegan += OnTouchBegan;
		GzTouchHandler.OnTouchMoved += OnTouchMoved;
		GzTouchHandler.OnTouchEnded += OnTouchEnded;

		mGameObject = gameObject;
		mTransform = transform;

		isSpriteTouch = false;
		isEnabled = true;
		isClick = false;
		isSelect = false;

		callbackDelegate = null;
		callbackNDelegate = null;
	}

	void OnDestroy ()
	{
		GzTouchHandler.OnTouchBegan -= OnTouchBegan;
		GzTouchHandler.OnTouchMoved -= OnTouchMoved;
		GzTouchHandler.OnTouchEnded -= OnTouchEnded;
	}

	/// <summary>
	/// Each init overload sets only one click route before calling initLayer. A null delegate fails
	/// at this line.
	/// </summary>
	public void init (Transform _parent, string _btnName, string _norImg, string _pressImg, int _btnTag, int _btnType, GzFunc.GzCallbackFuncN _callback, bool isNeedCircleCollider = false) {
		callbackNDelegate = new GzFunc.GzCallbackFuncN (_callback.Invoke);
		initLayer (_parent, _btnName, _norImg, _pressImg, _btnTag, _btnType, isNeedCircleCollider);
	}

	public void init (Transform _parent, string _btnName, string _norImg, string _pressImg, int _btnTag, int _btnType, GzFunc.GzCallbackFunc _callback, bool isNeedCircleCollider = false) {
		callbackDelegate = new GzFunc.GzCallbackFunc (_callback.Invoke);
		initLayer (_parent, _btnName, _norImg, _pressImg, _btnTag, _btnType, isNeedCircleCollider);
	}

	/// <summary>
	/// On click, pTarget receives a SendMessage call to the method named _callback, with TAG as its
	/// argument.
	/// </summary>
	public void init (Transform _parent, string _btnName, string _norImg, string _pressImg, int _btnTag, int _btnType, GameObject _target, string _callback, bool isNeedCircleCollider = false) {
		pTarget = _target;
		pCallback = _callback;
		initLayer (_parent, _btnName, _norImg, _pressImg, _btnTag, _btnType, isNeedCircleCollider);
	}

	/// <summary>
	/// Must run before any setter, because rect and img are assigned here.
	/// </summary>
	void initLayer(Transform _parent, string _btnName, string _norImg, string _pressImg, int _btnTag, int _btnType, bool isNeedCircleCollider = false)
	{
		TAG = _btnTag;
		isNeedCircle = isNeedCircleCollider;
		btnType = _btnType;
		mGameObject.transform.SetParent (_parent);
		mTransform.name = _btnName;
		mTransform.localScale = new Vector3 (1f, 1f, 1f);

		norSprite = Resources.Load<Sprite> (GzUtil.addImageSuffix(_norImg));
		// pressSprite is loaded only when a press image name is given; otherwise it stays null,
		// and the sprite-swap branches assign that null.
		if (!string.Equals(_pressImg, string.Empty))
			pressSprite = Resources.Load<Sprite> (GzUtil.addImageSuffix(_pressImg));

		img = mGameObject.AddComponent<Image> ();
		img.sprite = norSprite;
		img.SetNativeSize ();
		rect = mGameObject.GetComponent<RectTransform>();

		// Sets the world position to the origin. Callers then place the button in local space with
		// setPosition.
		rect.position = Vector3.zero;

		// The collider follows the native sprite size: a 120x60 sprite gets a 120x60 box, or a
		// circle of radius 60 when isNeedCircleCollider is set.
		if (isNeedCircleCollider) {
			CircleCollider2D collider = mGameObject.AddComponent<CircleCollider2D>();
			collider.radius = rect.rect.size.x * 0.5f;
		} else {
			BoxCollider2D collider = mGameObject.AddComponent<BoxCollider2D>();
			collider.size = rect.rect.size;
		}
	}

	/// <summary>
	/// Resizes the rect and refits whichever collider initLayer added, so touches keep matching the
	/// visible area.
	/// </summary>
	public void setContentSize(float w, float h) {
		GzUtil.setRectSize(false, rect, w, h);
		if (isNeedCircle) {
			CircleCollider2D collider = mGameObject.GetComponent<CircleCollider2D>();
			collider.radius = rect.rect.size.x * 0.5f;
		} else {
			BoxCollider2D collider = mGameObject.GetComponent<BoxCollider2D>();
			collider.size = rect.rect.size;
		}
	}
	
	public void addChild(GameObject child) {
		child.transform.SetParent (transform);
	}
	
	/// <summary>
	/// Multiplies the current scale rather than setting it, so two calls with 0.5 leave the button
	/// at a quarter of its size.
	/// </summary>
	public void setScale(float factor) {
		rect.localScale = new Vector3 (rect.localScale.x * factor,
		                               rect.localScale.y * factor,
		                               rect.localScale.z * factor);
	}
	
	/// <summary>
	/// The second factor scales y, and z is left unchanged.
	/// </summary>
	public void setScaleXY(float factorX, float factorZ) {
		rect.localScale = new Vector3 (rect.localScale.x * factorX,
		                               rect.localScale.y * factorZ,
		                               rect.localScale.z);
	}

	public Vector2 getRectSize(){
		return rect.rect.size;
	}

	public Vector3 getPosition() {
		return rect.transform.localPosition;
	}
	
	public void setPosition(Vector3 pos) {
		rect.transform.localPosition = pos;
	}
	
	public void setPressed (bool flag) {
		switch (this.btnType) {
			case kButtonTypeColor:
				changeColor (flag ? BUTTON_STATUS_PRESS : BUTTON_STATUS_NORMAL);
				break;
			case kButtonTypeOverlap:
				setSelectImg (flag);
				break;
			default:
				img.sprite = flag ? pressSprite : norSprite;
				break;
		}
	}

	public void setSelect(bool flag) {
		isSelect = flag;
		switch (this.btnType) {
			case kButtonTypeColor:
				changeColor (flag ? BUTTON_STATUS_ENTER : BUTTON_STATUS_NORMAL);
				break;
			case kButtonTypeOverlap:
				setSelectImg (flag);
				break;
			default:
				img.sprite = flag ? pressSprite : norSprite;
				break;
		}
	}
	
	public bool getIsSelect() {
		return isSelect;
	}

	/// <summary>
	/// A true call replaces any earlier "Select" child with a new one; a false call destroys it.
	/// </summary>
	public void setSelectImg(bool flag) {
		if (flag) {
			// Destroy is deferred to the end of the frame, so for that frame the old and the new
			// Select child both exist.
			if (selectNode != null)
				UnityEngine.Object.Destroy(selectNode);
			selectNode = new GameObject ("Select");
			addChild(selectNode);
			Image selectImg = selectNode.AddComponent<Image>();
			selectImg.sprite = Resources.Load<Sprite>(GzUtil.addImageSuffix("common/btn_select"));
			selectImg.SetNativeSize();
			selectNode.transform.localPosition = Vector3.zero;
			selectNode.transform.localScale = new Vector3(1f, 1f, 1f);
		} else {
			if (selectNode == null)
				return;
			UnityEngine.Object.Destroy(selectNode);
		}
	}

	private void changeColor(int status) {
		// Tints every active Image on this object and below it. That includes the select overlay
		// and any child image, such as the theme thumbnails the popup places under its buttons.
		Image[] imgs = transform.GetComponentsInChildren<Image> ();
		switch (status) {
			case BUTTON_STATUS_ENTER:
				for (int i = 0; i < imgs.Length; i++) {
					imgs[i].color = new Color32(196, 196, 196, 255);
				} 
				break;
			case BUTTON_STATUS_PRESS:
				for (int i = 0; i < imgs.Length; i++) {
					imgs[i].color = new Color32(96, 96, 96, 255);
				} 
				break;
			case BUTTON_STATUS_LOCK:
				for (int i = 0; i < imgs.Length; i++) {
					imgs[i].color = Color.gray;
				} 
				break;
			default:
				for (int i = 0; i < imgs.Length; i++) {
					imgs[i].color = Color.white;
				}
				break;
		}

	}
	
	/// <summary>
	/// Enabled shows the normal look; disabled shows the lock tint (Color, Overlap) or the pressed
	/// sprite (other types).
	/// </summary>
	public void setEnabled (bool _isEnable) {
		isEnabled = _isEnable;
		switch (this.btnType) {
			case kButtonTypeColor:
			case kButtonTypeOverlap:
				changeColor (_isEnable ? BUTTON_STATUS_NORMAL : BUTTON_STATUS_LOCK);
				break;
			default:
				img.sprite = _isEnable ? norSprite : pressSprite;
				break;
		}
	}
	
	public bool getEnabled () {
		return isEnabled;
	}

	/// <summary>
	/// Used when a touch drifts away. It clears the click, the shared onButtonTouch flag and the
	/// touch ownership, then setSelect redraws the selected or normal look.
	/// </summary>
	private void setCancel() {
		isClick = false;
		GzData.GzCommon.onButtonTouch = false;
		isSpriteTouch = false;
		setSelect (isSelect);
	}

	/// <summary>
	/// Order of preference is the no-argument delegate, then the tagged delegate, then SendMessage.
	/// The last route relies on the target-and-method init overload having set pTarget.
	/// </summary>
	private void callbackOnClick(GameObject sender) {
		if (callbackDelegate != null) {
			callbackDelegate.Invoke ();
		} else if (callbackNDelegate != null) {
			callbackNDelegate.Invoke (sender, TAG);
		} else {
			pTarget.SendMessage (pCallback, TAG);
		}
	}

	public void setName(string name) {
		mTransform.name = name;
	}
	
	public void setText(string str) {
		if (childText)
			childText.setText(str);
	}
	
	public void setLineSpacing(float lineSpacing) {
		if (childText)
			childText.setLineSpacing(lineSpacing);
	}
	
	/// <summary>
	/// Assigning parent keeps the world position rather than the local one.
	/// </summary>
	public void setParent(Transform trans) {
		mGameObject.transform.parent = trans;
	}

	public void setFont(string fontName) {
		Font font = Resources.Load<Font>("Fonts/" + fontName);
		if (childText)
			childText.setFont(font);
	}

	public void setFontSize (int size) {
		if (childText)
			childText.setFontSize(size);
	}
	
	public void setVisible (bool isShow) {
		mGameObject.SetActive (isShow);
	}

	/// <summary>
	/// Uses activeInHierarchy, so this is false while any parent is inactive, even after
	/// setVisible(true).
	/// </summary>
	public bool getVisible () {
		return mGameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// Returns the size after local scale: a 200x80 rect at scale 0.5 reports 100x40, which the
	/// popup uses to stack its buttons.
	/// </summary>
	public Vector2 getContentSize() {
		return new Vector2 (rect.rect.size.x * rect.localScale.x, rect.rect.size.y * rect.localScale.y);
	}

	public Vector3 getScale() {
		return rect.localScale;
	}

	public int getBtnType() {
		return btnType;
	}

	public int getTag() {
		return TAG;
	}

	void Update () {
	
	}

	/// <summary>
	/// Called from outside to claim the current touch for this button. Raising the flag also sets
	/// the shared onButtonTouch flag.
	/// </summary>
	public void isSpriteTouched(bool flag) {
		isSpriteTouch = flag;
		if (flag)
			GzData.GzCommon.onButtonTouch = true;
	}

	/// <summary>
	/// A disabled button that was claimed gives up the claim and the shared flag. Otherwise, only
	/// an enabled, claimed button that is not already mid-click shows the pressed look and records
	/// where the touch began.
	/// </summary>
	void OnTouchBegan(GameObject sender, Vector2 touchPos) {
		if ((!isEnabled) && (isSpriteTouch)) {
			isSpriteTouch = false;
			GzData.GzCommon.onButtonTouch = false;
			return;
		}
		if ((!isEnabled) || (!isSpriteTouch) || (isClick))
			return;
		GzData.GzCommon.onButtonTouch = true;
		setPressed (true);
		beginPos = touchPos;
		isClick = true;
	}

	void OnTouchMoved(Vector2 touchPos) {

		if ((!isEnabled) || (!isSpriteTouch))
			return;
		
		// Drifting more than 20 units cancels the press. Cancelling clears isSpriteTouch, so the
		// later end event is ignored.
		if (isClick) {
			if (Vector2.Distance (beginPos, touchPos) > 20f)
				setCancel ();
		}
	}

	/// <summary>
	/// Restores the look, re-applying selection if it is set, and fires the click only when the end
	/// point is within 20 units of the start. The claim is released either way. For example, a
	/// touch from (100, 100) to (112, 116) travels exactly 20, and the click still fires.
	/// </summary>
	void OnTouchEnded(GameObject sender, Vector2 touchPos) {
		if ((!isEnabled) || (!isSpriteTouch))
			return;
		
		setPressed (false);
		if (isSelect)
			setSelect (true);
		
		
		if (isClick) {
			//点击回调
			if (Vector2.Distance (beginPos, touchPos) <= 20f) {
				callbackOnClick (sender);
			}
		}
		isClick = false;
		if (isSpriteTouch) {
			GzData.GzCommon.onButtonTouch = false;
			isSpriteTouch = false;
		}
	}

	void convertToNodeSpace(Vector2 pos) {
		Vector2 resultPos = Vector2.zero;
		Transform parent = transform.parent;
		RectTransform parentRect = parent.GetComponent<RectTransform>();

		Vector3 vec = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 10f));
	}
}
