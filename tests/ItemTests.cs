/*
 * Checks pickable items and buffs: drops, pickup delay, chests, bombs, each buff's effect and the
 * super attack. Foe places a spawned enemy of a given type at a fixed point. Shot makes a bullet
 * from the type 1 enemy prefab's first bullet prefab, owned by the given character, with speed 0
 * and its collider off, so it stays put and touches nothing until a test turns the collider on.
 * HasEffect looks for a child of the player named BuffEffect followed by the id.
 */
using System.Linq;
using Assets.Scripts.Game;
using Evterel.Math;
using UnityEngine;
using Xunit;
using static BaseCharacter;

public class ItemTests
{
    internal static EnemyCharacter Foe(GameManager gm, int type, float x, float y)
    {
        var e = gm.RespawnEnemyAtRandomPos(type);
        e.Position = e.TargetPos = new Vector2(x, y);
        return e;
    }

    static Bullet Shot(GameManager gm, BaseCharacter owner, float x, float y, bool slashable)
    {
        var b = PrefabHelper.InstantiateAndReset<Bullet>(gm.EnemyCharacterPrefabs[1].GetComponent<EnemyCharacter>().BulletPrefabs[0], gm.GameContainer);
        b.Initialize(owner, Vector2.right);
        b.Position = new Vector2(x, y);
        b.Speed = 0;
        b.Slashable = slashable;
        b.collider2D.enabled = false;
        return b;
    }

    static bool HasEffect(Player p, int id) => p.GetComponentsInChildren<Transform>().Any(t => t.name == "BuffEffect" + id);

    [Fact]
    public void J9_PlayerPicksUpBuffAnqiDabaojianChangshengwanAfterDelay()
    {
        var gm = World.StartRound();
        var p = gm.MyPlayer;
        p.Hp = 50;
        // Items dropped at the player with zero speed are still there after 0.4 s and collected by
        // 0.6 s. They set anqi and Dabaojian level 1, mark Changshengwan code 1 eaten and raise Hp
        // from 50 to 90. A slash that follows leaves Hp at 90.
        var items = new[] { 1003, 1101, 1200, 1310 }.Select(id => gm.DropItem(id, p.Position, Vector2.zero)).ToArray();
        items[3].AddComponent<Changshengwan>().Code = 1;
        World.Run(0.4f);
        Assert.All(items, i => Assert.True(i));
        Assert.Equal(0, RoundData.DabaojianLevel);
        World.Run(0.2f);
        Assert.All(items, i => Assert.False(i));
        Assert.Equal((1, 1, 1), (RoundData.AnqiId, RoundData.AnqiCount, RoundData.DabaojianLevel));
        Assert.True(ForeverDataHolder.ForeverData.ChangshengwanEatenList[1]);
        Assert.Equal(90, p.Hp);
        p.BeAttacked(Foe(gm, 0, 300, 0), AttackSourceEnum.Slash);
        Assert.Equal(90, p.Hp);
    }

    [Fact]
    public void J9_ThrowingItemsDropTwoToFive_UnknownIdsRejected_ChestBreaksOnThirdHit()
    {
        var gm = World.StartRound();
        // A fixed seed makes the 40 drops repeatable. Item 1300 breaks into 2 to 5 items, and
        // every count in that range appears.
        Random.seed = 3;
        var counts = Enumerable.Range(0, 40).Select(_ =>
        {
            int before = World.All<PickableItem>().Length;
            gm.DropItem(1300, new Vector2(-300, 0));
            return World.All<PickableItem>().Length - before;
        }).Distinct().OrderBy(n => n);
        Assert.Equal(new[] { 2, 3, 4, 5 }, counts);
        // Ids 1650 and 1800 give null. A chest starts with 3 Hp, still exists 1.1 s after two
        // hits, and is gone within 1.1 s of the third.
        Assert.Null(gm.DropItem(1650, Vector2.zero));
        Assert.Null(gm.DropItem(1800, Vector2.zero));
        var chest = gm.DropItem(1600, new Vector2(300, 0)).GetComponent<Chest>();
        Assert.Equal(3, chest.Hp);
        chest.BeAttacked(gm.MyPlayer, AttackSourceEnum.Slash);
        chest.BeAttacked(gm.MyPlayer, AttackSourceEnum.Slash);
        World.Run(1.1f);
        Assert.True(chest);
        chest.BeAttacked(gm.MyPlayer, AttackSourceEnum.Slash);
        World.Run(1.1f);
        Assert.False(chest);
    }

    [Fact]
    public void J10_BombExplodesOnceAfterFiveSecondsWithinRange()
    {
        var gm = World.StartRound();
        gm._waitingRespawnList.Clear();
        var near = Foe(gm, 0, 380, 0);
        var far = Foe(gm, 1, 300, -200);
        // Distances from the bomb at (300, 0): the near foe 80, the slashable bullet and the chest
        // 100, the hard bullet about 71 and the far foe 200.
        var slashable = Shot(gm, far, 300, 100, true);
        var hard = Shot(gm, far, 250, 50, false);
        slashable.collider2D.enabled = hard.collider2D.enabled = true;
        var chest = gm.DropItem(1600, new Vector2(300, -100), Vector2.zero).GetComponent<Chest>();
        var bomb = gm.DropItem(1700, new Vector2(300, 0), Vector2.zero);
        World.Run(4.9f);
        // The bomb goes off between 4.9 and 5.1 s. The near foe dies and the slashable bullet
        // goes, while the hard bullet, the far foe and the player are untouched, so its reach
        // covers 100 units but not 200. The chest has lost one Hp by 5.6 s, the delete trigger
        // fires once, and the bomb is gone by 6.1 s.
        Assert.Equal(1, near.Hp);
        Assert.True(slashable);
        World.Run(0.2f);
        Assert.Equal(StateEnum.Die, near.State);
        Assert.False(slashable);
        Assert.True(hard);
        Assert.Equal(1, far.Hp);
        Assert.Equal(100, gm.MyPlayer.Hp);
        World.Run(0.5f);
        Assert.Equal(2, chest.Hp);
        Assert.Single(bomb.GetComponentInChildren<Animator>().Triggers, "ItemBomb_Delete");
        World.Run(0.5f);
        Assert.False(bomb);
    }

    [Fact]
    public void J11_HuixueHealsExactlyItsAmountOverTwoSeconds()
    {
        var gm = World.StartRound();
        // Buff 0 heals from 30 to about 50 after 1 s and to exactly 70 after 2.5 s, and the HP bar
        // shows the same.
        gm.MyPlayer.Hp = 30;
        gm.AttainBuff(0);
        World.Run(1f);
        Assert.InRange(gm.MyPlayer.Hp, 45, 55);
        World.Run(1.5f);
        Assert.Equal(70, gm.MyPlayer.Hp);
        Assert.Equal(70, GameUI.Instance.HpBar.Hp);
    }

    [Fact]
    public void J11_LeiyingjifengSlowsWorldWithFastSmearingPlayerUntilItEnds()
    {
        var gm = World.StartRound();
        var p = gm.MyPlayer;
        // Buff 2 sets the world time scale to 0.1 and the player's TimeScale to 10, and leaves
        // Smear objects. It still holds at 9.8 s and has ended by 10.2 s, with both scales back at
        // 1 and the smear creator removed.
        gm.AttainBuff(2);
        World.Run(1f);
        Assert.Equal(0.1f, Time.timeScale, 4);
        Assert.Equal(10, p.TimeScale);
        Assert.True(p.GetComponent<CharacterSmearCreator>());
        Assert.Contains(gm.GameContainer.Cast<Transform>(), t => t.name == "Smear");
        World.Run(8.8f);
        Assert.True(gm.IsInLeiyingjifengState);
        World.Run(0.4f);
        Assert.False(gm.IsInLeiyingjifengState);
        Assert.Equal((1f, 1f), (Time.timeScale, p.TimeScale));
        Assert.False(p.GetComponent<CharacterSmearCreator>());
    }

    [Fact]
    public void J11_LeiqieDashesAlongFacing_LeizhangAbsorbsBeforeHp()
    {
        var gm = World.StartRound();
        var p = gm.MyPlayer;
        // The frame lets the new facing apply. Buff 1 then dashes the player along it to x = -300,
        // y = 0 within 0.4 s, playing the appear and attack thunder sounds in that order.
        p.Direction = -Vector2.right;
        World.Run(World.Frame);
        gm.AttainBuff(1);
        World.Run(0.4f);
        Assert.Equal(-300f, p.Position.x, 1);
        Assert.Equal(0f, p.Position.y, 1);
        Assert.Equal(new[] { AudioHolder.Instance.SoundThunderAppear, AudioHolder.Instance.SoundThunderAtk }, AudioHolder.Instance.GetComponent<AudioSource>().Played);
        var foe = Foe(gm, 0, 300, 0);
        foe.AtkDamage = 30;
        // Under buff 3, the first 30-damage slash leaves Hp at 100 and the second lowers it to 80.
        gm.AttainBuff(3);
        p.BeAttacked(foe, AttackSourceEnum.Slash);
        Assert.Equal(100, p.Hp);
        p.BeAttacked(foe, AttackSourceEnum.Slash);
        Assert.Equal(80, p.Hp);
    }

    [Fact]
    public void J11_ReplacedBuffSkipsItsEnd_NewOneEndsAfterItsDuration()
    {
        var gm = World.StartRound();
        // Buff 1 is taken again 1 s later. Its effect is still there 2.5 s after the second pick
        // and gone 3.1 s after it, so the first buff's end does not remove the newer effect.
        gm.AttainBuff(1);
        World.Run(1f);
        gm.AttainBuff(1);
        World.Run(2.5f);
        Assert.True(HasEffect(gm.MyPlayer, 1001));
        World.Run(0.6f);
        Assert.False(HasEffect(gm.MyPlayer, 1001));
    }

    [Fact]
    public void J12_SuperAttackNeedsPowerWaitsForStandHitsAllAndSlashesBullets()
    {
        var gm = World.StartRound();
        gm._waitingRespawnList.Clear();
        // The fixed seed keeps the run repeatable. One power short of GetBishaNeedCombo(0),
        // TryUseSuperAtk does nothing. With enough power, but the player moved away from its
        // target and slowed to TimeScale 0.1, the power stays unspent through 3.2 s and then 0.5 s
        // more at normal speed.
        Random.seed = 1;
        var p = gm.MyPlayer;
        var foes = new[] { Foe(gm, 0, 100, 0), Foe(gm, 1, -400, 100), Foe(gm, 2, 0, -250) };
        var near = Shot(gm, foes[1], 10, 0, true);
        var far = Shot(gm, foes[1], 200, 150, true);
        var hard = Shot(gm, foes[1], 5, 5, false);
        int need = MainData.GetBishaNeedCombo(0);
        RoundData.SuperAtkPower = need - 1;
        gm.TryUseSuperAtk();
        World.Run(0.2f);
        Assert.False(p.IsDurationSuperAtk);
        RoundData.SuperAtkPower = need;
        p.Position = new Vector2(-200, 0);
        p.TimeScale = 0.1f;
        World.Run(World.Frame);
        gm.TryUseSuperAtk();
        World.Run(3.2f);
        Assert.Equal(need, RoundData.SuperAtkPower);
        p.TimeScale = 1;
        World.Run(0.5f);
        Assert.Equal(need, RoundData.SuperAtkPower);
        // From x = -100 the super attack starts between 0.2 and 0.5 s after the call and has ended
        // within 1 s more. Every foe is hurt and power is down to 2. The near slashable bullet
        // passed to the player as owner before going, the far one went without that, and the
        // unslashable one remains.
        p.Position = new Vector2(-100, 0);
        World.Run(World.Frame);
        gm.TryUseSuperAtk();
        World.Run(0.2f);
        Assert.Equal(need, RoundData.SuperAtkPower);
        World.Run(0.3f);
        Assert.True(p.IsDurationSuperAtk);
        World.Run(1f);
        Assert.All(foes, f => Assert.True(f.Hp < f.HpMax));
        Assert.Equal(2, RoundData.SuperAtkPower);
        Assert.Same(p, near.Owner);
        Assert.NotSame(p, far.Owner);
        Assert.False(near || far);
        Assert.True(hard);
        Assert.False(p.IsDurationSuperAtk);
        Assert.Contains("SupAtk", p.Animator.Triggers);
    }
}
