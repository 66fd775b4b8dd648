/*
 * Builds a popup out of UI GameObjects created at run time and passes its button clicks on to the
 * caller's delegate. A caller adds this component and then calls one init overload. That overload
 * stores the size and one callback. initLayer then creates the background, the close button and an
 * optional title. It then branches on type into the theme row, the option toggles or the common
 * message with its buttons. Each button is a GzSpriteBtn whose tag identifies it: -99 for close, 0
 * upward for common buttons, 200 upward for themes and 300 upward for options. Clicks return
 * through callbackOnClick, which prefers the no-argument delegate, or through callbackOnTheme,
 * which also relights the chosen theme and needs the tagged delegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class GzPopup : MonoBehaviour
{

	/// <summary>
	/// Popup type values passed to init. Any value other than kPopupTheme or kPopupOption gets the
	/// common message-and-buttons layout, and only kPopupTheme swaps the background sprite.
	/// </summary>
	public const int kPopupCommon = 0;
	public const int kPopupTheme = 1;
	public const int kPopupOption = 2;
	
	#region Base

	/// <summary>
	/// Each init overload sets only one of these. callbackOnClick checks the no-argument one first,
	/// so it wins if both are ever set.
	/// </summary>
	private GzFunc.GzCallbackFunc callbackDelegate = null;
	private GzFunc.GzCallbackFuncN callbackNDelegate = null;
	private GzFunc.GzCallbackFuncND callbackNDDelegate = null;
	
	/// <summary>
	/// mType records the type given to initLayer. size_x and size_y hold the sizes from init and
	/// are read by the overlay-building initLayer overload.
	/// </summary>
	private int mType;
	private float size_x;
	private float size_y;

	/// <summary>
	/// Awake runs when the component is added, before init, so clearing the delegates here cannot
	/// undo what init stores later. The popup is also centred on its parent.
	/// </summary>
	void Awake ()
	{
		callbackDelegate = null;
		callbackNDelegate = null;
		transform.localPosition = Vector3.zero;
	}

	#endregion
	
	#region Create Layer
	/// <summary>
	/// Every button, including close, triggers this same argument-free call, so the caller cannot
	/// tell them apart. A null func fails at this line rather than at click time.
	/// </summary>
	public void init (Transform parent, int type, float _x, float _y, string title, string msg, GzFunc.GzCallbackFunc func, string btnTitle, params string[] otherTitles) {
		size_x = _x;
		size_y = _y;
		callbackDelegate = new GzFunc.GzCallbackFunc(func.Invoke);
		initLayer (parent, type, title, msg, btnTitle, otherTitles);
	}
	
	/// <summary>
	/// The callback receives the pressed button's GameObject and tag, so the caller can tell close
	/// (-99) from the others. Theme popups need this overload because callbackOnTheme ignores the
	/// no-argument delegate.
	/// </summary>
	public void init (Transform parent, int type, float _x, float _y, string title, string msg, GzFunc.GzCallbackFuncN funcN, string btnTitle, params string[] otherTitles) {
		size_x = _x;
		size_y = _y;
		callbackNDelegate = new GzFunc.GzCallbackFuncN(funcN.Invoke);
		initLayer (parent, type, title, msg, btnTitle, otherTitles);
	}
	
	/// <summary>
	/// Puts a translucent black overlay, sized from size_x and size_y, behind the standard
	/// background. It then builds the message and buttons with the same placement rules as
	/// createCommonPopup, but adds no title or close button.
	/// </summary>
	void initLayer(Transform parent, string msg, string btnTitle, params string[] otherTitles)
	{
		// Create Node
		GameObject overlayNode = new GameObject ("Overlay");
		overlayNode.transform.SetParent (transform, true);
		overlayNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		overlayNode.transform.localPosition = Vector3.zero;
		Image overlayImg = overlayNode.AddComponent<Image> ();
		overlayImg.color = new Color32 (0, 0, 0, 96);

		GzUtil.setRectSize (false, overlayNode.GetComponent<RectTransform>(), size_x, size_y);

		GameObject bgNode = new GameObject ("BG");
		bgNode.transform.SetParent (transform, true);
		bgNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		bgNode.transform.localPosition = Vector3.zero;
		Image bgImg = bgNode.AddComponent<Image> ();
		bgImg.sprite = Resources.Load<Sprite> (GzUtil.addImageSuffix("common/popup"));
		bgImg.SetNativeSize ();
		
		RectTransform bgRect = bgNode.GetComponent<RectTransform> ();
		Vector2 bgsize = bgRect.rect.size;

		GameObject messageNode = new GameObject ("Message");
		messageNode.transform.SetParent (bgNode.transform, true);
		messageNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		GzTextLabel messageLabel = messageNode.AddComponent<GzTextLabel> ();
		messageLabel.init (messageNode.transform, msg, 30, false, bgsize.x - 50, 240f, 1);
		messageLabel.setPosition(new Vector3(0, 0, 0));
		messageLabel.setDimensions(bgsize.x - 50);

		int buttonsNum = 1 + otherTitles.Length;
		for (int i = 0; i < buttonsNum; i++) {
			string subtitle = (i == 0) ? btnTitle : otherTitles[i - 1];
			GameObject btnNode = new GameObject ("Cancel");
			btnNode.transform.SetParent (bgNode.transform, true);
			btnNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzSpriteBtn btn = btnNode.AddComponent<GzSpriteBtn> ();
			btn.init (btnNode.transform, subtitle, "common/btn_empty", string.Empty, i,
			          GzSpriteBtn.kButtonTypeColor, new GzFunc.GzCallbackFuncN (callbackOnClick), false);
			if (buttonsNum > 2) {
				btn.setPosition (new Vector3 (0f, -bgRect.rect.size.y / 2 + 30f + btn.getContentSize ().y / 2 - btn.getContentSize ().y * i, 0f));
			} else if(buttonsNum > 1) {
				float posX = (i == 0) ? -bgRect.rect.size.x / 4 : bgRect.rect.size.x / 4;
				btn.setPosition (new Vector3 (posX, -bgRect.rect.size.y / 2 + btn.getContentSize ().y / 2 + 30f, 0f));
			} else {
				btn.setPosition (new Vector3 (0f, -bgRect.rect.size.y / 2 + btn.getContentSize ().y / 2 + 30f, 0f));
			}
			
			RectTransform node = btnNode.GetComponent<RectTransform>();
			GameObject cancelTextNode = new GameObject ("Text");
			cancelTextNode.transform.SetParent (btnNode.transform, true);
			cancelTextNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzTextLabel cancelT = cancelTextNode.AddComponent<GzTextLabel> ();
			cancelT.init (cancelTextNode.transform, subtitle, 27, false, node.rect.size.x, node.rect.size.y, 1);
			cancelT.setPosition (new Vector3 (0f, 5f, 0f));
		}
	}
	
	/// <summary>
	/// Shared layout for every popup type. The background is created and sized first, then the
	/// close button and title are placed from its size, and finally the type-specific content is
	/// added under the background.
	/// </summary>
	void initLayer(Transform parent, int type, string title, string msg, string btnTitle, params string[] otherTitles)
	{
		mType = type;
		GameObject bgNode = new GameObject ("BG");
		bgNode.transform.SetParent (transform, true);
		bgNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		bgNode.transform.localPosition = Vector3.zero;
		Image bgImg = bgNode.AddComponent<Image> ();
		// SetNativeSize makes bgsize the sprite's own pixel size, and every later offset in the
		// popup is measured from it.
		bgImg.sprite = Resources.Load<Sprite> (GzUtil.addImageSuffix(string.Format ("common/{0}", type == kPopupTheme ? "theme_popup" : "popup")));
		bgImg.SetNativeSize ();
		
		RectTransform bgRect = bgNode.GetComponent<RectTransform> ();
		Vector2 bgsize = bgRect.rect.size;

		// The close button hangs off the popup root, not the background, and uses tag -99, which
		// selectImgBtn(int) skips so its sprite is never replaced. It sits 45 and 33 in from the
		// top-right corner, which is (255, 167) on a 600x400 background.
		GameObject closeNode = new GameObject ();
		closeNode.transform.SetParent (transform, true);
		closeNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		GzSpriteBtn closeBtn = closeNode.AddComponent<GzSpriteBtn> ();
		closeBtn.init (closeNode.transform, "CloseBtn", "common/bt_close", string.Empty, -99, GzSpriteBtn.kButtonTypeColor, new GzFunc.GzCallbackFuncN (callbackOnClick), false);
		closeBtn.setPosition (new Vector3 (bgsize.x / 2 - 45f, bgsize.y / 2 - 33f, 0f));

		// title must not be null. An empty title adds no label; any other title is drawn white
		// with a shadow, left-aligned, 45 below the top edge.
		if (!title.Equals(string.Empty)) {
			GameObject titleNode = new GameObject ("Title");
			titleNode.transform.SetParent (bgNode.transform, true);
			titleNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzTextLabel titleLabel = titleNode.AddComponent<GzTextLabel> ();
			titleLabel.init (titleNode.transform, title, 50, false, bgsize.x - 30f, 60f, 0);
			titleLabel.setFontColor (Color.white);
			titleLabel.setShadow (3f, new Color32(0, 0, 0, 96));
			titleLabel.setFontAlign (TextAnchor.MiddleLeft);
			titleLabel.setPosition(new Vector3(10, bgsize.y / 2 - 45f, 0));
		}

		switch (type) {
			case kPopupTheme:
				createThemePopup (bgNode.transform, bgsize);
				break;
			case kPopupOption:
				createOptionPopup(bgNode.transform, bgsize);
				break;
			default:
				createCommonPopup (bgNode.transform, bgsize, msg, btnTitle, otherTitles);
				break;
		}
	}

	/// <summary>
	/// Builds five theme buttons in a row, each with a half-scale card thumbnail 90 units below it.
	/// The button whose 1-based index equals GzData.GzCommon.CARD_BACK_STYLE starts as bt_on.
	/// </summary>
	private void createThemePopup(Transform bgNode, Vector2 size) {
		GameObject subTitleNode = new GameObject ("SubTitle");
		subTitleNode.transform.SetParent (bgNode, true);
		subTitleNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		GzTextLabel subTitleLabel = subTitleNode.AddComponent<GzTextLabel> ();
		subTitleLabel.init (subTitleNode.transform, "Select Theme", 30, false, 210, 40f, 1);
		subTitleLabel.setPosition(new Vector3(-size.x / 2 + 150f, 70f, 0));	
		subTitleLabel.setFontAlign(TextAnchor.MiddleLeft);
		subTitleLabel.setFontColor (new Color32 (3, 86, 228, 255));

		for (int i = 0; i < 5; i++) {
			GameObject btnNode = new GameObject ("BTN");
			btnNode.transform.SetParent (bgNode, true);
			btnNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzSpriteBtn btn = btnNode.AddComponent<GzSpriteBtn> ();
			// Tags run from 200 to 204, and clicks go to callbackOnTheme so the highlight follows
			// the choice.
			btn.init (btnNode.transform, "BTN", i + 1 == GzData.GzCommon.CARD_BACK_STYLE ? "common/bt_on" : "common/bt_off", string.Empty, 200 + i,
				GzSpriteBtn.kButtonTypeColor, new GzFunc.GzCallbackFuncN (callbackOnTheme), false);
			// This formula centres the row on the third button. With size.x = 630 the step is 120,
			// giving x positions -240, -120, 0, 120 and 240.
			btn.setPosition(new Vector3((i - 2) * (size.x - 30) / 5, 30f, 0));

			GameObject thumbNode = new GameObject ("Thumb");
			thumbNode.transform.SetParent (btnNode.transform, true);
			// Because the thumbnails are children of the button, GzSpriteBtn.changeColor tints
			// them together with it.
			thumbNode.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			thumbNode.transform.localPosition = new Vector3 (0f, -90f, 0f);
			Image thumbImg = thumbNode.AddComponent<Image>();
			thumbImg.sprite = Resources.Load<Sprite> (GzUtil.addImageSuffix(string.Format ("cards/{0:D2}", i + 1)));
			thumbImg.SetNativeSize ();
		}
	}

	/// <summary>
	/// Builds a 2x2 grid of partition panels, one for each setting. Each panel has a label and two
	/// radio-style buttons whose lit state comes from the matching GzData.GzCommon flag.
	/// </summary>
	private void createOptionPopup(Transform bgNode, Vector2 size) {
		for (int i = 0; i < 4; i++) {
			GameObject partNode = new GameObject("Part");
			partNode.transform.SetParent (bgNode);
			partNode.transform.localScale = new Vector3(1f, 1f, 1f);
			Image partImg = partNode.AddComponent<Image>();
			partImg.sprite = Resources.Load<Sprite>(GzUtil.addImageSuffix("common/partition"));
			partImg.SetNativeSize();
			// i % 2 picks the column and i < 2 picks the row: i = 0 sits at (-110, 40), 1 at (110,
			// 40), 2 at (-110, -105) and 3 at (110, -105).
			partNode.transform.localPosition = new Vector3(i % 2 == 0 ? -110 : 110, i < 2 ? 40 : -105, 0);

			string title = string.Empty;
			bool isOn = false;
			switch (i) {
				case 0:
					title = "Draw";
					isOn = GzData.GzCommon.is3Card;
					break;
				case 1:
					title = "Scoring";
					isOn = GzData.GzCommon.isVegas;
					break;
				case 2:
					title = "Sound";
					isOn = GzData.GzCommon.isSound;
					break;
				case 3:
					title = "Handed";
					isOn = GzData.GzCommon.isLeftSide;
					break;
			}
		
			GameObject subTitleNode = new GameObject ("SubTitle");
			subTitleNode.transform.SetParent (partNode.transform);
			subTitleNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzTextLabel subTitleLabel = subTitleNode.AddComponent<GzTextLabel> ();
			subTitleLabel.init (subTitleNode.transform, title, 30, false, 210, 40f, 1);
			subTitleLabel.setPosition(new Vector3(15f, 45f, 0));	
			subTitleLabel.setFontAlign(TextAnchor.MiddleLeft);
			subTitleLabel.setFontColor (new Color32 (3, 86, 228, 255));

			for (int j = 0; j < 2; j++) {
			
				string msg = string.Empty;
				string imgName = string.Empty;
				// For Draw and Scoring, a true flag lights the second button (Draw Three, Vegas).
				// For Sound and Handed, a true flag lights the first button (On, Left).
				switch (i) {
					case 0:
						msg = j == 0 ? "Draw One" : "Draw Three";
						if (isOn) {
							imgName = j == 0 ? "common/bt_off" : "common/bt_on";
						} else {
							imgName = j == 0 ? "common/bt_on" : "common/bt_off";
						}
						break;
					case 1:
						msg = j == 0 ? "Standard" : "Vegas";
						if (isOn) {
							imgName = j == 0 ? "common/bt_off" : "common/bt_on";
						} else {
							imgName = j == 0 ? "common/bt_on" : "common/bt_off";
						}
						break;
					case 2:
						msg = j == 0 ? "On" : "Off";
						if (isOn) {
							imgName = j == 0 ? "common/bt_on" : "common/bt_off";
						} else {
							imgName = j == 0 ? "common/bt_off" : "common/bt_on";
						}
						break;
					case 3:
						msg = j == 0 ? "Left" : "Right";
						if (isOn) {
							imgName = j == 0 ? "common/bt_on" : "common/bt_off";
						} else {
							imgName = j == 0 ? "common/bt_off" : "common/bt_on";
						}
						break;
				}
				
				GameObject btnNode = new GameObject ();
				btnNode.transform.SetParent (partNode.transform);
				btnNode.transform.localScale = new Vector3 (1f, 1f, 1f);
				GzSpriteBtn btn = btnNode.AddComponent<GzSpriteBtn> ();
				// Tags are 300 + j + 2i, so each setting owns a pair: Draw 300/301, Scoring
				// 302/303, Sound 304/305, Handed 306/307. Clicks go through callbackOnClick, which
				// forwards the tag without relighting any sprite.
				btn.init (btnNode.transform, "BTN", imgName, string.Empty, 300 + j + i*2,
				          GzSpriteBtn.kButtonTypeColor, new GzFunc.GzCallbackFuncN (callbackOnClick), false);
				// The two buttons stack at y 0 and -40 on the left of the panel, and their labels
				// sit 90 units to their right.
				btn.setPosition(new Vector3(-75f, -40 * j, 0));
				
				GameObject textNode = new GameObject ("Text");
				textNode.transform.SetParent (btnNode.transform);
				textNode.transform.localScale = new Vector3 (1f, 1f, 1f);
				GzTextLabel textLabel = textNode.AddComponent<GzTextLabel> ();
				textLabel.init (textNode.transform, msg, 25, false, 130f, 35f, 1);
				textLabel.setPosition(new Vector3(90f, 3f, 0));	
				textLabel.setFontAlign(TextAnchor.MiddleLeft);
			}
		}
	}

	/// <summary>
	/// Places the message label above and the buttons along the bottom. btnTitle is always the
	/// first button with tag 0, and each extra title adds one button with the next tag.
	/// </summary>
	private void createCommonPopup(Transform bgNode, Vector2 size, string msg, string btnTitle, params string[] otherTitles) {
		GameObject messageNode = new GameObject ("Message");
		messageNode.transform.SetParent (bgNode, true);
		messageNode.transform.localScale = new Vector3 (1f, 1f, 1f);
		GzTextLabel messageLabel = messageNode.AddComponent<GzTextLabel> ();
		messageLabel.init (messageNode.transform, msg, 30, false, size.x - 35f, 240f, 1);
		messageLabel.setPosition(new Vector3(0f, 20f, 0f));
		messageLabel.setDimensions(size.x - 50f);

		int buttonsNum = 1 + otherTitles.Length;
		for (int i = 0; i < buttonsNum; i++) {
			string subtitle = (i == 0) ? btnTitle : otherTitles[i - 1];
			GameObject btnNode = new GameObject ("Cancel");
			btnNode.transform.SetParent (bgNode, true);
			btnNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzSpriteBtn btn = btnNode.AddComponent<GzSpriteBtn> ();
			btn.init (btnNode.transform, subtitle, "common/btn_empty", string.Empty, i,
			          GzSpriteBtn.kButtonTypeColor, new GzFunc.GzCallbackFuncN (callbackOnClick), false);
			// More than two buttons stack downward one content height apart, two buttons split
			// left and right at a quarter of the width, and a single button is centred. With a
			// 600x400 background and 80-high buttons, the bottom row is at y = -200 + 40 + 30 =
			// -130. Two buttons sit at x = ±150, and three stacked buttons sit at -130, -210 and
			// -290.
			if (buttonsNum > 2) {
				btn.setPosition (new Vector3 (0f, -size.y / 2 + 30f + btn.getContentSize ().y / 2 - btn.getContentSize ().y * i, 0f));
			} else if (buttonsNum > 1) {
				float posX = (i == 0) ? -size.x / 4 : size.x / 4;
				btn.setPosition (new Vector3 (posX, -size.y / 2 + btn.getContentSize ().y / 2 + 30f, 0f));
			} else {
				btn.setPosition (new Vector3 (0f, -size.y / 2 + btn.getContentSize ().y / 2 + 30f, 0f));
			}

			// The label is sized to the button's rect and lifted 5 units. It shows the same title
			// the button object is named after.
			RectTransform node = btnNode.GetComponent<RectTransform>();
			GameObject textNode = new GameObject ("Text");
			textNode.transform.SetParent (btnNode.transform, true);
			textNode.transform.localScale = new Vector3 (1f, 1f, 1f);
			GzTextLabel textLabel = textNode.AddComponent<GzTextLabel> ();
			textLabel.init (textNode.transform, subtitle, 27, false, node.rect.size.x, node.rect.size.y, 1);
			textLabel.setPosition (new Vector3 (0f, 5f, 0f));
		}
	}
	#endregion
	#region Callback
	/// <summary>
	/// Every button except the theme buttons ends up here. The no-argument delegate is used when it
	/// is set; otherwise the tagged one receives the sender and tag. With neither set, the click is
	/// dropped.
	/// </summary>
	void callbackOnClick(GameObject pSender, int tag)
	{
		if (callbackDelegate != null) {
			callbackDelegate.Invoke ();
		} else if (callbackNDelegate != null) {
			callbackNDelegate.Invoke (pSender, tag);
		}
	}

	/// <summary>
	/// Acts only when a tagged delegate is set. The chosen theme is lit first, so the highlight is
	/// already updated when the caller learns which tag (200 to 204) was picked.
	/// </summary>
	void callbackOnTheme(GameObject pSender, int tag) {
		if (callbackNDelegate != null) {
			selectImgBtn(tag);
			callbackNDelegate.Invoke (pSender, tag);
		}
	}

	void callbackOnOption(GameObject pSender, int tag) {
		if (callbackDelegate != null) {
			callbackDelegate.Invoke ();
		} else if (callbackNDelegate != null) {
			callbackNDelegate.Invoke (pSender, tag);
		}
	}
	#endregion
	#region Theme

	/// <summary>
	/// Relights by position. Among Images under node's parent, only objects named BTN are changed,
	/// and the one whose sibling index equals node's gets bt_on. The thumbnails, named Thumb, are
	/// found too because the search goes deeper than one level, so the name test is what limits the
	/// change to the buttons.
	/// </summary>
	public void selectImgBtn(GameObject node) {
		Image[] imgs = node.transform.parent.GetComponentsInChildren<Image> ();
		foreach (Image img in imgs) {
			if (!img.transform.name.Equals("BTN"))
				continue;

			bool isSelect = node.transform.GetSiblingIndex() == img.transform.GetSiblingIndex();
			img.sprite = Resources.Load<Sprite> (GzUtil.addImageSuffix(string.Format ("common/{0}", isSelect ? "bt_on" : "bt_off")));
			img.SetNativeSize ();
		}
	}

	/// <summary>
	/// Relights by tag. Every active GzSpriteBtn under the popup gets bt_on if its tag matches and
	/// bt_off otherwise, except the close button (-99). In a theme popup, tag 202 lights the third
	/// button and clears the other four.
	/// </summary>
	void selectImgBtn(int tag) {
		GzSpriteBtn[] btns = GetComponentsInChildren<GzSpriteBtn>();
		foreach (GzSpriteBtn btn in btns) {
			int btnTag = btn.getTag();
			if (btnTag == -99)
				continue;
			
			Image img = btn.GetComponent<Image>();
			if (img) {
				img.sprite = Resources.Load<Sprite>(GzUtil.addImageSuffix(btnTag == tag ? "common/bt_on" : "common/bt_off"));
				img.SetNativeSize();
			}
		}
	}
	#endregion
	#region Destroy

	/// <summary>
	/// Object.Destroy takes effect at the end of the current frame and removes the whole popup
	/// together with every child it built.
	/// </summary>
	public void destroy() {
		UnityEngine.Object.Destroy(gameObject);
	}
	#endregion
}
