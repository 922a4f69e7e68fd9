/*
 * Drives one ally and one enemy through "Main" in 0.02 s frames via Host.Run. It checks wandering,
 * chasing, attacks, damage, blocking, death, facing and sound through positions, the Animator's
 * State parameter, health, the sprites and hit boxes shown, and the clips played. xUnit makes a
 * new instance for each test, so every test calls Play.Reset and Play.StartGame afresh. The shared
 * steps are Hold, which freezes the chosen fighters after one frame and sets the two 1.5 units
 * apart, and Touch, which shows a hit box for one frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EnemyAI;
using Xunit;

public class FighterTests
{
    readonly GameManager gm;
    readonly GameObject ally, enemy;
    static readonly string[] parts = { "Front", "Back", "Left", "Right", "FrontBox", "BackBox", "LeftBox", "RightBox" };
    readonly Dictionary<string, GameObject> found;

    // One ally and one enemy face to face in "Main", the others gone and the player far away.
    public FighterTests()
    {
        Play.Reset();
        gm = Play.StartGame();
        ally = Play.Get("Ally1");
        enemy = Play.Get("Enemy1");
        foreach (var f in GameObject.FindGameObjectsWithTag("Friend").Concat(GameObject.FindGameObjectsWithTag("Enemy")))
            if (f != ally && f != enemy) f.SetActive(false);
        Play.Get("Player").transform.position = new Vector3(500, 0, 500);
        // Sprites and hit boxes are all shown until the fighters' first frame.
        found = new[] { ally, enemy }.SelectMany(f => parts.Select(p => f.name + p)).ToDictionary(n => n, GameObject.Find);
    }

    static void Place(GameObject f, float x, float z) => f.transform.position = new Vector3(x, 0, z);
    static float Health(GameObject f) => f.GetComponent<EnemyHealth>().health;
    static object State(GameObject f) => f.GetComponent<Animator>().parameters["State"];
    static MonoBehaviour AI(GameObject f) => f.GetComponent<FriendAI>() ?? (MonoBehaviour)f.GetComponent<EnemyAI2>();
    GameObject Part(GameObject f, string part) => found[f.name + part];

    // After the first frame the fighters given stand still, and both are put close together.
    void Hold(params GameObject[] still)
    {
        // After this frame the ally at z = 4 and the enemy at z = 5.5 are 1.5 units apart.
        Host.Run("0.02");
        foreach (var f in still) AI(f).enabled = false;
        Place(ally, 0, 4);
        Place(enemy, 0, 5.5f);
    }

    /// <summary>
    /// Contact lasts exactly one frame, which is enough for one hit. Turning the box off again
    /// makes the next Touch a new contact.
    /// </summary>
    static void Touch(GameObject box)
    {
        box.SetActive(true);
        Host.Run("0.02");
        box.SetActive(false);
    }

    [Fact]
    public void WithNoTargetAFighterWandersAtMoveSpeedAndPicksANewPoint()
    {
        ally.SetActive(false);
        var start = enemy.transform.position;
        // One second is 50 frames, so 2.9 to 3.05 units means a speed of about 3 units a second. A
        // later heading that differs from the first shows that a new point was picked.
        Host.Run("1");
        var first = enemy.transform.position - start;
        Assert.InRange(first.magnitude, 2.9f, 3.05f);
        Assert.Equal(3, State(enemy));
        Host.Run("3.1");
        var at = enemy.transform.position;
        Host.Run("0.5");
        Assert.True(Vector3.Dot(first.normalized, (enemy.transform.position - at).normalized) < 0.99f);
    }

    [Fact]
    public void AFighterChasesTheNearestTargetAndWandersAgainPastDisengageRange()
    {
        Hold(enemy);
        Place(enemy, 0, 12);
        Host.Run("0.5");
        // From 8 units apart, the ally covers 1.8 to 2 units in 0.5 s. With the enemy 36 units
        // away, it wanders again at about 3 units a second.
        Assert.InRange(ally.transform.position.z, 5.8f, 6f);
        Place(enemy, 0, 40);
        Host.Run("0.1");
        var at = ally.transform.position;
        Host.Run("1");
        Assert.InRange(Vector3.Distance(at, ally.transform.position), 2.9f, 3.05f);
    }

    [Fact]
    public void InRangeAnAttackTurnsOnTheHitBoxOfTheShownSprite()
    {
        Hold(enemy);
        Place(enemy, 0, 6);
        var boxes = parts.Skip(4).Select(b => Part(ally, b)).ToArray();
        var seen = boxes.Select(_ => false).ToArray();
        for (int frame = 0; frame < 300; frame++)
        {
            Host.Run("0.02");
            for (int i = 0; i < boxes.Length; i++) seen[i] |= boxes[i].activeSelf;
        }
        Assert.Equal(new[] { false, true, false, false }, seen);
        Assert.True(Part(ally, "Back").activeSelf);
        Assert.Equal(0, State(ally));
        Assert.True(Health(enemy) < 15f);
    }

    [Fact]
    public void RangesSwitchBetweenWanderChaseAndCombat()
    {
        Hold(enemy);
        Place(enemy, 0, 25);
        Host.Run("1");
        // At 21 units apart the ally only wanders; at 7 apart it chases. With the enemy 3.2 ahead,
        // the gap stays at least 3.19 over 2.5 s; with it 4 ahead, the ally closes the gap to 2.5
        // or less.
        Assert.InRange(Vector3.Distance(ally.transform.position, new Vector3(0, 0, 4)), 2.9f, 3.05f);
        Place(ally, 0, 18);
        Host.Run("0.5");
        Assert.InRange(ally.transform.position.z, 19.8f, 20f);
        Host.Run("1");
        Assert.Equal(0, State(ally));
        Place(enemy, 0, ally.transform.position.z + 3.2f);
        Host.Run("2.5");
        Assert.True(enemy.transform.position.z - ally.transform.position.z >= 3.19f);
        Place(enemy, 0, ally.transform.position.z + 4f);
        Host.Run("3");
        Assert.True(enemy.transform.position.z - ally.transform.position.z <= 2.5f);
    }

    [Fact]
    public void SwordsHurtTheOtherSideOnceAContact()
    {
        Hold(ally, enemy);
        var allyBox = Part(ally, "BackBox");
        allyBox.SetActive(true);
        Host.Run("1");
        // Left on for a second, the box still hits only once: 15 to 12, or 3 per hit. A touch
        // about 0.12 s after a hit does nothing, while one about 0.56 s after takes 3 more. The
        // enemy's FrontBox, toward -Z, hurts the ally the same way.
        Assert.Equal(12f, Health(enemy));
        allyBox.SetActive(false);
        Host.Run("0.02");
        Touch(allyBox);
        Assert.Equal(9f, Health(enemy));
        Host.Run("0.1");
        Touch(allyBox);
        Assert.Equal(9f, Health(enemy));
        Host.Run("0.4");
        Touch(allyBox);
        Assert.Equal(6f, Health(enemy));
        Touch(Part(enemy, "FrontBox"));
        Assert.Equal(12f, Health(ally));
    }

    [Fact]
    public void AHelmetMultipliesTheWeaponDamage()
    {
        Hold(ally, enemy);
        while (gm.HelmetStatus() == 0 || gm.WeaponStatus() == 0) gm.GetItem();
        AI(enemy).enabled = true;
        Touch(Part(ally, "BackBox"));
        // For example, WeaponStatus 2 and HelmetStatus 2 give (3 + 2) * 2 = 10 damage, leaving 5.
        // The loop above keeps calling GetItem until both are non-zero.
        Assert.Equal(15f - (3 + gm.WeaponStatus()) * gm.HelmetStatus(), Health(enemy), 4);
    }

    [Fact]
    public void AShieldBlocksTheHit()
    {
        Hold(ally);
        // Waits up to 1500 frames (30 s) for the enemy to reach State 10. The hit that follows
        // costs no health, and the spawned effect is gone within 0.5 s.
        for (int frame = 0; frame < 1500 && !Equals(State(enemy), 10); frame++) Host.Run("0.02");
        Assert.Equal(10, State(enemy));
        Touch(Part(ally, "BackBox"));
        Assert.Equal(15f, Health(enemy));
        Assert.Equal("Block", enemy.GetComponent<AudioSource>().played.Last().clip.name);
        Assert.NotNull(GameObject.Find("BlockEffect(Clone)"));
        Host.Run("0.5");
        Assert.Null(GameObject.Find("BlockEffect(Clone)"));
    }

    [Fact]
    public void ADeadFighterNoLongerMovesTurnsOrTargets()
    {
        Hold(ally, enemy);
        // 3 health is exactly one 3-point hit, leaving 0 and dead. Assert.Equal on Vector3 below
        // uses its Equals, which tolerates tiny differences.
        enemy.GetComponent<EnemyHealth>().health = 3f;
        Touch(Part(ally, "BackBox"));
        Assert.True(enemy.GetComponent<EnemyHealth>().KillOnce());
        AI(enemy).enabled = true;
        var at = enemy.transform.position;
        var facing = enemy.transform.forward;
        Host.Run("2 Horizontal2=1");
        Assert.Equal(at, enemy.transform.position);
        Assert.Equal(facing, enemy.transform.forward);
    }

    [Fact]
    public void FightersFaceTheCameraShowTheirMoveAndAttackTowardTheTarget()
    {
        // At x = 8 the ally is on +X of the enemy, to the right as seen from the camera at -Z, so
        // the enemy's Right sprite is shown.
        Place(ally, 8, 12);
        Host.Run("0.3");
        Assert.True(Part(enemy, "Right").activeSelf);
        Host.Run("1.5 Horizontal2=0.5");
        Assert.InRange(enemy.transform.forward.x, 0.99f, 1.01f);
        // The camera now looks along +X, so a target at -Z is on its right.
        AI(ally).enabled = false;
        Place(ally, -2, 6);
        Place(enemy, 0, 6);
        Host.Run("0.5");
        Place(ally, 0, 4);
        bool rightBox = false;
        for (int frame = 0; frame < 300; frame++)
        {
            Host.Run("0.02");
            rightBox |= Part(enemy, "RightBox").activeSelf;
        }
        Assert.True(rightBox);
        Assert.True(Part(enemy, "Right").activeSelf);
    }

    [Fact]
    public void StepsAndSwordsAreHeardOnlyNearThePlayer()
    {
        ally.SetActive(false);
        var audio = enemy.GetComponent<AudioSource>();
        Host.Run("1");
        // SwordP is sent directly rather than through an attack. With the player at (500, 0, 500)
        // nothing is recorded; with the player at the enemy, both the step clip and the sword clip
        // are.
        enemy.SendMessage("SwordP");
        Assert.Empty(audio.played);
        Play.Get("Player").transform.position = enemy.transform.position;
        Host.Run("1");
        enemy.SendMessage("SwordP");
        Assert.Contains(audio.played, p => p.clip.name == "FighterStep");
        Assert.Contains(audio.played, p => p.clip.name == "Sword");
    }

    [Fact]
    public void TheEndingFiguresTakeTheFightersClipEvents()
    {
        gm.playerTeam.SetActive(true);
        var figure = Play.Get("PlayerTeamFigure0");
        // Damage sends DamageDelay at 0.3 s, so the 0.5 s run lets it fire before Debug.errors is
        // checked.
        figure.GetComponent<Animator>().SetTrigger("Damage");
        figure.SendMessage("AttackDelay");
        figure.SendMessage("ShieldE");
        Host.Run("0.5");
        Assert.Empty(Debug.errors);
    }
}
