/*
 * Gives each test a freshly loaded Main scene, with neutral input and console output captured in
 * Output, plus shortcuts for stepping frames and steering the player. The constructor captures the
 * console, resets the axes and buttons, loads the scene and steps two frames before the test body
 * runs. Dispose restores the original console writer.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Le stand-in est un seul moteur partagé : un test à la fois.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Chaque test part d'un chargement neuf de la scène "Main" d'example/ et joue au clavier.</summary>
public abstract class SceneTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected SceneTest()
    {
        // The console is redirected before loading, so that lines logged during loading are
        // captured in Output.
        Console.SetOut(Output);
        // Input is static and would otherwise carry over from the previous test.
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
        Input.Release("Jump");
        Input.Release("Dash");
        MainScene.Load();
        // Two frames let the startup code run, so instances and initial visibility are set before
        // any assertion.
        Run(2);
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>
    /// These properties read the current singleton on every call, so they follow the new player
    /// after a reload.
    /// </summary>
    protected static PlayerMovement Player => PlayerMovement.instance;
    protected static PlayerAbilities Abilities => Player.GetComponent<PlayerAbilities>();
    protected static PlayerMovement.PlayerStateGlobal State => Player.currentPlayerStateGlobal;
    protected static float X => Player.transform.position.x;
    protected static float Y => Player.transform.position.y;
    protected static GameObject Obj(string name) => MainScene.Objects[name];
    protected static T Get<T>(string name) => Obj(name).GetComponent<T>();

    protected static void Run(int frames) => Engine.RunFrames(frames);

    protected static void RunUntil(Func<bool> done, int maxFrames = 600)
    {
        // Checks the condition before each frame and stops early once it holds; if maxFrames run
        // out first, the test fails.
        for (int i = 0; i < maxFrames && !done(); i++) Run(1);
        Assert.True(done());
    }

    protected static void WalkTo(float x)
    {
        // The sign makes one stop test work both ways: walking left from 0 to -5.8 uses direction
        // -1, so the walk stops once X is at or below -5.8.
        float direction = x > X ? 1f : -1f;
        Input.SetAxis("Horizontal", direction);
        RunUntil(() => (X - x) * direction >= 0f);
        Input.SetAxis("Horizontal", 0f);
    }

    protected static void Tap(string button, int frames = 1)
    {
        Input.Press(button);
        // The button is released only after the frames have run, so it counts as held for exactly
        // that many frames.
        Run(frames);
        Input.Release(button);
    }

    /// <summary>Saute contre le bloc : le point d'accroche finit sur le coin du haut (x, 3).</summary>
    protected static void JumpToLedgeCorner(float x)
    {
        Input.Press("Jump");
        // Jump is held until the ledge is grabbed, within 100 frames; x is checked to three
        // decimals and y to one.
        RunUntil(() => State == PlayerMovement.PlayerStateGlobal.OnLedge, 100);
        Input.Release("Jump");
        Assert.Equal(x, Obj("LedgeGrabPoint").transform.position.x, 3);
        Assert.Equal(3f, Obj("LedgeGrabPoint").transform.position.y, 1);
    }

    /// <summary>
    /// A height of 0.81 matches standing on the ground; the rigidbody's velocity is left unchanged.
    /// </summary>
    protected static void Teleport(float x) => Player.transform.position = new Vector3(x, 0.81f, 0f);
}
