// The start: the host's part, what the Unity player and a scene of the game would do. It builds
// the scene on the UnityEngine stand-in, runs frames, taps a popup button and prints what happened.
using System;
using System.Linq;
using GzData;
using UnityEngine;
using UnityEngine.UI;

GameObject game = new GameObject("Game");
game.AddComponent<GameController>();
game.AddComponent<AdMobController>();
new GameObject("Touch").AddComponent<GzTouchHandler>();

Card card = new GameObject("Card").AddComponent<Card>();
card.init(0, (int)eTypeCard.SPA, 10, true);
Console.WriteLine("card face: " + card.GetComponentInChildren<Image>().sprite.name);

GzPopup popup = new GameObject("Popup").AddComponent<GzPopup>();
popup.init(null, GzPopup.kPopupCommon, 640f, 1136f, "New Game", "Deal a new game?", (sender, tag) =>
    Console.WriteLine($"popup callback: {sender.name} tag {tag}"), "Cancel", "Deal");

// Start sets the ads going; they answer in the next frame.
Player.Frame();
Player.Frame();

Vector3 button = popup.GetComponentsInChildren<GzSpriteBtn>().First(b => b.getTag() == 1).transform.position;
Vector2 tap = new Vector2(button.x + Screen.width / 2f, button.y + Screen.height / 2f);
Console.WriteLine($"tap at ({tap.x}, {tap.y})");
Player.Mouse(true, tap);
Player.Frame();
Player.Mouse(false, tap);
Player.Frame();
