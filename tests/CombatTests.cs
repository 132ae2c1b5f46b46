/*
 * Plays combat scenarios through the World and RoundSetup harness. Press, Release and Tap feed
 * touch input, World.Run advances game time, and assertions then read player, enemy, boss, bullet
 * and GameUI state. Shots records when each new bullet of one exact type appears after an Attack
 * call and at what angle, Deg gives that angle, and Check compares the record with an expected
 * pattern built by Seq. Scenarios read shared static state such as RoundData, Time.time and
 * UICamera.lastHit, so a value a test sets, like lastHit, is put back before input that must not
 * land on the UI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Src = BaseCharacter.AttackSourceEnum;
using St = BaseCharacter.StateEnum;

public class CombatTests
{
    /// <summary>
    /// One frame pressed, then one frame released, so the input counts as a short tap at that point
    /// rather than a hold or a drag.
    /// </summary>
    static void Tap(float x, float y)
    {
        World.Press(x, y);
        World.Run(World.Frame);
        World.Release();
        World.Run(World.Frame);
    }

    [Fact]
    public void J3_HoldMovesAndReleaseAttacksOnceCooledDown()
    {
        var p = World.StartRound().MyPlayer;
        // Holding to the left makes the player run, and after 0.2 s it is expected at x = -60. The
        // release then becomes an attack that ends in Stand at x = -360 within 0.21 s.
        World.Press(-100, 0);
        World.Run(0.2f);
        Assert.Equal(St.Run, p.State);
        Assert.Equal(-60, p.Position.x, 0);
        World.Release();
        World.Run(World.Frame);
        Assert.Equal(St.Attack, p.State);
        World.Run(0.21f);
        Assert.Equal(St.Stand, p.State);
        Assert.Equal(-360, p.Position.x, 0);
        // A tap right after the attack leaves LastAtkTime unchanged, so the cooldown has not
        // passed. 0.1 s later the same tap attacks toward a point straight above x = -360, hence
        // Direction.y above 0.9.
        float last = p.LastAtkTime;
        Tap(-360, 150);
        Assert.Equal(last, p.LastAtkTime);
        World.Run(0.1f);
        Tap(-360, 150);
        Assert.Equal(St.Attack, p.State);
        Assert.True(p.Direction.y > 0.9f);
    }

    [Fact]
    public void J3_TapHidesGuideDragSetsGuideError()
    {
        var gm = World.Build();
        gm.RestartGame();
        // After the restart and 1.05 s, taps in the guide phase leave TargetPos at zero. The
        // second tap is also made with lastHit on a collider, so the touch lands on the UI.
        World.Run(1.05f);
        Tap(0, 100);
        Assert.Equal(Vector2.zero, gm.MyPlayer.TargetPos);
        World.Run(0.6f);
        UICamera.lastHit = new RaycastHit { collider = gm.gameObject.AddComponent<Collider>() };
        Tap(0, 100);
        Assert.Equal(Vector2.zero, gm.MyPlayer.TargetPos);
        // lastHit is emptied again so the drag below reaches the game. A press at the origin,
        // dragged to (100, 0) and released, must fire NoviceGuideError and keep the guide shown,
        // and a later plain tap hides it.
        UICamera.lastHit = new RaycastHit();
        World.Press(0, 0);
        World.Run(World.Frame);
        World.Press(100, 0);
        World.Run(World.Frame);
        World.Release();
        World.Run(World.Frame);
        Assert.Contains("NoviceGuideError", GameUI.Instance.GuideAnimator.Triggers);
        Assert.True(GameUI.Instance.GuideShown);
        World.Run(0.5f);
        Tap(50, 0);
        Assert.False(GameUI.Instance.GuideShown);
    }

    [Fact]
    public void J4_SlashHitsOncePerAttackAndKillScoresCombo()
    {
        var gm = World.StartRound();
        var p = gm.MyPlayer;
        // A fixed SprintDisplacementByTime curve makes the dash distance predictable. Five frames
        // after tapping the enemy at x = 100, the player is expected between 200 and 260.
        p.SprintDisplacementByTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1));
        var e = gm.RespawnEnemyAtRandomPos(2);
        e.Position = e.TargetPos = new Vector2(100, 0);
        Tap(100, 0);
        World.Run(5 * World.Frame);
        Assert.InRange(p.Position.x, 200, 260);
        World.Run(0.3f);
        // Enemy type 2 survives the first slash with 1 Hp and one combo. The second tap, 100 to
        // the left of the player, kills it. Combo, super power, shown kills and score are then 2,
        // 35, 1 and 12, and 2 s later the combo is back to 0 with its pad hidden.
        Assert.Equal(1, e.Hp);
        Assert.Equal(1, RoundData.Combo);
        Tap(p.Position.x - 100, 0);
        World.Run(0.3f);
        Assert.Equal(St.Die, e.State);
        Assert.Equal(2, RoundData.HighestCombo);
        Assert.Equal(2, GameUI.Instance.ComboPad.Combo);
        Assert.Equal(35, RoundData.SuperAtkPower);
        Assert.Equal(1, GameUI.Instance.KillCountPad.Kills);
        Assert.Equal(12, RoundData.Score);
        World.Run(2f);
        Assert.Equal(0, RoundData.Combo);
        Assert.False(GameUI.Instance.ComboPad.Shown);
    }

    [Fact]
    public void J4_BossScoreCorpseQueueAndDropsByOdds()
    {
        var w = RoundSetup.W(1, 100);
        w.ItemTypeThisTeamList.Add(1000);
        w.ItemOddsThisTeamList.Add(1);
        var b = RoundSetup.Boss(new[] { 200 }, new[] { 1 });
        b.ItemTypeThisTeamList.AddRange(new[] { 1600, 1000 });
        b.ItemOddsThisTeamList.AddRange(new[] { 2f, 0f });
        var gm = RoundSetup.Round(new[] { w, b });
        // ToList spawns all 21 enemies before any is killed. Each kill then drops item 1000, whose
        // odds in this wave are 1, giving 21 such items.
        var es = Enumerable.Range(0, 21).Select(i => gm.RespawnEnemyAtRandomPos(0)).ToList();
        es.ForEach(RoundSetup.Kill);
        Assert.Equal(21, RoundData.Kill);
        // 21 * 10 + 210 * 2 evaluates to 630.
        Assert.Equal(21 * 10 + 210 * 2, RoundData.Score);
        Assert.Equal(21, gm.GameContainer.GetComponentsInChildren<PickableItem>().Count(i => i.ContentId == 1000));
        // Corpses leave in order: 1.1 s after the kills the first is destroyed, and destroyed
        // objects test false, while the second still exists.
        World.Run(1.1f);
        Assert.False(es[0]);
        Assert.True(es[1]);
        World.Run(3f);
        // Clearing wave 1 leads to wave 2, built by RoundSetup.Boss, and its boss is the only
        // enemy 2.1 s later.
        RoundSetup.KillAll();
        Assert.Equal(2, gm.Wave);
        World.Run(2.1f);
        var boss = gm.EnemyCharacters.Single();
        RoundSetup.Kill(boss);
        Assert.Equal(22, RoundData.Kill);
        // 640 + 50 + 5 * 2 evaluates to 700. The boss lists item 1600 with odds 2 and 1000 with
        // odds 0, and its kill leaves two Chest objects. The boss body stays until between 4.9 and
        // 5.1 s.
        Assert.Equal(640 + 50 + 5 * 2, RoundData.Score);
        Assert.Equal(2, gm.GameContainer.GetComponentsInChildren<Chest>().Length);
        World.Run(4.9f);
        Assert.True(boss);
        World.Run(0.2f);
        Assert.False(boss);
    }

    [Fact]
    public void J5_SwordEnemyChasesReadiesSlashesAndFreezes()
    {
        // An enemy 200 units to the right of the player, on the same line, runs toward it and
        // reaches x = 170 after 0.5 s. It readies between x = 115 and 120 and holds AtkReady for
        // at least 0.45 s before attacking.
        var gm = RoundSetup.Round(new[] { RoundSetup.W(0) });
        var p = gm.MyPlayer;
        var e = gm.RespawnEnemyAtRandomPos(0);
        e.Position = new Vector2(200, -150);
        p.Position = p.TargetPos = new Vector2(0, -150);
        e.TargetCharacter = p;
        World.Run(0.5f);
        Assert.Equal(St.Run, e.State);
        Assert.Equal(new Vector2(170, -150), e.Position);
        RoundSetup.Until(() => e.State == St.AtkReady);
        Assert.InRange(e.Position.x, 115, 120);
        World.Run(0.45f);
        Assert.Equal(St.AtkReady, e.State);
        RoundSetup.Until(() => e.State == St.Attack);
        RoundSetup.Until(() => p.Hp < 100);
        // hit and f record the times of the damaging hit and of the freeze. Run(hit + d -
        // Time.time) advances to d seconds after the hit, however long Until took.
        float hit = Time.time;
        RoundSetup.Until(() => e.State == St.Freeze);
        float f = Time.time;
        Assert.Equal(90, GameUI.Instance.HpBar.Hp);
        Assert.Contains(gm.GameContainer.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("HurtWarning"));
        World.Run(hit + 0.15f - Time.time);
        // 0.15 s after the hit, the player has been knocked to an x between -30 and -20, and a
        // further slash does nothing. By 0.55 s a slash takes 10 Hp again, and the freeze lasts
        // 1.45 to 1.55 s.
        Assert.InRange(p.Position.x, -30, -20);
        p.BeAttacked(e, Src.Slash);
        Assert.Equal(90, p.Hp);
        World.Run(hit + 0.55f - Time.time);
        p.BeAttacked(e, Src.Slash);
        Assert.Equal(80, p.Hp);
        RoundSetup.Until(() => e.State != St.Freeze);
        Assert.InRange(Time.time - f, 1.45f, 1.55f);
    }


    [Fact]
    public void J5_BowBulletsHurtPlayerNotOwnSide()
    {
        var gm = World.StartRound();
        var p = gm.MyPlayer;
        var e = gm.RespawnEnemyAtRandomPos(1);
        e.Position = e.TargetPos = new Vector2(250, 0);
        e.TargetCharacter = p;
        RoundSetup.Until(() => World.All<Bullet>().Length > 0);
        var arrow = World.All<Bullet>().Single();
        // An arrow hitting its own shooter leaves its Hp at 1. The same arrow takes 10 Hp from the
        // player and is then destroyed.
        e.BeAttacked(arrow, Src.Bullet);
        Assert.Equal(1, e.Hp);
        RoundSetup.Until(() => p.Hp < 100);
        Assert.Equal(90, GameUI.Instance.HpBar.Hp);
        Assert.False(arrow);
        RoundSetup.Until(() => World.All<AcceleratingBullet>().Length > 0);
        var b = World.All<AcceleratingBullet>()[0];
        // Making the player the Owner of an accelerating bullet flips the sides: it no longer
        // hurts the player and now kills the enemy. So the side comes from Owner at the moment of
        // the hit.
        b.Owner = p;
        int hp = p.Hp;
        p.BeAttacked(b, Src.Bullet);
        Assert.Equal(hp, p.Hp);
        e.BeAttacked(b, Src.Bullet);
        Assert.Equal(St.Die, e.State);
    }

    /// <summary>
    /// Signed angle in degrees from "from" to d, positive counterclockwise, computed as atan2 of
    /// the cross and dot products. With from = right, d = up gives 90 and d = down gives -90.
    /// </summary>
    static float Deg(Vector2 d, Vector2 from) => Mathf.Atan2(from.x * d.y - from.y * d.x, Vector2.Dot(from, d)) * Mathf.Rad2Deg;

    static List<Vector2> Shots(EnemyCharacter e, float secs, System.Type type)
    {
        // Bullets already present go into seen first, so only those spawned after this Attack are
        // recorded. Each recorded entry is (seconds since the attack, angle from right).
        var seen = new HashSet<Bullet>(World.All<Bullet>());
        var r = new List<Vector2>();
        float t0 = Time.time;
        e.Attack(Vector2.right);
        // The check runs before each step, so bullets spawned inside Attack get time 0. The loop
        // runs floor(secs / Frame) + 1 times.
        for (int i = 0; i <= secs / World.Frame; i++)
        {
            // seen.Add runs before the type test, so every new bullet is marked once, whatever its
            // type, and never recorded twice.
            r.AddRange(World.All<Bullet>().Where(b => seen.Add(b) && b.GetType() == type).Select(b => new Vector2(Time.time - t0, Deg(b.Direction, Vector2.right))));
            World.Run(World.Frame);
        }
        return r;
    }

    static void Check(List<Vector2> got, IEnumerable<Vector2> want)
    {
        var w = want.ToList();
        Assert.Equal(w.Count, got.Count);
        for (int i = 0; i < w.Count; i++)
        {
            // Timing is checked on the change in lateness from the previous shot, so per-frame
            // rounding does not add up. With wanted 0 and 0.2 and actual 0.01 and 0.22, each step
            // is 0.01 late and passes. Angles must match within 0.1 degrees.
            Assert.InRange(got[i].x - w[i].x - (i > 0 ? got[i - 1].x - w[i - 1].x : 0), -0.001f, 0.02f);
            Assert.InRange(got[i].y - w[i].y, -0.1f, 0.1f);
        }
    }

    static IEnumerable<Vector2> Seq(int n, System.Func<int, Vector2> f) => Enumerable.Range(0, n).Select(f);

    [Fact]
    public void J6_TrajectoriesFireTheirAnglesCountsAndTiming()
    {
        var gm = World.StartRound();
        var bow = gm.RespawnEnemyAtRandomPos(1);
        // The bow's successive attacks are expected in this sequence: one straight Bullet at 0
        // degrees, then 12 accelerating bullets 0.2 s apart at 30 * cos(36 * i) degrees (30, about
        // 24.3, 9.3 and so on, down to -30 at i = 5), then one straight Bullet again.
        Check(Shots(bow, 0.5f, typeof(Bullet)), new[] { Vector2.zero });
        Check(Shots(bow, 2.5f, typeof(AcceleratingBullet)), Seq(12, i => new Vector2(0.2f * i, 30 * Mathf.Cos(0.2f * Mathf.PI * i))));
        Check(Shots(bow, 0.5f, typeof(Bullet)), new[] { Vector2.zero });
        var boss = RoundSetup.Boss(200);
        boss.TargetCharacter = null;
        // Boss 200 with no target fires 18 explosion bullets in three volleys 0.5 s apart, where i
        // / 6 is integer division. Each volley spans 90 degrees in 18-degree steps and is shifted
        // by -9, 0 and +9 degrees, so the first runs from -54 to 36. Its next attack gives 12
        // circular bullets 0.2 s apart, from -99 to 99 degrees.
        Check(Shots(boss, 1.9f, typeof(ExplosionBullet)), Seq(18, i => new Vector2(i / 6 * 0.5f, (i % 6 - 2.5f) * 18 + (i / 6 - 1) * 9)));
        Check(Shots(boss, 2.5f, typeof(CircularBullet)), Seq(12, i => new Vector2(0.2f * i, (i - 5.5f) * 18)));
    }

    [Fact]
    public void J7_StraightBulletLeavesFieldAndAcceleratingCaps()
    {
        var gm = World.StartRound();
        var p = gm.MyPlayer;
        var bow = gm.RespawnEnemyAtRandomPos(1);
        // Fired left from x = -400, the arrow keeps y = -100, and its collider is off once past x
        // = -480. So the player placed at -470 on its line keeps 100 Hp, and the arrow is
        // destroyed between 0.95 and 1.05 s later.
        bow.Position = bow.TargetPos = new Vector2(-400, -100);
        bow.Attack(-Vector2.right);
        var arrow = World.All<Bullet>().Single();
        RoundSetup.Until(() => arrow.Position.x < -480);
        Assert.Equal(-100, arrow.Position.y);
        Assert.False(arrow.collider2D.enabled);
        p.Position = p.TargetPos = new Vector2(-470, -100);
        World.Run(0.95f);
        Assert.Equal(100, p.Hp);
        Assert.True(arrow);
        World.Run(0.1f);
        Assert.False(arrow);
        bow.Attack(Vector2.right);
        var b = World.All<AcceleratingBullet>().Single();
        World.Run(1f);
        // The accelerating bullet is at speed 300 after 1 s. Raised to 590, it stops at 600
        // instead of passing it.
        Assert.Equal(300, b.Speed, 0);
        b.Speed = 590;
        World.Run(0.2f);
        Assert.Equal(600, b.Speed);
    }

    [Fact]
    public void J7_ExplodingIntoEightAndCircling()
    {
        var boss = RoundSetup.Boss(200);
        boss.TargetCharacter = null;
        boss.Position = boss.TargetPos = new Vector2(-200, -200);
        var t = boss.GetComponent<Boss0Trajectory>();
        // One team of arrows gives a single ExplosionBullet. The Until lambda stores its last
        // position while it exists, since a destroyed object tests false.
        t.ArrowTeamNumber = t.ArrowEveryTeamNumber = 1;
        boss.Attack(new Vector2(0.6f, 0.8f));
        var x = World.All<ExplosionBullet>().Single();
        float t0 = Time.time;
        var at = x.Position;
        RoundSetup.Until(() => { if (x) at = x.Position; return !x; });
        // It bursts 2 to 2.04 s after firing into eight plain bullets. Their angles to the
        // explosion's direction, rounded to half degrees, run from -157.5 to 157.5 in 45-degree
        // steps. Each starts within 1 unit of the burst point and is owned by the boss.
        Assert.InRange(Time.time - t0, 2f, 2.04f);
        var subs = World.All<Bullet>().Where(b => b.GetType() == typeof(Bullet)).ToList();
        Assert.Equal(Enumerable.Range(0, 8).Select(i => (i - 3.5) * 45), subs.Select(b => System.Math.Round(Deg(b.Direction, x.Direction) * 2) / 2));
        Assert.All(subs, b => Assert.True(Vector2.Distance(at, b.Position) < 1 && b.Owner == boss));
        // The following attack gives a CircularBullet. After 1 s its heading is -99 degrees less
        // 200/960 radians (about 11.9 degrees), so roughly -111, compared in whole degrees.
        boss.Attack(Vector2.right);
        var c = World.All<CircularBullet>().Single();
        World.Run(1f);
        Assert.Equal(-99 - 200 / 960f * Mathf.Rad2Deg, Deg(c.Direction, Vector2.right), 0);
    }

    [Fact]
    public void J7_BoomerangReturnsAndLaserPhases()
    {
        var boss = RoundSetup.Boss(201);
        var p = GameManager.Instance.MyPlayer;
        boss.TargetCharacter = null;
        boss.Position = boss.TargetPos = new Vector2(-300, 100);
        boss.Attack(Vector2.right);
        var b = World.All<BoomerangBullet>().Single();
        Vector2 at = b.Position, start = at;
        float far = 0;
        // The lambda keeps the boomerang's last position and its furthest distance to the right.
        // It must travel more than 50 units out and end within 10 units of its start.
        RoundSetup.Until(() => { if (b) { at = b.Position; far = Mathf.Max(far, at.x - start.x); } return !b; });
        Assert.True(far > 50);
        Assert.InRange(Vector2.Distance(start, at), 0, 10);
        p.Position = p.TargetPos = new Vector2(-100, 100);
        boss.Attack(Vector2.right);
        // With the player 200 units to the right of the boss, the next attack does no damage for
        // 0.95 s and has taken 10 Hp by 1.25 s.
        World.Run(0.95f);
        Assert.Equal(100, p.Hp);
        World.Run(0.3f);
        Assert.Equal(90, p.Hp);
        boss.Attack(-Vector2.up);
        p.Position = p.TargetPos = new Vector2(0, -150);
        boss.Attack(Vector2.right);
        // Last takes the newest LaserBullet. Its box is 960 by 40 at 2 s, and at 2.9 s its height
        // has shrunk to between 1 and 39 while the length stays 960. The laser is gone by 3.05 s.
        var l = World.All<LaserBullet>().Last();
        var box = l.GetComponent<BoxCollider2D>();
        World.Run(2f);
        Assert.Equal(new Vector2(960, 40), box.size);
        World.Run(0.9f);
        Assert.InRange(box.size.y, 1, 39);
        Assert.Equal(960, box.size.x);
        World.Run(0.15f);
        Assert.False(l);
    }

    [Fact]
    public void J8_Boss202BlinksAtMostOncePer2_5s()
    {
        // Boss 202's first slash is dodged: Hp stays 6 (the bar later reads 5/6, so 6 is full),
        // the boss moves and fires Avoid. At 2.4 s the next slash lands. At 2.55 s after the
        // dodge, another slash leaves Hp at 5.
        var boss = RoundSetup.Boss(202);
        var p = GameManager.Instance.MyPlayer;
        boss.TargetCharacter = null;
        var pos = boss.Position;
        boss.BeAttacked(p, Src.Slash);
        Assert.Equal(6, boss.Hp);
        Assert.NotEqual(pos, boss.Position);
        Assert.Contains("Avoid", boss.Animator.Triggers);
        World.Run(2.4f);
        boss.BeAttacked(p, Src.Slash);
        Assert.Equal(5, boss.Hp);
        Assert.Equal(5 / 6f, boss.GetComponentInChildren<CharacterHpBar>().Fraction);
        World.Run(0.15f);
        boss.BeAttacked(p, Src.Slash);
        Assert.Equal(5, boss.Hp);
    }

    [Fact]
    public void J8_Boss204ActsOnlyAtItsPost()
    {
        // Boss 204 stays at its post (0, 150) and hurts no one while the player is away. With the
        // player at (0, 60) it attacks, ends below y = 20 and takes 10 Hp. After its freeze it
        // only runs or stands until it is back at the post, where it readies next.
        var boss = RoundSetup.Boss(204);
        var p = GameManager.Instance.MyPlayer;
        var post = new Vector2(0, 150);
        World.Run(1f);
        Assert.Equal(post, boss.Position);
        Assert.Equal(100, p.Hp);
        p.Position = p.TargetPos = new Vector2(0, 60);
        RoundSetup.Until(() => boss.State == St.Freeze);
        Assert.True(boss.Position.y < 20);
        Assert.Equal(90, p.Hp);
        RoundSetup.Until(() => boss.State != St.Freeze);
        RoundSetup.Until(() =>
        {
            Assert.True(boss.State == St.Run || boss.State == St.Stand);
            return boss.Position == post;
        });
        RoundSetup.Until(() => boss.State == St.AtkReady);
        Assert.Equal(post, boss.Position);
    }
}
