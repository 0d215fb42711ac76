/*
 * Checks movement restrictions, jump limits, a dormant group-1 tongue, releasing a left-facing
 * ledge, and the errors raised by bad setup, all on the freshly loaded scene. Abilities are forced
 * through PlayerMovement methods and the results are read back from the rigidbody, state and
 * logged output.
 */
using System;
using UnityEngine;
using Xunit;
using static PlayerMovement;

public class RuleTests : SceneTest
{
    [Fact]
    public void BlockedSideZeroesInputAndDash_AutoMoveForcesHalfSpeed()
    {
        // With the right side blocked, input to the right gives zero x velocity and a dash is
        // refused.
        Player.AppliquerPreventMoveRight();
        Input.SetAxis("Horizontal", 1f);
        Run(3);
        Assert.Equal(0f, Player.Rb.velocity.x);
        Tap("Dash");
        Assert.Equal(PlayerStateGlobal.Normal, State);

        Player.AppliquerMoveLeftAuto();
        Run(3);
        // Moving left automatically forces half speed, -3; holding left as well brings it to the
        // full -6.
        Assert.Equal(-3f, Player.Rb.velocity.x);
        Input.SetAxis("Horizontal", -1f);
        Run(3);
        Assert.Equal(-6f, Player.Rb.velocity.x);
    }

    [Fact]
    public void OneJumpUntilGrounded_LostByWalkingOffAnEdge()
    {
        // The second tap comes while airborne, so vertical velocity must only keep dropping.
        Tap("Jump", 10);
        float before = Player.Rb.velocity.y;
        Tap("Jump", 2);
        Assert.True(Player.Rb.velocity.y < before);

        RunUntil(() => Player.IsGrounded);
        // Walking to x -5.8 leaves the ground edge; jumping after that gives no lift, so velocity
        // stays negative.
        WalkTo(-5.8f);
        Assert.False(Player.IsGrounded);
        Tap("Jump", 2);
        Assert.True(Player.Rb.velocity.y < 0f);
    }

    [Fact]
    public void NothingTongueIsInertUntilItsGroupWakes()
    {
        // Reaching x 16 without first touching a group-0 tongue leaves the Nothing tongue idle and
        // plays no grab sound.
        WalkTo(16f);
        Assert.False(Get<EnemyLangue>("Langue_Nothing").isAttachedToPlayer);
        Assert.DoesNotContain("SonGrab", Output.ToString());
    }

    [Fact]
    public void LedgeFacingLeft_DropWithoutRegrab()
    {
        Teleport(38.5f);
        Input.SetAxis("Horizontal", -1f);
        Run(20);
        JumpToLedgeCorner(37f);

        // Holding down while pressing Jump releases the ledge, and staying Normal five frames
        // later shows the player does not grab it again.
        Input.SetAxis("Vertical", -1f);
        Tap("Jump");
        Assert.Equal(PlayerStateGlobal.Normal, State);
        Run(5);
        Assert.Equal(PlayerStateGlobal.Normal, State);
    }

    [Fact]
    public void LoadErrors()
    {
        var langue = MainScene.Langue("Langue_Groupe2", 60f, 3f, 2, "Nothing");
        // Group number 2 is not recognised, and activation throws.
        Assert.Equal("_numGroup inconnu!", Assert.Throws<Exception>(() => langue.SetActive(true)).Message);

        var panneau = new GameObject("PanneauSansTexte");
        Assert.Equal("goText introuvable!", Assert.Throws<Exception>(() => panneau.AddComponent<Panneau_Tips>()).Message);

        var first = Player;
        // A second PlayerMovement logs a warning and keeps the first as the instance.
        new GameObject("Joueur2").AddComponent<PlayerMovement>();
        Assert.Same(first, Player);
        Assert.Contains("More than one instance of PlayerMovement found !", Output.ToString());

        // Clearing the instance lets the next PlayerMovement try to initialise; with only a
        // Rigidbody2D on its object, it throws.
        PlayerMovement.instance = null;
        var sansPoint = new GameObject("JoueurSansPoint");
        sansPoint.AddComponent<Rigidbody2D>();
        Assert.Throws<Exception>(() => sansPoint.AddComponent<PlayerMovement>());
    }
}
