/*
 * Runs one round of the arena game as a scene singleton. It loads level data, spawns the player
 * and the wave-driven enemies, and turns hurt and death callbacks into combo, score, item drops
 * and level progress. It also manages buffs, the super attack, camera shake and a stack of
 * time-scale effects. Waves rest on two pieces of shared state: _waitingRespawnList holds the
 * GameTime at which each pending enemy appears, and EnemyCharacters holds the live ones. When both
 * are empty after a death, the next wave or level starts. Awake must set Instance before the
 * static helpers, Start or RestartGame run.
 */
using Assets.Scripts.Data.Proto;
using Evterel;
using Evterel.Math;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Slow-motion factor. DidPlayerDie applies it for one real second, so at 0.1 the game advances
    /// only about 0.1 seconds of GameTime during that second.
    /// </summary>
    public const float LeiyingjifengTimeScale = 0.1f;

    public GameObject GameCamera;

    public GameObject BgNight;

    //游戏相关的常用引用
    public Player MyPlayer;
    public GameObject PlayerCharacterPrefab;
    public GameObject[] EnemyCharacterPrefabs;
    public GameObject[] BossCharacterPrefabs;

    //游戏场景相关的引用
    public Transform GameContainer;
    public Transform BinContainer;
    /// <summary>
    /// Live enemies. The spawner reuses slots whose object has been destroyed before it grows the
    /// list, and DidEnemyDie removes entries, so an empty list is one half of the wave-complete
    /// test.
    /// </summary>
    public List<EnemyCharacter> EnemyCharacters = new List<EnemyCharacter>();

    /// <summary>
    /// 不再用TeamID，现在1..n轮是NormalInterval，后面则用这个参数表示波数増加
    /// </summary>
    public int Wave = 0;
    /// <summary>
    /// Set from wave data for normal waves only; boss waves leave the previous value in place.
    /// </summary>
    public int CurWaveTotalEnemyCountToKill = 0;
    /// <summary>
    /// Pending spawn times in GameTime seconds, ascending as StartWave builds them.
    /// UpdateEnemyRespawn spawns one enemy for each entry that has come due and then removes that
    /// entry.
    /// </summary>
    public List<float> _waitingRespawnList = new List<float>();
    /// <summary>
    /// Unscaled clock reading from the last counted frame, used to add to GameRealTime.
    /// ResumeFromPanel resets it so that time spent paused is not added.
    /// </summary>
    private float _lastRealTime;
    /// <summary>
    /// Bodies of dead normal enemies that are kept on screen. DidEnemyDie fades out the oldest once
    /// more than 20 are queued, and Clear destroys all that remain.
    /// </summary>
    private readonly Queue<EnemyCharacter> _enemyCharacterCorpses = new Queue<EnemyCharacter>();

    public static GameManager Instance { get; private set; }

    //鼠标/交互相关的
    private bool _pressedLastFrame = false;
    private float _pressDownTime;
    private Vector2 _pressDownPos;

    //周围物体相关的引用
    public GameObject PickableItemPrefab;
    public GameObject ChestPrefab;
    public GameObject BombPrefab;
    /// <summary>
    /// The active buff for each buff id, indexed directly by that id. AttainBuff replaces a slot,
    /// ForceRemoveBuff and Clear empty it, and DidPlayerDie drops an item for each occupied slot.
    /// </summary>
    private readonly BaseBuff[] _buffHolders = new BaseBuff[16];
    public GameObject[] BuffHolderPrefabs;

    /// <summary>
    /// 是否处于雷鹰技流的效果中？
    /// </summary>
    public bool IsInLeiyingjifengState = false;

    //特效相关的引用
    public GameObject ThunderStandPrefab;
    public GameObject HurtWarningEffect;
    public GameObject[] AppearEffect;
    /// <summary>
    /// 可恢复的箭矢打掉起飞
    /// </summary>
    public GameObject ArrowBrokenEffect;
    /// <summary>
    /// 受攻击时身体上的血迹
    /// </summary>
    public GameObject[] BlewBloodEffects;
    /// <summary>
    /// 劈砍、穿透攻击时流出的血
    /// </summary>
    public GameObject SlashBloodEffect;
    /// <summary>
    /// 角色攻击前面出现的发亮砍痕
    /// </summary>
    public GameObject[] AtkEffects;
    /// <summary>
    /// 角色疾跑时产生的刀光
    /// </summary>
    public GameObject SprintEffectPrefab;

    /// <summary>
    /// Visual effect attached to the player for each buff id. AttainBuff creates it and it is
    /// destroyed when the buff ends or is removed.
    /// </summary>
    private readonly GameObject[] _playerBuffEffects = new GameObject[16];


    #region Shake Camera related

    public float ShakeMagnitude = 2f;

    public AnimationCurve SlightlyShakeCameraCurve;

    /// <summary>
    /// The three shake lists run in parallel: entry i of the curves, directions and sample
    /// positions describes one running shake. UpdateShakeCamera adds and removes the three entries
    /// together.
    /// </summary>
    private readonly List<float> _shakeCameraCurveSamplePositions = new List<float>();

    private List<Vector2> _shakeCameraDirections = new List<Vector2>();

    /// <summary>
    /// True once a frame has ended with no shakes. This lets UpdateShakeCamera run one more frame
    /// after the last shake ends, putting the camera back at zero, and then skip the work.
    /// </summary>
    private bool _lastFrameHasNoCurves;

    public List<AnimationCurve> _shakeCameraCurves = new List<AnimationCurve>();

    #endregion

    #region TimeScale Mgr related

    /// <summary>
    /// 游戏是否因故中断（如UI出现）
    /// </summary>
    public static bool IsPause = false;

    /// <summary>
    /// One entry in the time-scale stack; the lowest TimeScale among live entries wins. An entry
    /// ends by GameTime if StdEndTime is set, otherwise by real time. An entry with neither end
    /// time is discarded with a warning on the next update.
    /// </summary>
    public struct TimeScaleEffect
    {
        public string Id;
        public float TimeScale;
        public float? StdEndTime;
        public float? RealEndTime;
    }

    public readonly List<TimeScaleEffect> TimeScaleEffects = new List<TimeScaleEffect>();

    #endregion

    /// <summary>
    /// 之所以要以realTime为依据，是因为实际上能控制的只有游戏逻辑时间，
    /// 游戏逻辑时间比正常时间要慢。
    /// </summary>
    public static float GameRealTime;

    /// <summary>
    /// 游戏开始计时
    /// </summary>
    public static float GameTime
    {
        // Time.time is scaled, so GameTime slows and stops with Time.timeScale. Timers built on
        // it, such as spawn times and the combo limit, stretch out in slow motion.
        get { return Time.time; }
    }

    private void Awake()
    {
        // Set before any Start runs. The static time-scale helpers and PreloadAllGameAssets both
        // reach the manager through Instance.
        Instance = this;
    }

    private void Start()
    {
        // Level and wave data must be loaded before CheckAllData and before any wave lookup. Those
        // lookups index LevelDataList[Level - 1].WaveDataList[Wave - 1], with both counters
        // 1-based.
        MainData.LoadAllLevelData(Resources.Load<TextAsset>(MainData.AllLevelDataPath).bytes);
        MainData.CheckAllData();
        PreloadAllGameAssets();
    }

    /// <summary>
    /// 获取当前鼠标位置，坐标系为游戏内的坐标系
    /// </summary>
    /// <returns></returns>
    public static Vector2 CurrentMouseStdPos
    {
        get
        {
            // Takes the origin of the UI camera ray through the last touch or mouse position and
            // converts it into MainRoot's local space. The result is then clamped to the play
            // area, so a pointer outside the arena still yields a reachable point.
            var rayPos = MainRoot.InverseTransformPoint(UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition).origin).ToVector2();
            rayPos = ClampStdPos(rayPos);
            return rayPos;
        }
    }

    private void Update()
    {

        // Runs before the pause check so the effect-driven time scale is recomputed every frame.
        // While paused, it holds Time.timeScale at zero.
        UpdateTimeScaleEffect();

        if (MyPlayer)
        {
            if (!IsPause)
            {
                // Panels counted by MainRoot pause the game only while the player exists. Pause
                // and resume each happen on the frame the panel count crosses zero.
                if (MainRoot.TempSingletonPanelsCount > 0)
                {
                    PauseForPanel();
                }
            }
            else
            {
                if (MainRoot.TempSingletonPanelsCount == 0)
                {
                    ResumeFromPanel();
                }
            }
        }


        // While time is frozen, input, combo expiry, shaking, spawning and the real-time clock are
        // all skipped, so GameRealTime does not grow during a pause.
        if (Time.timeScale == 0f) return;

        UpdateInteract();
        UpdateCheckCombo();
        UpdateShakeCamera();
        UpdateEnemyRespawn();

        float curRealTime = Time.realtimeSinceStartup;
        // Adds the unscaled time since the last counted frame. Unlike GameTime, this clock keeps
        // full speed during slow motion.
        GameRealTime += (curRealTime - _lastRealTime);
        _lastRealTime = curRealTime;
    }

    private void PauseForPanel()
    {
        IsPause = true;
        Time.timeScale = 0f;
    }

    private void ResumeFromPanel()
    {
        IsPause = false;
        // Restarting the real-time reference keeps the whole pause out of GameRealTime. The
        // time-scale update then restores the effect-driven scale that PauseForPanel had forced to
        // zero.
        _lastRealTime = Time.realtimeSinceStartup;
        UpdateTimeScaleEffect();
    }

    /// <summary>
    /// Tears down the round: player, live enemies, corpses, everything under GameContainer, buffs,
    /// time effects and coroutines tagged "Game". It then resets the UI pads and the night
    /// background. RoundData is left alone here; RestartGame clears it separately.
    /// </summary>
    public void Clear()
    {
        if (MyPlayer)
        {
            MyPlayer.DestroySelf();
        }
        foreach (var enemy in EnemyCharacters)
        {
            enemy.DestroySelf();
        }
        EnemyCharacters.Clear();

        while (_enemyCharacterCorpses.Count > 0)
        {
            _enemyCharacterCorpses.Dequeue().DestroySelf();
        }

        Wave = 1;
        _waitingRespawnList.Clear();
        CurWaveTotalEnemyCountToKill = 0;

        // Destroy takes effect at the end of the frame, so destroying the children while iterating
        // over them does not change the collection mid-loop.
        foreach (Transform child in GameContainer.transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < _buffHolders.Length; i++)
        {
            if (_buffHolders[i])
            {
                Destroy(_buffHolders[i].gameObject);
                _buffHolders[i] = null;
            }
        }

        TimeScaleEffects.Clear();
        IsPause = false;
        Time.timeScale = 1f;

        // Only coroutines created with the "Game" id are cancelled. The ones started in
        // RestartGame, StartWave and DidEnemyDie are created without an id argument.
        CoroutineManager.RemoveCoroutines(x => x.ID == "Game");

        if (GameUI.Instance)
        {
            GameUI.Instance.ComboPad.ImmediatelyHide();
            GameUI.Instance.HpBar.SetImmediately(0, 0);
            GameUI.Instance.KillCountPad.ResetTo(0);
            GameUI.Instance.SuperAtkBar.ClearPower();
        }


        BgNight.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// 重新启动游戏。
    /// </summary>
    public void RestartGame()
    {
        // Staged timeline after clearing: the player appears at 0.5 s, the camera shakes at 0.81
        // s, the guide shows at 1 s, and wave 1 plus the level banner start at 1.5 s. Until 0.5 s
        // MyPlayer is null, which Update and UpdateInteract handle by testing it first.
        Clear();

        RoundData.ClearRoundData();
        RoundData.RoundStartTime = GameTime;
        RoundData.LastRespawnOrReviveTime = GameTime;

        CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(0.5f, () =>
        {
            MyPlayer = PrefabHelper.InstantiateAndReset<Player>(PlayerCharacterPrefab, GameContainer);
            // Both the player and the enemies report death through DidCharacterDie, which
            // dispatches by runtime type.
            MyPlayer.DidCharacterDie += DidCharacterDie;

            GameUI.Instance.HpBar.SetImmediately(MyPlayer.Hp, MyPlayer.CurHpMax);
        }));
        CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(0.81f, () =>
        {
            SlightlyShakeCamera(-Vector2.up * 5f);      //对面向量是为了使得裁剪动画向上，
                                                        //但注意y轴current角色是向上运动的
        }));
        CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(1f, () =>
        {
            GameUI.Instance.ShowGuide();
        }));
        CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(1.5f, () =>
        {
            StartWave(1);
        }));
        CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(1.5f, () =>
        {
            GameUI.Instance.PlayPassLevelEffect(RoundData.Level);
        }));
        // Counts games played in persistent data and saves at once.
        ForeverDataHolder.ForeverData.GameTimes++;
        ForeverDataHolder.Save();
        Com.Calvalin.Unity.Plugin.CalvalinAnalysis.Instance.StartLevel(RoundData.Level.ToString());
    }

    /// <summary>
    /// 现在游戏每一波持续一定时间掉一批怪。
    /// </summary>
    /// <param name="wave"></param>
    private void StartWave(int wave)
    {
        Wave = wave;
        var waveData = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1];
        // Boss waves spawn their bosses 2 s after the wave starts and queue no normal spawns.
        if (waveData.Boss)
        {
            RoundData.LevelPeriod = LevelPeriodEnum.FightingBoss;
            CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(2.0f, () =>
            {
                RespawnBossesAtRandomPos();
            }));
        }
        else
        {
            CurWaveTotalEnemyCountToKill = waveData.EnemyNumberThisTeam;
            //使得对地方的刷新出现在第一波
            _waitingRespawnList.Clear();
            // Chains the spawn times. The first lands WaveInterval after now plus 0.2 to 0.5 s,
            // and each later one lands 0.2 to 0.5 s after the previous. With GameTime 10,
            // WaveInterval 3 and three enemies, the times might be 13.3, 13.7 and 14.1.
            for (int i = 0; i < CurWaveTotalEnemyCountToKill; i++)
            {
                float respawnTime = _waitingRespawnList.Count > 0
                    ? _waitingRespawnList[_waitingRespawnList.Count - 1]
                    : GameTime + GameNumericsHolder.WaveInterval;
                _waitingRespawnList.Add(respawnTime + Random.Range(0.2f, 0.5f));
            }
        }

        // The warning depends only on ShowBossCome, not on whether this wave is itself a boss
        // wave.
        if (waveData.ShowBossCome)
        {
            GameUI.Instance.ShowBossWarning();
        }

    }

    public void PauseGame()
    {
    }

    public EnemyCharacter RespawnEnemyAtRandomPos()
    {
        // Picks a random allowed type id for the current wave and subtracts 100 to get the prefab
        // index, so type 103 spawns EnemyCharacterPrefabs[3]. An id under 100 gives a negative
        // index, which the overload turns into a random prefab.
        var curMonsterTypeList = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1].EnemyTypeThisTeamList;
        if (curMonsterTypeList.Count <= 0)
        {
            Debug.LogError("这一波没有允许的小兵兵种！");
            return null;
        }
        int index = curMonsterTypeList[Random.Range(0, curMonsterTypeList.Count)];
        return RespawnEnemyAtRandomPos(index - 100);
    }

    public EnemyCharacter RespawnEnemyAtRandomPos(int enemyId)
    {
        // A negative id means any normal enemy prefab, chosen uniformly.
        if (enemyId < 0)
        {
            enemyId = Random.Range(0, EnemyCharacterPrefabs.Length);
        }

        if (enemyId >= EnemyCharacterPrefabs.Length)
        {
            Debug.LogError("创建敌人但ID太大。enemyId:" + enemyId);
        }

        GameObject characterPrefab = EnemyCharacterPrefabs[enemyId];

        EnemyCharacter enemyCharacter = RespawnEnemyAtRandomPos(characterPrefab);

        return enemyCharacter;
    }

    public void RespawnBossesAtRandomPos()
    {
        // BossEnemyCountList[i] says how many of BossEnemyTypeList[i] to spawn. Ids 100 to 199 map
        // to normal enemy prefab id − 100, and ids 200 to 299 map to boss prefab id − 200; other
        // ids spawn nothing. For example, type 203 with count 2 spawns two
        // BossCharacterPrefabs[3].
        var waveData = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1];
        var bossTypeList = waveData.BossEnemyTypeList;
        var bossCountList = waveData.BossEnemyCountList;
        if (bossTypeList.Count <= 0)
        {
            Debug.LogError("这一BOSS波没有兵！");
            return;
        }

        for (int i = 0; i < bossTypeList.Count; i++)
        {
            int curBossId = bossTypeList[i];
            if (curBossId / 100 == 1)
            {
                for (int num = 0; num < bossCountList[i]; num++)
				{
	                var enemyCharacter = RespawnEnemyAtRandomPos(curBossId - 100);
	                // The spawner first places the enemy at a random arena point; here it is moved
	                // to within 160 units of the center.
	                enemyCharacter.Position = GetNearCenterRandomPos();
	                enemyCharacter.TargetCharacter = MyPlayer;
				}
            }
            else if (curBossId / 100 == 2)
			{
                int index = curBossId - 200;
                if (index < 0 || index >= BossCharacterPrefabs.Length)
                {
                    Debug.LogError("生成BOSS时BossID不对：" + index);
                    continue;
                }

                Debug.LogWarning("生成BOSS：" + index + " * " + bossCountList[i]);
                for (int num = 0; num < bossCountList[i]; num++)
                {
                    GameObject characterPrefab = BossCharacterPrefabs[index];

                    var enemyCharacter = RespawnEnemyAtRandomPos(characterPrefab);
                    //除了海水怪，都在门口中出现
                    if (3 <= index && index <= 5)
                    {
                        // Boss prefabs 3 to 5 keep the local position stored on their prefab
                        // instead of a random spot near the center.
                        enemyCharacter.Position = characterPrefab.transform.localPosition;
                    }
                    else
                    {
                        enemyCharacter.Position = GetNearCenterRandomPos();
                    }

                    enemyCharacter.TargetCharacter = MyPlayer;
                }
            }

        }
    }

    //为了进入战斗地图而创建怪物的，返回新创建的实例
    private EnemyCharacter RespawnEnemyAtRandomPos(GameObject characterPrefab)
    {
      	// Every spawn goes through here: instantiate under GameContainer, hook the death callback,
      	// place at a random clamped position without physics, record in EnemyCharacters, and show
      	// the appear effect. The frame number is appended to the name, so enemies spawned from one
      	// prefab on the same frame share a name.
      	var enemyCharacter = PrefabHelper.InstantiateAndReset<EnemyCharacter>(characterPrefab, GameContainer);
        enemyCharacter.name = characterPrefab.name + " @" + Time.frameCount;
        enemyCharacter.DidCharacterDie += DidCharacterDie;

        enemyCharacter.SetPositionWithoutPhysics(GetRandomPos());

        //寻找第一个死亡的怪物，因为引用还没有去除，所以先保留它
        bool hasPastPlace = false;
        // Reuses the first slot whose enemy object has been destroyed, tested through Unity's
        // overloaded truth check, so the list does not grow with dead references.
        for (int i = 0; i < EnemyCharacters.Count; i++)
        {
            if (!EnemyCharacters[i])  //注意GameObject重载了==运算符，所以注意“空对象”和“void引用”的分别
            {
                EnemyCharacters[i] = enemyCharacter;
                hasPastPlace = true;
                break;
            }
        }

        //若没有空位，则放到尾部
        if (!hasPastPlace)
        {
            EnemyCharacters.Add(enemyCharacter);
        }

        CreateAppearEffect(enemyCharacter.Position);

        return enemyCharacter;
    }

    public void PlayerAddHp(int addHp)
    {
        // Heals and caps at CurHpMax; Hp 90 plus 30 with a maximum of 100 ends at 100. The HP bar
        // then animates to the new value.
        MyPlayer.Hp += addHp;
        if (MyPlayer.Hp > MyPlayer.CurHpMax)
        {
            MyPlayer.Hp = MyPlayer.CurHpMax;
        }

        GameUI.Instance.HpBar.EvolveTo(MyPlayer.Hp, MyPlayer.CurHpMax);
    }

    public void DidPlayerHurt(BaseCharacter player)
    {
        GameUI.Instance.HpBar.EvolveTo(player.Hp, player.CurHpMax);

        CreateHurtWarningEffect();
    }

    public void DidEnemyCharacterHurt(BaseCharacter enemyCharacter)
    {
        // Each hit on an enemy extends the combo and restarts the timer that UpdateCheckCombo
        // watches. Super-attack power rises only from the second hit of a chain onward, so combo 1
        // charges nothing and combo 3 has added 2.
        RoundData.Combo++;
        if (RoundData.Combo > RoundData.HighestCombo)
        {
            RoundData.HighestCombo = RoundData.Combo;
        }
        RoundData.LastSlashTime = GameTime;

        if (RoundData.Combo > 1)
        {
            if (GameUI.Instance)
            {
                GameUI.Instance.ComboPad.ForceShowComboAdd(RoundData.Combo);
            }
            RoundData.SuperAtkPower++;
            if (GameUI.Instance)
            {
                GameUI.Instance.SuperAtkBar.AddOnPower(RoundData.SuperAtkPower,
                MainData.GetBishaNeedCombo(ForeverDataHolder.BishaLevel));
            }
        }
    }

    public void DidHurtEnemyBySlash()
    {
    }

    public void DidBossHurt(BaseCharacter boss)
    {
    }

    /// <summary>
    /// Dispatches by runtime type; a character that is neither Player nor EnemyCharacter is
    /// ignored.
    /// </summary>
    public void DidCharacterDie(BaseCharacter character)
    {
        if (character is Player)
        {
            DidPlayerDie(character as Player);
        }
        else if (character is EnemyCharacter)
        {
            DidEnemyDie(character as EnemyCharacter);
        }
    }

    public void DidPlayerDie(Player player)
    {
        // A real-time duration keeps the slow motion to one real second. A GameTime duration at
        // scale 0.1 would last ten real seconds.
        AddTimeScaleEffectWithRealDuration(LeiyingjifengTimeScale, 1f);

        // Each active buff is ended and dropped as item 1000 plus its slot index, flung 200 to 500
        // units in a random direction.
        for (int i = 0; i < _buffHolders.Length; i++)
        {
            var buffHolder = _buffHolders[i];
            if (buffHolder)
            {
                buffHolder.EndEffect();
                DropItem(1000 + i, player.Position, Random.insideUnitCircle.normalized * Random.Range(200, 500));
            }
        }


        if (player.AnqiShooter)
        {
            int anqiId = 1100 + player.AnqiShooter.AnqiId;
            var anqiShooter = player.AnqiShooter;
            // Drops one item per remaining shot, with id 1100 plus the shooter's AnqiId, until the
            // shooter is empty.
            while (anqiShooter.Count > 0)
            {
                anqiShooter.TryReduceOne();
                DropItem(anqiId, player.Position, Random.insideUnitCircle.normalized * Random.Range(200, 500));
            }
        }

        // Counts the level down to zero, dropping one item for each level spent.
        while (RoundData.DabaojianLevel > 0)
		{
			RoundData.DabaojianLevel--;
	        DropItem(1200, player.Position, Random.insideUnitCircle.normalized * Random.Range(200, 500));
		}

        //另外，投掷到的东西，复活时也被掉落
        if (RoundData.CurRoundReviveTimes > 0)
        {
            // Makes ten drop calls with id 1300. DropItem expands each call into 2 to 5 objects,
            // so 20 to 50 objects fall in all.
            for( int i =0;i < 10;i++)
            {
                DropItem(1300, player.Position, Random.insideUnitCircle.normalized * Random.Range(100, 300));
            }
        }

        DropItem(1002, player.Position, Random.insideUnitCircle.normalized * Random.Range(200, 500));
        DropItem(1003, player.Position, Random.insideUnitCircle.normalized * Random.Range(200, 500));
        // The revive panel opens 2 s later. The coroutine carries the "Game" id, so Clear cancels
        // it if the round is reset first.
        CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine("Game", 2f, () =>
        {
            RevivePanel.Load();
        }));

    }

    public void RevivePlayer()
    {
        // Dropping every time-scale effect ends the death slow motion; Time.timeScale returns to 1
        // on the next UpdateTimeScaleEffect.
        TimeScaleEffects.Clear();
        MyPlayer.Position = Vector2.zero;
        MyPlayer.TargetPos = MyPlayer.Position;
        MyPlayer.Hp = MyPlayer.CurHpMax;
        MyPlayer.GetComponent<Collider2D>().enabled = true;
        MyPlayer.AttackRing.enabled = true;
        MyPlayer.State = BaseCharacter.StateEnum.Stand;
        GameUI.Instance.HpBar.EvolveTo(MyPlayer.Hp, MyPlayer.CurHpMax);
        MyPlayer.DidRespawnOrRevive();
        // Also starts the 1.1 s input lockout checked in UpdateInteract.
        RoundData.LastRespawnOrReviveTime = GameTime;

        // Runs the super-attack sweep without camera effects, hitting every live enemy from the
        // revived player's position.
        StartCoroutine(SuperAtkOnEnemyCoroutine(false));
    }

    private void UpdateEnemyRespawn()
    {
        // Does not advance the index after a removal, so several entries that come due on the same
        // frame all spawn on that frame.
        int index = 0;
        while (index < _waitingRespawnList.Count)
        {
            if (GameTime >= _waitingRespawnList[index])
            {
                var enemy = RespawnEnemyAtRandomPos();
                enemy.TargetCharacter = MyPlayer;
                _waitingRespawnList.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
    }

    public void DidEnemyDie(EnemyCharacter enemyCharacter)
    {
        // Handles one enemy death in order: dispose of the body, score it, drop items, possibly
        // drop a Changshengwan, and advance the wave or level when nothing is alive or pending.
        var waveData = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1];
        bool isBossCorpse;
        // Ids 200 to 299 count as bosses: their bodies are destroyed after 5 s and they do not add
        // to the kill count.
        if (enemyCharacter.Id / 100 == 2)
        {
            isBossCorpse = true;
            enemyCharacter.DestroySelf(5f);
        }
        else
        {
            isBossCorpse = false;
            _enemyCharacterCorpses.Enqueue(enemyCharacter);
            // Caps visible normal corpses at 20; the 21st death fades out the oldest one.
            while (_enemyCharacterCorpses.Count > 20)
            {
                var removeCorpse = _enemyCharacterCorpses.Dequeue();
                removeCorpse.FadeOut();
            }
        }

        if (!EnemyCharacters.Remove(enemyCharacter))
        {
            Debug.LogWarning("移除失败，bug就要积累了");
        }

        if (!isBossCorpse)
        {
            RoundData.Kill++;
            GameUI.Instance.KillCountPad.RefreshKillCount(RoundData.Kill);
            // Score grows with the combo. With KillScore 10, KillExScoreNumber 2 and combo 5, a
            // kill adds 10 + 4 × 2 = 18; a boss uses 50 as the base instead.
            int score = GameNumericsHolder.KillScore + (RoundData.Combo - 1) * GameNumericsHolder.KillExScoreNumber;
            RoundData.Score += score;
        }
        else
        {
            int score = 50 + (RoundData.Combo - 1) * GameNumericsHolder.KillExScoreNumber;
            RoundData.Score += score;
        }

        // In boss waves, itemOdds[i] is read as a count, and that many of item type i drop. In
        // normal waves, GetRandomIndexInDistribution picks one index from the odds and a single
        // item drops if that index has a type. Either way, the item flies along three times the
        // enemy's last push-back plus random scatter.
        var itemOdds = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1].ItemOddsThisTeamList;
        if (itemOdds.Count > 0)
        {
            if (waveData.Boss)
            {
                for (int i = 0; i < itemOdds.Count && i < MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1].ItemTypeThisTeamList.Count; i++)
                {
                    for (int j = 0; j < itemOdds[i]; j++)
                    {
                        int id = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1].ItemTypeThisTeamList[i];
                        DropItem(
                            id,
                            enemyCharacter.Position, 
                            enemyCharacter.JustBePushedBackDisplacement * 3f + Random.insideUnitCircle * 120f);
                    }
                }
            }
            else
            {
                int index = MainData.GetRandomIndexInDistribution(itemOdds);
                if (index >= 0 && index < MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1].ItemTypeThisTeamList.Count)
                {
                    int id = MainData.LevelDataList[RoundData.Level - 1].WaveDataList[Wave - 1].ItemTypeThisTeamList[index];
                    DropItem(
                        id,
                            enemyCharacter.Position, 
                            enemyCharacter.JustBePushedBackDisplacement * 3f + Random.insideUnitCircle * 60f);
                }
            }
        }

        //心生万是时长和杀怪数量不满足时长，因此保留概率
        CheckDropChangshengwan(enemyCharacter.Position);

        // The wave is complete when there are no live enemies and no pending spawns. If a wave
        // remains, it starts at once. After the last wave the level ends: the night background is
        // tweened toward 1 after odd levels and toward 0 after even ones. If LevelDataList has
        // another level, its wave 1 starts 3 s later.
        if (EnemyCharacters.Count <= 0 && _waitingRespawnList.Count <= 0)
        {
            if (Wave - 1 < MainData.LevelDataList[RoundData.Level - 1].WaveDataList.Count - 1)
            {
                RoundData.LevelPeriod = LevelPeriodEnum.WaitForNextLevel;
                StartWave(Wave + 1);
            }
            else
            {
                if (RoundData.Level % 2 == 1)
                {
                    CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(2.0f, () =>
                    {
                        TweenAlpha2D.Begin(BgNight, 1f, 1f);
                    }));
                }
                else if (RoundData.Level % 2 == 0)
                {
                    CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(2.0f, () =>
                    {
                        TweenAlpha2D.Begin(BgNight, 1f, 0f);
                    }));
                }

                // Finish and start are reported around the increment, so a start is reported even
                // when no further level exists.
                Com.Calvalin.Unity.Plugin.CalvalinAnalysis.Instance.FinishLevel(RoundData.Level.ToString());
                RoundData.Level++;

                if (RoundData.Level - 1 < MainData.LevelDataList.Count)
                {
                    CoroutineManager.StartCoroutine(new CoroutineManager.Coroutine(3.0f, () =>
                    {
                        RoundData.LevelPeriod = LevelPeriodEnum.FightingWithNormalEnemy;
                        StartWave(1);
                        GameUI.Instance.PlayPassLevelEffect(RoundData.Level);
                    }));

                }
                Com.Calvalin.Unity.Plugin.CalvalinAnalysis.Instance.StartLevel(RoundData.Level.ToString());


                // The unlock panel appears on reaching level 4, only while persistent data marks
                // levels as locked and not all unlocked.
                if (RoundData.Level == 4
                    && ForeverDataHolder.ForeverData.LockLevel && !ForeverDataHolder.ForeverData.UnlockedAllLevel)
                {
                    UnlockLevelPanel.Load();
                }
            }
        }

        // Every enemy death shakes the camera against the player's facing direction.
        SlightlyShakeCamera(-MyPlayer.Direction);
    }

    private void UpdateCheckCombo()
    {
        // Once ComboTimeLimit of GameTime passes without a hit, the combo drops to 0. Because it
        // is measured in GameTime, combo expiry slows with the time scale.
        if (GameTime - RoundData.LastSlashTime > GameNumericsHolder.ComboTimeLimit)
        {
            RoundData.Combo = 0;
            if (GameUI.Instance)
            {
                GameUI.Instance.ComboPad.ImmediatelyHide();
            }
        }
    }

    /// <summary>
    /// 检查是否心生万符合条件，并随机掉落心生万
    /// </summary>
    /// <param name="pos"></param>
    public void CheckDropChangshengwan(Vector2 pos)
    {
        // Drops at most one of each not-yet-eaten Changshengwan per round. Index i drops when its
        // condition delegate returns true, and it is then recorded in DroppedChangshengwans so it
        // cannot drop again this round. Several can drop from the same kill.
        for (int i = 0; i < ForeverDataHolder.ForeverData.ChangshengwanEatenList.Count; i++)
        {
            if (!ForeverDataHolder.ForeverData.ChangshengwanEatenList[i]    //没吃到过
                && !RoundData.DroppedChangshengwans.Contains(i)             //本轮未被掉出
                && i < MainData.ChangshengwanConditionList.Length
                && MainData.ChangshengwanConditionList[i]())                //该心生万符合条件
            {
                //添加对心生万的引用
                var go = DropItem(1310, pos);

                // The dropped object is an ordinary pickable item, since 1310 lies in the pickable
                // id range, and the added component tags it with its index.
                var changshengwan = go.AddComponent<Changshengwan>();
                changshengwan.Code = i;
                RoundData.DroppedChangshengwans.Add(i);
            }
        }
    }

    private void UpdateInteract()
    {
        // A press counts while any touch is down or the left mouse button is held, and only when
        // the UI camera's last hit found no collider.
        bool pressed = (Input.touches.Length > 0
                        || Input.GetKey(KeyCode.Mouse0))//鼠标按着
                       && UICamera.lastHit.collider == null;//没有碰到UI

        //复活若干秒之后才响应玩家操作
        if (GameTime - RoundData.LastRespawnOrReviveTime > 1.1f && MyPlayer && !MyPlayer.IsDurationSuperAtk)
        {
            // Holding the press steers the player toward the pointer, but only while standing or
            // running, so other states keep their target.
            if (pressed && MyPlayer)
            {
                if (MyPlayer.State == BaseCharacter.StateEnum.Stand
                    || MyPlayer.State == BaseCharacter.StateEnum.Run
                    )
                {
                    MyPlayer.TargetPos = CurrentMouseStdPos;
                }

            }

            // Press edge: remember where the press began.
            if (!_pressedLastFrame && pressed)
            {
                _pressDownTime = GameTime;
                _pressDownPos = CurrentMouseStdPos;
            }

            // Release edge: attack in the current facing if the state and cooldown allow. Then a
            // drag of more than 40 units since the press triggers the guide error, while a
            // near-stationary tap hides the guide.
            if (_pressedLastFrame && !pressed)
            {
                if (MyPlayer
                    && MyPlayer.State != BaseCharacter.StateEnum.Attack
                    && MyPlayer.State != BaseCharacter.StateEnum.Die
                    && MyPlayer.AtkCooldown
                    )
                {
                    MyPlayer.Attack(MyPlayer.Direction);

                }

                if (Vector2.Distance(CurrentMouseStdPos, _pressDownPos) > 40f)
                {
                    if (GameUI.Instance.GuideAnimator)
                    {
                        GameUI.Instance.GuideAnimator.SetTrigger("NoviceGuideError");
                    }
                }
                else
                {
                    GameUI.Instance.ForceHideGuide();
                }
            }

        }//复活时间量

        // Recorded even during the input lockout, so a press held through the lockout produces no
        // press edge when the lockout ends.
        _pressedLastFrame = pressed;
    }

    /// <summary>
    /// 在画面中散落物品
    /// </summary>
    /// <param name="id"></param>
    public GameObject DropItem(int id, Vector2 stdPos)
    {
        // Default scatter: a random offset within 150 units.
        return DropItem(id, stdPos, Random.insideUnitCircle * 150f);
    }

    /// <summary>
    /// 在画面中散列物品。相对位置可以指定，能用于爆炸特效
    /// </summary>
    /// <param name="id"></param>
    /// <param name="stdPos"></param>
    /// <param name="displacement"></param>
    /// <returns></returns>
    public GameObject DropItem(int id, Vector2 stdPos, Vector2 displacement)
    {
        // Ids 401 to 1599, where (id − 1000) / 600 truncates to 0, become pickable items. Id 1600
        // becomes a chest with 3 Hp, and 1700 a bomb that ends 5 s of GameTime later; any other id
        // logs an error and returns null. The object starts at stdPos and tweens over 0.4 s,
        // linearly and subject to time scale, to stdPos + displacement clamped to the play area.
        GameObject contentPrefab = null;

        if ((id - 1000) / 600 == 0)
        {
            contentPrefab = PickableItemPrefab;
        }
        else if (id == 1600)
        {
            contentPrefab = ChestPrefab;
        }
        else if (id == 1700)
        {
            contentPrefab = BombPrefab;
        }

        if (!contentPrefab)
        {
            Debug.LogError("id错误，找不到可掉落道具:" + id);
            return null;
        }

        if (id == 1300)//投掷道具，掉落2~5个
        {
            // Random.Range with integer bounds excludes the upper bound, giving 2 to 5 copies.
            // Each copy gets extra scatter within 50 units, and only the last one is returned.
            int dropNum = Random.Range(2, 6);
            GameObject go = null;
            for (int i = 0; i < dropNum; i++)
            {
                go = PrefabHelper.InstantiateAndReset(contentPrefab, GameContainer);
                go.layer = 12;
                var item = go.AddComponent<PickableItem>();
                item.DelayToEnablePick = 0.5f;
                item.ContentId = id;

                var igo = go.GetComponent<InGameObject>();
                igo.Position = stdPos;

                Vector2 newPos = igo.Position + displacement + Random.insideUnitCircle * 50f;
                newPos = ClampStdPos(newPos);
                var tp = TweenPosition.Begin(go, 0.4f, newPos);
                tp.method = UITweener.Method.Linear;
                tp.ignoreTimeScale = false;
            }
            return go;
        }

        var content = PrefabHelper.InstantiateAndReset(contentPrefab, GameContainer);
        if ((id - 1000) / 600 == 0)
        {
            content.layer = 12;
            var item = content.AddComponent<PickableItem>();
            item.DelayToEnablePick = 0.5f;
            item.ContentId = id;
        }
        else if (id == 1600)
        {
            content.layer = 15;
            var chest = content.GetComponent<Chest>();
            chest.Hp = 3;
        }
        else if (id == 1700)
        {
            var bomb = content.GetComponent<Bomb>();
            bomb.EndTime = GameTime + 5f;
        }

        var cigo = content.GetComponent<InGameObject>();
        cigo.Position = stdPos;

        Vector2 pos = cigo.Position + displacement;
        pos = ClampStdPos(pos);
        var cigoTp = TweenPosition.Begin(content, 0.4f, pos);
        cigoTp.method = UITweener.Method.Linear;
        cigoTp.ignoreTimeScale = false;

        return content;
    }

    /// <summary>
    /// 装备Buff，在具体buff里说明buff作用，摁掉之前的buff
    /// </summary>
    /// <param name="buffId"></param>
    public void AttainBuff(int buffId)
    {
        if (buffId < 0 || buffId >= BuffHolderPrefabs.Length)
        {
            Debug.LogError("buffId超出范围，现在是:" + buffId);
            return;
        }

        Debug.Log("获得新Buff:" + buffId);

        // An existing buff with the same id is told it was replaced and destroyed 5 s later before
        // the new holder takes its slot. The new buff's duration comes from MainData.
        if (_buffHolders[buffId])
        {
            _buffHolders[buffId].BeReplaced();
            Destroy(_buffHolders[buffId].gameObject, 5f);
            _buffHolders[buffId] = null;
        }
        _buffHolders[buffId] = PrefabHelper.InstantiateAndReset<BaseBuff>(BuffHolderPrefabs[buffId], transform);
        _buffHolders[buffId].TakeEffect(MainData.GetDurationOfBuff(buffId));

        MyPlayer.DidUseBuff(buffId);

        // Unity's overloaded == treats a destroyed effect as null. So an effect destroyed when its
        // buff ended is created again, while one still alive is kept for the new buff.
        if (_playerBuffEffects[buffId] == null)
        {
            var playerEffectPrefab = Resources.Load<GameObject>("Game Effect/BuffEffect");
            if (playerEffectPrefab != null)
            {
                var playerEffect = PrefabHelper.InstantiateAndReset(playerEffectPrefab, MyPlayer.transform);
                playerEffect.name = playerEffectPrefab.name + (1000 + buffId);
                var ani = playerEffect.GetComponentInChildren<Animator>();
                if (ani != null)
                {
                    // The animator receives 1000 plus the buff id, the same numbering DidPlayerDie
                    // uses when dropping buffs.
                    ani.SetInteger("BuffEffect_Appear", 1000 + buffId);
                }

                _playerBuffEffects[buffId] = playerEffect;
            }
            else
            {
                Debug.LogError("没有Game Effect/BuffEffect.prefab");
            }
        }
    }

    public void ForceRemoveBuff(int buffId)
    {
        if (buffId < 0 || buffId >= BuffHolderPrefabs.Length)
        {
            Debug.LogError("buffId超出范围，现在是:" + buffId);
            return;
        }

        // An empty slot is left untouched. Otherwise the buff is ended, its holder destroyed 5 s
        // later and its player effect destroyed at once.
        if (_buffHolders[buffId])
        {
            _buffHolders[buffId].EndEffect();
            Destroy(_buffHolders[buffId].gameObject, 5f);
            Destroy(_playerBuffEffects[buffId]);
            _buffHolders[buffId] = null;
        }
    }

    /// <summary>
    /// 回调函数(其实不应该写在Gamemanager中，比较通用)
    /// </summary>
    /// <param name="buff"></param>
    public void DidEndBuff(BaseBuff buff)
    {
        // Finds the slot by reference; a buff not held in any slot is ignored.
        int buffId = -1;
        for (int i = 0; i < _buffHolders.Length; i++)
        {
            if (_buffHolders[i] == buff)
            {
                buffId = i;
                break;
            }
        }

        if (buffId >= 0)
        {
            Destroy(_playerBuffEffects[buffId]);
            MyPlayer.DidEndBuff(buffId);
        }

    }

    /// <summary>
    /// 尝试使用必杀技
    /// </summary>
    public void TryUseSuperAtk()
    {
        // Requires the power threshold for the current BishaLevel and no super attack already
        // running. Restarting the waiter by name means repeated presses leave only one waiting.
        if (RoundData.SuperAtkPower >= MainData.GetBishaNeedCombo(ForeverDataHolder.BishaLevel))
        {
            if (MyPlayer.IsDurationSuperAtk) return;

            // StopCoroutine with a string only affects coroutines started with the string
            // overload, which is why both calls use the name.
            StopCoroutine("WaitingAndUseSuperAtkCoroutine");
            StartCoroutine("WaitingAndUseSuperAtkCoroutine");
        }
    }

    IEnumerator WaitingAndUseSuperAtkCoroutine()
    {
        float startWaitingTime = GameTime;
        // Waits up to 3 s of GameTime for the player to stand. On timeout the power is kept and
        // nothing fires.
        while (MyPlayer.State != BaseCharacter.StateEnum.Stand)
        {
            if (GameTime - startWaitingTime > 3f)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }

        RoundData.SuperAtkPower = 0;
        if (GameUI.Instance)
        {
            GameUI.Instance.SuperAtkBar.ClearPower();
        }

        MyPlayer.IsDurationSuperAtk = true;
        MyPlayer.Animator.SetTrigger("SupAtk");
        StartCoroutine(SuperAtkOnEnemyCoroutine(cameraEffect: true));

    }

    /// <summary>
    /// 必杀技，伤害所有怪物
    /// </summary>
    /// <returns></returns>
    IEnumerator SuperAtkOnEnemyCoroutine(bool cameraEffect)
    {
        // Iterates a copy, so the loop is unaffected if EnemyCharacters changes while enemies are
        // hit. Each enemy is hit after distance / 800 seconds, sweeping outward. If 0.05 s or less
        // of the window would remain (0.5 s with camera effects, 0.3 s without), the hit is
        // immediate. At distance 200 with camera effects, the delay is 0.25 s with 0.25 s left, so
        // the hit is delayed; at 400 nothing is left, so it is immediate.
        foreach (var enemyCharacter in EnemyCharacters.ToArray())
        {
            float sec = Vector2.Distance(enemyCharacter.Position, MyPlayer.Position) / 800f;
            Vector2 d = enemyCharacter.Position - MyPlayer.Position;
            float existTime = 0.3f;
            if (cameraEffect)
            {
                existTime = 0.5f;
            }
            float left = existTime - sec;
            if (left > 0.05f)
            {
                StartCoroutine(SweepToDie(sec, enemyCharacter, d));
            }
            else
            {
                enemyCharacter.BeAttacked(MyPlayer, BaseCharacter.AttackSourceEnum.SuperAtk);
                enemyCharacter.PushBack(d.normalized, Random.Range(40, 80));
            }
        }

        if (cameraEffect)
        {
            yield return new WaitForSeconds(0.1f);
            SlightlyShakeCamera(-Vector2.up * 5f);

            // Slashable bullets within 16 units of the player are handed to the player and sent to
            // a random point within 400 units. 0.1 s later, every slashable bullet collected here
            // is slashed.
            var bullets = Bullet.BulletInContainerList.FindAll(bullet => bullet.Slashable);
            foreach (var bullet in bullets)
            {
                Vector2 d = bullet.Position - MyPlayer.Position;
                if (d.magnitude < 16f)
                {
                    d = Random.insideUnitCircle * 400f;
                    bullet.BeChangeOwner(MyPlayer.Position + d, MyPlayer);
                }
            }
            yield return new WaitForSeconds(0.1f);
            foreach (var bullet in bullets)
            {
                bullet.DidBeSlashed();
            }
        }

        // The super-attack flag clears 0.5 s after the sweep, which also ends UpdateInteract's
        // input block.
        yield return new WaitForSeconds(0.5f);
        MyPlayer.IsDurationSuperAtk = false;
    }

    IEnumerator SweepToDie(float delay, BaseCharacter character, Vector2 d)
    {
        // The delay is divided by the player's TimeScale, so a value of 0.5 doubles the wait.
        yield return new WaitForSeconds(delay / MyPlayer.TimeScale);
        character.BeAttacked(MyPlayer, BaseCharacter.AttackSourceEnum.SuperAtk);
        character.PushBack(d.normalized, Random.Range(40, 80));
    }

    /// <summary>
    /// 根据给定的标准坐标值创建特效
    /// </summary>
    /// <param name="effects"></param>
    /// <param name="stdPos"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public GameObject CreateEffect(GameObject[] effects, Vector2 stdPos, float height)
    {
        // PrefabHelper picks from the effect array. stdPos.y is also passed to ToVector3, then the
        // height is added on y along with a −0.1 z offset.
        var content = PrefabHelper.InstantiateAndReset(effects, GameContainer);
        content.transform.localPosition = stdPos.ToVector3(stdPos.y) + new Vector3(0f, height, -0.1f);
        return content;
    }
    public void CreateHurtWarningEffect()
    {
        var content = PrefabHelper.InstantiateAndReset(HurtWarningEffect, GameContainer);
        Destroy(content, 1f);
    }

    /// <summary>
    /// 敌人出现时的特效
    /// </summary>
    /// <param name="stdPos"></param>
    public void CreateAppearEffect(Vector2 stdPos)
    {
        var content = CreateEffect(AppearEffect, stdPos, 25f);
        GameVisual.SetAllRenderersSortingLayer(content);
        Destroy(content, 2f);
    }

    /// <summary>
    /// 可恢复的箭矢被攻击掉，飞起来的特效
    /// </summary>
    /// <param name="stdPos"></param>
    /// <param name="height">角色高度</param>
    public GameObject CreateArrowBrokenEffect(Vector2 stdPos, float height)
    {
        var content = PrefabHelper.InstantiateAndReset(ArrowBrokenEffect, GameContainer);
        content.transform.localPosition = stdPos.ToVector3(stdPos.y) + new Vector3(0f, height);

        GameVisual.SetAllRenderersSortingLayer(content);
        Destroy(content, 1f);
        return content;
    }

    /// <summary>
    /// 受攻击时身体上的血迹
    /// </summary>
    /// <param name="character"></param>
    public void CreateBlewBloodEffect(BaseCharacter character)
    {
        if (!character || !character.ArtContent)
            return;

        // Parented to the character's ArtContent so the blood follows it. A destroyed or missing
        // character or ArtContent returns early above.
        var content = PrefabHelper.InstantiateAndReset(BlewBloodEffects, character.ArtContent.transform);
        content.transform.localPosition = new Vector3(0f, 25f, -0.1f);
        GameVisual.SetAllRenderersSortingLayer(content);
        Destroy(content, 3f);
    }

    /// <summary>
    /// 在这里绘制攻击效果一次性的开枪、开箭
    /// </summary>
    /// <param name="stdPos"></param>
    /// <param name="stdDirection"></param>
    public void CreateAtkEffect(Vector2 stdPos, Vector2 stdDirection)
    {
        var content = CreateEffect(AtkEffects, stdPos, 30f);
        // Rotates the slash so its local right axis points along the attack direction.
        content.transform.right = stdDirection;
        Destroy(content, 1f);
    }

    /// <summary>
    /// 角色疾跑时在身后产生的刀光效果。
    /// </summary>
    /// <param name="stdStartPos"></param>
    /// <param name="attacker"></param>
    /// <param name="faceDir"></param>
    /// <param name="id"></param>
    public void CreateSprintEffect(Vector2 stdStartPos, BaseCharacter attacker, BaseCharacter.FaceDirectionEnum faceDir, int id)
    {
        Vector2 displacement;
        // Offsets the effect from the attacker by facing: 93 units sideways and 37 up for left and
        // right, 100 up for Up, a small offset for Down, and none for any other value.
        switch (faceDir)
        {
            case BaseCharacter.FaceDirectionEnum.Right:
                displacement = new Vector2(93f, 37f);
                break;
            case BaseCharacter.FaceDirectionEnum.Up:
                displacement = new Vector2(-3f, 100f);
                break;
            case BaseCharacter.FaceDirectionEnum.Left:
                displacement = new Vector2(-93f, 37f);
                break;
            case BaseCharacter.FaceDirectionEnum.Down:
                displacement = new Vector2(3.5f, -12f);
                break;
            default:
                displacement = Vector2.zero;
                break;
        }

        Vector2 pos = attacker.Position + displacement;
        var sprintEffect = PrefabHelper.InstantiateAndReset(SprintEffectPrefab, GameContainer).GetComponent<SprintEffect>();
        sprintEffect.Initialize(pos, attacker.transform, displacement, id, MyPlayer);
        Destroy(sprintEffect.gameObject, 1f);

        // Only sprint effect id 4 plays the thunder attack sound.
        if (id == 4)
        {
            AudioHolder.PlayAudio(AudioHolder.Instance.SoundThunderAtk);
        }
    }

    #region Shake Camera related funcs

    /// <summary>
    /// 轻微的镜头抖动
    /// </summary>
    /// <param name="dir"></param>
    public void SlightlyShakeCamera(Vector2 dir)
    {
        // Each call starts an independent shake using the shared curve; overlapping shakes add up.
        _shakeCameraCurves.Add(SlightlyShakeCameraCurve);
        _shakeCameraDirections.Add(dir);
        _shakeCameraCurveSamplePositions.Add(0f);
    }

    private void UpdateShakeCamera()
    {
        if (!_lastFrameHasNoCurves || _shakeCameraCurves.Count > 0)
        {
            Vector2 displacement = Vector2.zero;
            for (int i = 0; i < _shakeCameraCurves.Count; i++)
            {
                // Advanced by scaled deltaTime, so shakes slow down in slow motion. A shake ends
                // once its position passes the time of the curve's last key, and removal steps i
                // back so the shifted next entry is not skipped. Live shakes add direction × curve
                // value × ShakeMagnitude: direction (0, −5), value 0.5 and magnitude 2 give (0,
                // −5).
                _shakeCameraCurveSamplePositions[i] += Time.deltaTime;
                if (_shakeCameraCurveSamplePositions[i] > _shakeCameraCurves[i][_shakeCameraCurves[i].length - 1].time)
                {
                    _shakeCameraCurveSamplePositions.RemoveAt(i);
                    _shakeCameraDirections.RemoveAt(i);
                    _shakeCameraCurves.RemoveAt(i);
                    i--;
                }
                else
                {
                    displacement += _shakeCameraDirections[i] * _shakeCameraCurves[i].Evaluate(_shakeCameraCurveSamplePositions[i]) * ShakeMagnitude;
                }
            }

            // The camera's x and y are set outright to the summed offset, so its rest position is
            // the origin; z is kept.
            GameCamera.transform.localPosition = displacement.ToVector3(GameCamera.transform.localPosition.z);
        }


        _lastFrameHasNoCurves = _shakeCameraCurves.Count == 0;
    }

    #endregion

    #region Timescale & Timecontroller Related Funcs

    private void UpdateTimeScaleEffect()
    {
        if (IsPause)
        {
            // While paused, no effect is checked. Real-time effects whose end passed during the
            // pause are dropped on the first update after resuming.
            if (Time.timeScale != 0) Time.timeScale = 0;
        }
        else
        {
            int i = 0;
            while (i < TimeScaleEffects.Count)
            {
                if (TimeScaleEffects[i].StdEndTime != null)
                {
                    if (GameTime >= TimeScaleEffects[i].StdEndTime)
                    {
                        TimeScaleEffects.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                else if (TimeScaleEffects[i].RealEndTime != null)
                {
                    if (Time.realtimeSinceStartup >= TimeScaleEffects[i].RealEndTime)
                    {
                        TimeScaleEffects.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    Debug.LogWarning("i:" + i + ", efc:" + TimeScaleEffects.Count);
                    TimeScaleEffects.RemoveAt(i);
                }

            }

            // The slowest live effect wins: effects of 0.5 and 0.1 give 0.1. The physics step
            // scales with it (0.1 gives 0.001 s), so physics keeps the same number of steps per
            // game second.
            Time.timeScale = TimeScaleEffects.Count > 0
                ? Mathf.Min(TimeScaleEffects.Select(x => x.TimeScale).ToArray())
                : 1f;
            Time.fixedDeltaTime = 0.01f * Time.timeScale;
        }
    }

    /// <summary>
    /// Ends by GameTime, so while a slower effect is active it lasts longer in real time.
    /// </summary>
    public static void AddTimeScaleEffectWithStdDuration(float timeScale, float stdDuration, string id = null)
    {
        Instance.TimeScaleEffects.Add(new TimeScaleEffect
        {
            TimeScale = timeScale, StdEndTime = GameTime + stdDuration, Id = id
        });
        Instance.UpdateTimeScaleEffect();
    }

    /// <summary>
    /// Ends by the unscaled clock, so its real length is fixed whatever the scale.
    /// </summary>
    public static void AddTimeScaleEffectWithRealDuration(float timeScale, float realDuration, string id = null)
    {
        Instance.TimeScaleEffects.Add(new TimeScaleEffect
        {
            TimeScale = timeScale,
            RealEndTime = Time.realtimeSinceStartup + realDuration,
            Id = id
        });
        Instance.UpdateTimeScaleEffect();
    }

    /// <summary>
    /// 移除最近时间内出现的所有匹配名字的效果。
    /// </summary>
    /// <param name="id"></param>
    public static void RemoveTimeScaleEffect(string id)
    {
        // Removes every effect with this id; a null id matches all effects added without one. The
        // scale is recomputed only if something was removed.
        if (Instance.TimeScaleEffects.RemoveAll(x => x.Id == id) > 0)
        {
            Instance.UpdateTimeScaleEffect();
        }
    }

    #endregion

    #region Spawn Position Calculator

    public static Vector2 GetRandomPos()
    {
        // Samples ±480 by ±320 and then clamps to ±470 by −290 to 200, so samples outside the
        // clamp land on its edge: y = 250 becomes 200.
        return ClampStdPos(new Vector2(Random.Range(-480f, 480f), Random.Range(-320f, 320f)));
    }

    public static Vector2 GetNearCenterRandomPos()
    {
        // Uniform within 160 units of the center, and not clamped.
        return Random.insideUnitCircle * 160f;
    }

    public static Vector2 ClampStdPos(Vector2 stdPos)
    {
        Vector2 newPos;
        newPos.x = Mathf.Clamp(stdPos.x, -470f, 470f);
        // The vertical range is asymmetric: 290 below the center, 200 above.
        newPos.y = Mathf.Clamp(stdPos.y, -290f, 200f);
        return newPos;
    }

    /// <summary>
    /// 判断制定点是否在有效的游戏战斗区
    /// </summary>
    /// <param name="stdPos"></param>
    /// <returns></returns>
    public static bool IsPointInsideBattleField(Vector2 stdPos)
    {
        return -480f <= stdPos.x && stdPos.x <= 480f
            && -290f <= stdPos.y && stdPos.y <= 200f;
    }

    #endregion

    #region Game Asset Preloader Helper funcs

    /// <summary>
    /// 预加载游戏资产
    /// </summary>
    public static void PreloadAllGameAssets()
    {
        //1.主角相关资产
        var p = PrefabHelper.InstantiateAndReset(Instance.PlayerCharacterPrefab, Instance.BinContainer);
        // The player prefab is instantiated under BinContainer with its colliders removed. The
        // Player component is destroyed after 0.5 s, while the object itself stays under
        // BinContainer.
        Destroy(p.GetComponent<Player>(), 0.5f);
        Destroy(p.GetComponent<Collider2D>());
        Destroy(p.GetComponent<Collider>());

        //2.物品相关资产
        var pi = PrefabHelper.InstantiateAndReset(Instance.PickableItemPrefab, Instance.BinContainer);
        Destroy(pi.GetComponent<Collider2D>());
        Destroy(pi.GetComponent<Collider>());

        // A pickable item with content id 1000 is added to the item instance the same way and
        // removed after 0.5 s.
        var pickableItem = pi.AddComponent<PickableItem>();
        pickableItem.DelayToEnablePick = 0.5f;
        pickableItem.ContentId = 1000;
        Destroy(pickableItem, 0.5f);

    }

    #endregion


}
