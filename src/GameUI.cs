/*
 * Holds the in-game UI state as plain fields rather than widgets. The singleton set in Awake
 * carries four serializable pads, plus flags that the show and hide methods set. Each pad method
 * only stores the values it receives: EvolveTo stores the same as SetImmediately, and
 * RefreshKillCount the same as ResetTo. Program's Status reads HpBar and KillCountPad for its hp
 * and kills.
 */
using System;
using UnityEngine;

public class GameUI : MonoBehaviour
{
    public static GameUI Instance { get; private set; }

    public ComboPad ComboPad = new ComboPad();
    public HpBar HpBar = new HpBar();
    public KillCountPad KillCountPad = new KillCountPad();
    public SuperAtkBar SuperAtkBar = new SuperAtkBar();

    public Animator GuideAnimator;
    public bool GuideShown;
    public bool BossWarningShown;
    /// <summary>
    /// The level the level banner shows.
    /// </summary>
    public int PassedLevel;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowGuide()
    {
        GuideShown = true;
    }

    public void ForceHideGuide()
    {
        GuideShown = false;
    }

    public void ShowBossWarning()
    {
        BossWarningShown = true;
    }

    public void PlayPassLevelEffect(int level)
    {
        PassedLevel = level;
    }
}

[Serializable]
public class ComboPad
{
    public int Combo;
    public bool Shown;

    public void ImmediatelyHide()
    {
        Shown = false;
    }

    public void ForceShowComboAdd(int combo)
    {
        Combo = combo;
        Shown = true;
    }
}

[Serializable]
public class HpBar
{
    public int Hp;
    public int Max;

    public void SetImmediately(int hp, int max)
    {
        Hp = hp;
        Max = max;
    }

    public void EvolveTo(int hp, int max)
    {
        Hp = hp;
        Max = max;
    }
}

[Serializable]
public class KillCountPad
{
    public int Kills;

    public void ResetTo(int kills)
    {
        Kills = kills;
    }

    public void RefreshKillCount(int kills)
    {
        Kills = kills;
    }
}

[Serializable]
public class SuperAtkBar
{
    public int Power;
    public int Needed;

    /// <summary>
    /// Needed keeps its value; only the power is cleared.
    /// </summary>
    public void ClearPower()
    {
        Power = 0;
    }

    /// <summary>
    /// The power is replaced with the given total, not added to it.
    /// </summary>
    public void AddOnPower(int power, int needed)
    {
        Power = power;
        Needed = needed;
    }
}
