/*
 * Drives the Game scene through text commands and checks what the hero, platforms, obstacles and
 * camera do. Each test's constructor runs the inherited lobby start, then presses Play and waits
 * until the scene is Game, so every test begins with the hero running right. The helpers read the
 * hero's Character state, its Rigidbody velocity and its AudioSource components by index.
 * Velocities after a jump are compared against an impulse minus whole frames of gravity (Fall).
 */
using UnityEngine;
using Xunit;

/// <summary>The Game scene, reached from the lobby's Play as the start reaches it.</summary>
public class GameTests : StartTests
{
    /// <summary>
    /// The 65 frames cover the logo after LoadLevel; the lobby tests see the scene still Lobby at
    /// 55 frames and Game by 65.
    /// </summary>
    public GameTests()
    {
        Run("call LoadLevel", "wait 65");
        Assert.Equal("Game", PlayerLoop.scene);
    }

    static Character Hero => Find<Character>("Hero");
    static Vector3 Velocity => Find<Rigidbody>("Hero").velocity;
    /// <summary>
    /// The index follows the order of the hero's AudioSource components; these tests expect 0 on a
    /// jump, 1 on a hit, 2 on Defeat, 3 on Victory, 4 for ItemHP and 5 for ItemBoost.
    /// </summary>
    static bool Playing(int sound) => Find<Rigidbody>("Hero").GetComponents<AudioSource>()[sound].isPlaying;
    static Character.CharacterState State => (Character.CharacterState)Hero.state;
    static float CameraY => Camera.main.transform.position.y;
    /// <summary>
    /// One frame of gravity, 9.81 over a 0.02 step, about 0.196: a velocity read one frame after an
    /// upward impulse of 12 is 12 - 0.196 = 11.804, compared to three decimals.
    /// </summary>
    const float Fall = 9.81f * 0.02f;

    /// <summary>Taps and runs frames through the wind-up, which never lifts the hero; gives their count.</summary>
    static int Jump()
    {
        int frames = 0;
        // The loop taps once, then advances a frame at a time while the state stays jumping. The
        // check fails the test if the hero rises during the wind-up or the wind-up reaches 20
        // frames, so a stuck state cannot loop forever. On return the state has left jumping and
        // the upward velocity is applied.
        for (Run("tap"); State == Character.CharacterState.jumping; frames++)
        {
            Assert.True(Velocity.y <= 0 && frames < 20);
            Run("wait 1");
        }
        return frames;
    }

    [Fact]
    public void RunsAndTurnsAtTheEdges()
    {
        // The hero starts running right at 2; moving it to x 3 turns it left, and moving it to x
        // -3 turns it right again.
        Assert.Equal(2, Velocity.x);
        Run("at 3 0");
        Assert.Equal(-2, Velocity.x);
        Run("at -3 0");
        Assert.Equal(2, Velocity.x);
    }

    [Fact]
    public void JumpWaitsForTheWindUpThenGoesUp()
    {
        // The wind-up lasts 12 to 14 frames, then the jump gives 12 up, already less one frame of
        // gravity; the next frame takes off another Fall.
        Assert.InRange(Jump(), 12, 14);
        Assert.Equal(12 - Fall, Velocity.y, 3);
        Assert.True(Playing(0) && !Hero.Grounded);
        Run("wait 1");
        Assert.Equal(12 - 2 * Fall, Velocity.y, 3);
    }

    [Fact]
    public void PowerJumpGoesHigherWithItsTrailUntilTheTimerRunsOut()
    {
        // The pickup raises the jump to 22 and lights the trail and ElectricFx; 620 frames, about
        // 10.3 seconds at 60 frames a second, outlast its timer.
        Run("pick ItemPowerJump");
        Jump();
        Assert.Equal(22 - Fall, Velocity.y, 3);
        Assert.True(Find<TrailRenderer>("Hero").enabled && Find<ParticleSystem>("ElectricFx").isPlaying);
        Run("wait 620");
        Assert.False(Find<TrailRenderer>("Hero").enabled);
    }

    [Fact]
    public void GroundContactSetsGroundedAndMovingGroundCarriesAWindUp()
    {
        // After leaving Ground0 the hero is airborne. Once it lands on Ground1 it becomes a child
        // of that platform, so over the next 5 frames of wind-up it moves the same x distance as
        // the moving ground, within three decimals.
        Run("leave Ground0");
        Assert.False(Hero.Grounded);
        Run("at 0 3", "wait 1", "land Ground1", "tap");
        Assert.True(Hero.Grounded);
        float hero = Hero.transform.position.x, ground = Find<Transform>("Ground1").position.x;
        Run("wait 5");
        Assert.Equal("Ground1", Hero.transform.parent.gameObject.name);
        Assert.NotEqual(ground, Find<Transform>("Ground1").position.x);
        Assert.Equal(Find<Transform>("Ground1").position.x - ground, Hero.transform.position.x - hero, 3);
    }

    [Fact]
    public void ObstacleHitDamagesSlowsAndShakesTheCamera()
    {
        // The camera shakes in the frame of the hit. One frame later the hero is Damaged with its
        // speed cut from 2 to 1, the Hit effect sits at its x and Obstacle1 is gone. After 70 more
        // frames the shake has ended and the state is Normal again.
        Run("hit");
        Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
        Run("wait 1");
        Assert.Equal((Character.CharacterState.Damaged, 1f), (State, Velocity.x));
        Assert.True(Playing(1) && Find<ParticleSystem>("Hit").isPlaying);
        Assert.Equal(Hero.transform.position.x, Find<Transform>("Hit").position.x);
        Assert.Null(GameObject.Find("Obstacle1"));
        Run("wait 70");
        Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
        Assert.Equal(Character.CharacterState.Normal, State);
    }

    [Fact]
    public void ShieldTakesOneHit()
    {
        // The shield soaks the first hit: the state stays Normal and both ShieldFx and Obstacle1
        // are removed. The second hit damages.
        Run("pick ItemShield");
        Assert.True(Find<ParticleSystem>("ShieldFx").isPlaying);
        Run("hit");
        Assert.Equal(Character.CharacterState.Normal, State);
        Assert.Null(GameObject.Find("ShieldFx"));
        Assert.Null(GameObject.Find("Obstacle1"));
        Run("hit");
        Assert.Equal(Character.CharacterState.Damaged, State);
    }

    [Fact]
    public void HitsInTheAirFromAboveOrWhileDamagedDoNothing()
    {
        // The obstacle is held by reference so it can be moved after the hero lands. A hit while
        // the hero is placed at 0 0 in the air does nothing, and neither does one from above at y
        // 1. At y -0.3 the first hit damages and removes Obstacle1, and the second, while Damaged,
        // leaves Obstacle2 in place.
        var obstacle = Find<Transform>("Obstacle1");
        Run("at 0 0", "hit", "land Ground0");
        obstacle.position = new Vector3(1, 1, 0);
        Run("hit");
        Assert.Equal(Character.CharacterState.Normal, State);
        obstacle.position = new Vector3(1, -0.3f, 0);
        Run("hit", "hit");
        Assert.Equal(Character.CharacterState.Damaged, State);
        Assert.Null(GameObject.Find("Obstacle1"));
        Assert.NotNull(GameObject.Find("Obstacle2"));
    }

    [Fact]
    public void ItemsGiveHpBoostAndShield()
    {
        // ItemHP plays sound 4. ItemBoost sets Boost with an upward 17 less one frame of gravity,
        // and 70 frames later the state is Normal again.
        Run("pick ItemHP");
        Assert.True(Playing(4));
        Run("pick ItemBoost");
        Assert.Equal((Character.CharacterState.Boost, 17 - Fall), (State, Velocity.y));
        Assert.True(Playing(5));
        Run("wait 70");
        Assert.Equal(Character.CharacterState.Normal, State);
    }

    [Fact]
    public void VictoryDefeatDeathAndExtraJump()
    {
        // ExtraJump gives the same Boost as ItemBoost. Victory stops the hero and makes its
        // Rigidbody kinematic, while Defeat and Death set their animator flags.
        Run("call ExtraJump");
        Assert.Equal((Character.CharacterState.Boost, 17 - Fall), (State, Velocity.y));
        Run("call Defeat");
        Assert.True(Playing(2) && Find<Animator>("Hero").GetBool("Defeat"));
        Run("call Victory");
        Assert.Equal((Character.CharacterState.Finished, Vector3.zero), (State, Velocity));
        Assert.True(Playing(3) && Find<Rigidbody>("Hero").isKinematic);
        Run("call Death");
        Assert.True(Find<Animator>("Hero").GetBool("Death"));
    }

    [Fact]
    public void CameraFollowsUpAndOnlyFallsWithAnAirborneHero()
    {
        // The virtual camera follows the hero's transform. With the hero lifted to y 10, the
        // camera is between 5 and 8 after 60 frames. It holds still while the hero stands on
        // Ground1 and drops once the hero leaves it. With the hero at y -30 it stops above -1 and
        // stays there.
        Assert.Equal(Find<Transform>("Hero"), Find<Cinemachine.CinemachineVirtualCamera>("CMVirtualCamera").Follow);
        Run("at 0 10", "wait 60");
        Assert.InRange(CameraY, 5, 8);
        Run("at 0 3", "wait 1", "land Ground1");
        float held = CameraY;
        Run("wait 30");
        Assert.Equal(held, CameraY);
        Run("leave Ground1", "wait 30");
        Assert.True(CameraY < held);
        Run("at 0 -30", "wait 200");
        float low = CameraY;
        Run("wait 10");
        Assert.True(low > -1 && CameraY == low);
    }

    [Fact]
    public void PlatformsAreOneWayMoveAndHideFarBelow()
    {
        // Ground1 is a trigger while the hero is below it and turns solid one frame after the hero
        // is placed at y 3. Over 150 frames its largest x is between 2 and 2.1, and by the end it
        // has moved back left. Lifting the hero to y 20 removes Ground1 while Ground2 remains.
        Assert.True(Find<Collider>("Ground1").isTrigger);
        Run("at 0 3", "wait 1");
        Assert.False(Find<Collider>("Ground1").isTrigger);
        float right = 0;
        for (int i = 0; i < 150; i++)
        {
            Run("wait 1");
            right = System.Math.Max(right, Find<Transform>("Ground1").position.x);
        }
        Assert.InRange(right, 2, 2.1f);
        Assert.True(Find<Transform>("Ground1").position.x < right);
        Run("at 0 20");
        Assert.Null(GameObject.Find("Ground1"));
        Assert.NotNull(GameObject.Find("Ground2"));
    }
}
