/*
 * Drives the Main scene frame by frame with simulated axis and button input, then checks the
 * outcomes of gameplay. It covers the starting layout, moving and jumping, dashing, ledge
 * climbing, tongue grabs and their release by light, death with level reload, and the tip sign.
 * Each test starts from the fresh scene and uses the helpers that SceneTest provides. Assertions
 * read component state, transform positions, and the lines logged to the captured console output.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static PlayerMovement;

public class JobTests : SceneTest
{
    [Fact]
    public void LevelStart()
    {
        Assert.Same(Get<PlayerMovement>("Joueur"), Player);
        Assert.Same(Get<EnemyLangues>("EnemyLangues"), EnemyLangues.instance);
        Assert.Same(Get<PrefabManager>("PrefabManager"), PrefabManager.instance);
        // The three tongues in group 0 plus the two in group 1 make the five tongues that
        // DeathReloadsTheLevel expects to be put to sleep.
        Assert.Equal(3, EnemyLangues.instance.ListeLangueGroup0.Count);
        Assert.Equal(2, EnemyLangues.instance.ListeLangueGroup1.Count);
        Assert.Equal(1f, Get<CircleCollider2D>("Langue_Nothing").radius);
        var tip = Get<TextMeshPro>("TexteTip");
        Assert.Equal("Les langues te contrôlent!\nLa lumière te libère.", tip.text);
        Assert.False(tip.gameObject.activeSelf);
        Assert.False(Obj("TexteMindControl").activeSelf);
        Assert.False(Obj("PorteSecrete").activeSelf);
    }

    [Fact]
    public void RunTurnAndStop()
    {
        var animator = Get<Animator>("Joueur");
        Input.SetAxis("Horizontal", 1f);
        Run(10);
        // A full axis gives a run speed of 6; RuleTests shows that automatic movement uses half of
        // that.
        Assert.Equal(6f, Player.Rb.velocity.x);
        Assert.Equal("Player_run", animator.currentState);

        Input.SetAxis("Horizontal", -1f);
        Run(2);
        Assert.False(Player.IsFacingRight);
        // Turning left mirrors the ledge grab point to 0.4 units on the player's left, checked to
        // three decimals.
        Assert.Equal(X - 0.4f, Obj("LedgeGrabPoint").transform.position.x, 3);

        Input.SetAxis("Horizontal", 0f);
        Run(2);
        Assert.Equal(0f, Player.Rb.velocity.x);
        Assert.Equal("Player_idle", animator.currentState);
    }

    /// <summary>
    /// Presses Jump and holds it for framesHeld frames, then steps 60 frames in all and returns the
    /// highest rise above the starting Y. With framesHeld 1, the release comes before the second
    /// frame, which gives the shortest hop.
    /// </summary>
    float Peak(int framesHeld)
    {
        float start = Y, peak = Y;
        Input.Press("Jump");
        for (int i = 0; i < 60; i++)
        {
            if (i == framesHeld) Input.Release("Jump");
            Run(1);
            peak = Math.Max(peak, Y);
        }
        return peak - start;
    }

    [Fact]
    public void Jump()
    {
        // After Peak's 60 frames the player is expected to be back on the ground, so the next
        // press starts a new jump.
        float tapped = Peak(1);
        Input.Press("Jump");
        Run(3);
        Assert.Equal("Player_jump", Get<Animator>("Joueur").currentState);
        // Waits until the player is clearly falling, so that the next frame measures the stronger
        // falling gravity.
        RunUntil(() => Player.Rb.velocity.y < -1f);
        float before = Player.Rb.velocity.y;
        Run(1);
        Assert.True(Player.Rb.velocity.y - before < -0.9f); // gravité × 3 et fallMultiplier
        Assert.Equal("Player_fall", Get<Animator>("Joueur").currentState);
        Input.Release("Jump");
        RunUntil(() => Player.IsGrounded);
        // Holding Jump for 40 frames must rise at least half a unit higher than a single-frame
        // tap.
        Assert.True(Peak(40) > tapped + 0.5f);
    }

    [Fact]
    public void Dash()
    {
        float start = X;
        Tap("Dash");
        Assert.Equal(PlayerStateGlobal.Dash, State);
        Assert.Contains("SonDash: played", Output.ToString());
        Assert.Equal("Player_dash", Get<Animator>("Joueur").currentState);
        Run(2);
        Assert.Equal(new Vector2(40f, 0f), Player.Rb.velocity);
        Assert.Equal(0f, Player.Rb.gravityScale);
        RunUntil(() => State == PlayerStateGlobal.Normal, 10);
        // At 40 units per second, a travel of about 4 units means the dash lasts roughly a tenth
        // of a second.
        Assert.InRange(X - start, 3.9f, 4.9f);

        Tap("Dash"); // pas avant la fin du délai de 0,5 s
        Assert.Equal(PlayerStateGlobal.Normal, State);
        // Twenty-five frames are enough for the dash cooldown to run out.
        Run(25);
        Tap("Dash");
        Assert.Equal(PlayerStateGlobal.Dash, State);
    }

    [Fact]
    public void LedgeGrabAndClimb()
    {
        // Keeps running right into the block so that the jump slides up its wall to the corner at
        // x 34.
        WalkTo(33f);
        Input.SetAxis("Horizontal", 1f);
        Run(10);
        JumpToLedgeCorner(34f);

        Run(5);
        // Pressing Jump while on the ledge starts the climb; it must finish within 40 frames and
        // leave the player on top of the block.
        Tap("Jump");
        Assert.Equal("Player_ledgeClimb", Get<Animator>("Joueur").currentState);
        RunUntil(() => State == PlayerStateGlobal.Normal, 40);
        Assert.True(X > 34f && Y > 3.8f);
        RunUntil(() => Player.IsGrounded);
    }

    [Fact]
    public void TongueGrabsPlayer()
    {
        var preventLeft = Get<EnemyLangue>("Langue_PreventLeft");
        WalkTo(10f);
        // Jump is held near x 10 until the PreventLeft tongue grabs, which must happen within 60
        // frames.
        Input.Press("Jump");
        RunUntil(() => preventLeft.isAttachedToPlayer, 60);
        Assert.False(Abilities.CanMoveLeft);
        Assert.True(Abilities.IsMC);
        Assert.Equal("Impossible de se déplacer vers la gauche!", Get<TextMeshPro>("TexteMindControl").text);
        Assert.Contains("SonGrab: played", Output.ToString());

        Run(12); // la langue est lancée en 0,2 s, puis sa tête suit la tête du ver
        var line = Get<LineRenderer>("Langue_PreventLeft");
        Assert.True(line.enabled);
        Assert.Equal(Player.transform.position, line.GetPosition(1));
        Assert.Equal(Obj("WormHead").transform.position, Obj("Langue_PreventLeft_Tete").transform.position);
        Assert.Equal(Obj("AncreTexteMC").transform.position, Obj("TexteMindControl").transform.position);

        // La langue Nothing du groupe est réveillée : elle attrape, et libère l'autre.
        Input.Release("Jump");
        WalkTo(14f);
        Assert.True(Get<EnemyLangue>("Langue_Nothing").isAttachedToPlayer);
        Assert.False(preventLeft.isAttachedToPlayer);

        // Lâchée avant la fin de son lancer de 0,2 s, une langue garde sa tête chez elle, visible.
        Teleport(9.5f);
        Input.Press("Jump");
        RunUntil(() => preventLeft.isAttachedToPlayer, 60);
        // The dash comes right after the grab, inside the launch window, which carries the player
        // on into the Nothing tongue.
        Tap("Dash");
        Run(15);
        Assert.True(Get<EnemyLangue>("Langue_Nothing").isAttachedToPlayer);
        Assert.Equal(new Vector3(10f, 3.2f, 0f), Obj("Langue_PreventLeft_Tete").transform.position);
        Assert.True(Get<SpriteRenderer>("Langue_PreventLeft_Tete").enabled);
    }

    [Fact]
    public void LightFreesGroup0Only()
    {
        WalkTo(10f);
        // Twenty-frame jumps at x 10 and x 18 make contact with PreventLeft and then ForceRight,
        // which pushes the player right automatically.
        Tap("Jump", 20);
        WalkTo(18f);
        Tap("Jump", 20);
        Assert.True(Abilities.IsMovingAutoRight);
        RunUntil(() => !Abilities.IsMovingAutoRight, 200); // poussé tout seul jusqu'à la lumière
        // The automatic push ends at the light, somewhere between x 20.5 and x 22.
        Assert.InRange(X, 20.5f, 22f);

        Assert.False(Get<EnemyLangue>("Langue_PreventLeft").isAttachedToPlayer);
        Assert.Contains("Langue_PreventLeft: trigger Trigger_GoSleep", Output.ToString());
        // ForceRight belongs to group 1, so the light leaves it attached even though every
        // movement ability is restored.
        Assert.True(Get<EnemyLangue>("Langue_ForceRight").isAttachedToPlayer);
        Assert.True(Abilities.CanMoveLeft && Abilities.CanMoveRight && !Abilities.IsMovingAutoRight);
        Assert.False(Obj("TexteMindControl").activeSelf);
        Assert.Equal("Est libre!", Get<TextMeshPro>("TexteMindControl").text);

        // Rendormie par la lumière, une langue du groupe 0 se réveille au contact suivant.
        WalkTo(10f);
        Tap("Jump", 20);
        // There are two waking triggers: one from the first contact, and one after the light had
        // put the tongue back to sleep.
        Assert.Equal(2, Output.ToString().Split('\n').Count(l => l.Contains("Langue_PreventLeft: trigger Trigger_GoWaking")));
    }

    [Fact]
    public void DeathReloadsTheLevel()
    {
        var first = Player;
        // From x 40.5, running right reaches a hazard that deactivates the player object.
        Teleport(40.5f);
        Input.SetAxis("Horizontal", 1f);
        RunUntil(() => !first.gameObject.activeSelf, 100);
        Input.SetAxis("Horizontal", 0f);
        string output = Output.ToString();
        // The blood explosion is logged at the death position, formatted through Vector2's string
        // form.
        Assert.Contains("ExplosionSang(Clone): created at " + (Vector2)first.transform.position, output);
        // Five sleep triggers means every tongue in both groups, 3 + 2, goes to sleep on death.
        Assert.Equal(5, output.Split('\n').Count(l => l.Contains("trigger Trigger_GoSleep")));

        // The reload lands exactly 150 frames after the deactivation frame: after 149 frames the
        // old player is still the instance.
        Run(149);
        Assert.Same(first, Player);
        Run(1);
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(first == null); // détruit avec l'ancienne scène
        Assert.True(Player.gameObject.activeInHierarchy);
        Assert.Equal(0f, X);

        // A second hazard at x 46.5 kills through the flower, whose eating trigger is logged.
        Teleport(46.5f);
        Input.SetAxis("Horizontal", 1f);
        var second = Player;
        RunUntil(() => !second.gameObject.activeSelf, 100);
        Assert.Contains("Fleur: trigger Trigger_mange", Output.ToString());
    }

    [Fact]
    public void TipSign()
    {
        var tip = Obj("TexteTip");
        // The tip text is shown at x 6 and hidden again by x 8.
        WalkTo(6f);
        Assert.True(tip.activeSelf);
        WalkTo(8f);
        Assert.False(tip.activeSelf);
    }
}
