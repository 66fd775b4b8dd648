using System;
using System.IO;
using System.Linq;
using GzData;
using UnityEngine;
using Xunit;

// The stand-in is one global scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene that holds the touch handler, as the game's scene does, with
/// the settings at their defaults and the program's output kept.
/// </summary>
public abstract class SceneTest
{
    protected readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        Player.Clear();
        GzCommon.CARD_BACK_STYLE = 1;
        GzCommon.is3Card = GzCommon.isVegas = GzCommon.isLeftSide = GzCommon.onButtonTouch = false;
        GzCommon.isSound = true;
        GoogleMobileAds.Api.AdNetwork.NoFill = false;
        Console.SetOut(output);
        new GameObject("Touch").AddComponent<GzTouchHandler>();
    }

    protected int Printed(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    protected static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++) Player.Frame(deltaTime);
    }

    // The mouse at a world point, held or not, for one frame; the camera puts the screen's centre
    // at the origin.
    protected static void Touch(bool held, Vector3 world)
    {
        Player.Mouse(held, new Vector2(world.x + Screen.width / 2f, world.y + Screen.height / 2f));
        Player.Frame();
    }

    protected static void Tap(Vector3 world)
    {
        Touch(true, world);
        Touch(false, world);
    }
}
