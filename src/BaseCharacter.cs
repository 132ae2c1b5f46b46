/*
 * Drives moving combat characters as a per-frame state machine over StateEnum. Update leaves
 * Respawning or Freeze when their timers pass, lets the UpdateAI hook pick targets or attacks,
 * walks toward TargetPos or advances an attack sprint, derives the facing from Direction and fires
 * an animator trigger when state or facing changes. Attack sprints for sword and shield types and
 * fires bullet patterns for bow types; damage flows through the abstract BeAttacked into BeDamaged
 * and Die. Timers mix GameManager.GameTime with Time.time, so check which clock a field uses.
 */
using System.Collections.Generic;
using Assets.Scripts.Game;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// 虚基类，一切能够动的物体都该有它
/// </summary>
public abstract class BaseCharacter : InGameObject, ICanAttack
{
    public const int PlayerDefenseLayerID = 9;
    public const int EnemyDefenseLayerID = 13;
    public enum CharacterTypeEnum
    {
        Sword,
        Bow,
        Shield
    }
    public enum StateEnum
    {
        Stand,
        Run,
        AtkReady,
        Attack,
        Freeze,
        Die,
        Respawning,
    }
    public enum FaceDirectionEnum
    {
        Right,
        Up, 
        Left,
        Down,
    }
    public enum AttackSourceEnum
    {
        Slash, // 砍到，有攻击动作角色直接砍到目标造成的伤害
        Bullet, // 弓箭射到，该角色发射的弓箭，射中目标造成的伤害
        SuperAtk, // 大招，濑户的三叉戟，莲的大招
        Anqi, // 暗器
        Bomb, // 炸弹伤害
    }

    public CharacterTypeEnum CharacterType;

    /// <summary>
    /// 不受玩家等技能减攻速、加攻速等因素影响的最大HP
    /// </summary>
    public int HpMax;
    public float AtkReadyTime;  // 再准备阶段，不能攻击，也不能方向
    public bool UseBullet;
    /// <summary>
    /// Also the length of the Freeze state: Update returns to Stand once Time.time is more than
    /// this past _freezeStartTime.
    /// </summary>
    public float AtkFreezedTime;   // 从前一次攻击开始算，至少要经过cd时间才能再次攻击
    public int HpBarWidth;

    public int AtkDamage = 1;
    public float AtkDistance = 300;
    public float AtkSpeed = 800;
    public float WatchRange = 150;
    public float AtkRange = 20;
    public float DefRange = 15;
    public float RunSpeed = 50;

    /// <summary>
    /// 视觉及碰撞大小比率
    /// </summary>
    public float ExtraScale = 1;

    /// <summary>
    /// Which BulletPrefabs and TrajectoryStrategys pair ShootBullet fires next; it advances
    /// round-robin after each shot.
    /// </summary>
    private int _barrageIndex;

    public GameObject[] BulletPrefabs;
    /// <summary>
    /// Paired by index with BulletPrefabs; ShootBullet logs an error and fires nothing when the two
    /// lengths differ.
    /// </summary>
    public BaseTrajectory[] TrajectoryStrategys;

    /// <summary>
    /// Maps sprint progress in [0,1) to the Lerp fraction from sprint start to TargetPos;
    /// Vector2.Lerp clamps that fraction to 0..1.
    /// </summary>
    public AnimationCurve SprintDisplacementByTime;

    public virtual int CurHpMax
    {
        get
        {
            return HpMax;
        }
    }   

    /// <summary>
    /// 无敌截至时间
    /// </summary>
    public float InvincibleUntil = Mathf.NegativeInfinity;

    public int Hp;
    protected float _LastRespawnOrReviveTime;
    public float RespawningAnimationTime;
    public float LastAtkTime;
    public StateEnum State;
    /// <summary>
    /// Also the walking destination: in Stand, any distance above 0.01 to it switches to Run.
    /// </summary>
    public Vector2 TargetPos;   // 冲刺目的地
    public float StartSprintTime;   // 冲刺开始时间
    public Vector2 Direction;   // 朝向
    /// <summary>
    /// Previous frame's state and facing; Update compares against them so animator triggers fire
    /// only on change.
    /// </summary>
    private StateEnum _lastState;

    protected float _freezeStartTime;

    private FaceDirectionEnum _lastFaceDirection;
    public FaceDirectionEnum FaceDirection;

    /// <summary>
    /// 攻击触发器，判断会否砍到人
    /// </summary>
    public CircleCollider2D AttackRing;

    protected virtual float CurSprintDistance
    {
        get
        {
            return AtkDistance;
        }
    }
    protected virtual float CurSprintSpeed
    {
        get
        {
            return AtkSpeed;
        }
    }

    public virtual int AttackDamage
    {
        get
        {
            return AtkDamage;
        }
    }

    /// <summary>
    /// Reads and writes the ring radius directly, so a set value replaces the AtkRange applied in
    /// Awake.
    /// </summary>
    public float CurAtkRange
    {
        get
        {
            return AttackRing.radius;
        }
        set
        {
            AttackRing.radius = value;
        }
    }

    public bool AtkCooldown
    {
        get
        {
            // e.g. LastAtkTime 10.0 and AtkFreezedTime 0.5 give true from Time.time 10.5 on; true
            // means another attack is allowed.
            return Time.time - LastAtkTime >= AtkFreezedTime;
        }
    }

    protected virtual float CurRunSpeed
    {
        get
        {
            return RunSpeed;
        }
    }

    public bool IsInvincible
    {
        get { return GameManager.GameTime <= InvincibleUntil; }
    }

    /// <summary>
    /// 刚刚被击飞过的话，记下位移量
    /// </summary>
    public Vector2 JustBePushedBackDisplacement;

    #region 动画相关
    public string AnimTriggerPrefix;

    public SpriteRenderer ArtContentSpriteRenderer;
    public Animator Animator;

    public Vector2 FaceDirectionVector
    {
        get
        {
            switch (FaceDirection)
            {
                case FaceDirectionEnum.Right:
                    return Vector2.right;
                case FaceDirectionEnum.Up:
                    return Vector2.up;
                case FaceDirectionEnum.Left:
                    return -Vector2.right;
                case FaceDirectionEnum.Down:
                    return -Vector2.up;
            }
            return Vector2.zero;
        }
    }
    #endregion

    #region 表现相关
    /// <summary>
    /// 能否被攻击
    /// </summary>
    public virtual bool CanBeAttacked
    {
        get
        {
            return true;
        }
    }

    public GameObject HpBarPrefab
    {
        get
        {
           return Resources.Load<GameObject>("Game/CharacterHpBar");
        }
    }

    private CharacterHpBar _characterHpBar;


    #endregion

    /// <summary>
    /// 目标被击倒时发出这个信号
    /// </summary>
    /// <param name="character"></param>
    public delegate void DidCharacterDieHandler(BaseCharacter character);
    public event DidCharacterDieHandler DidCharacterDie;

    /// <summary>
    /// Colliders already hit in the current attack; DidAttack and DidFinishAttack clear it so each
    /// attack can hit a target once.
    /// </summary>
    public List<Object> CurAttackTouchedObjects;

    /// <summary>
    /// Sprint state set by StartSprint: start position, duration in seconds, and normalized
    /// progress advanced in Update.
    /// </summary>
    private Vector2 _curSprintStartPos;
    private float _curSprintDuration;
    private float _curSprintSampleT;

    protected override void Awake()
    {
        base.Awake();
        Hp = CurHpMax;
        // ArtContent comes from InGameObject and may be missing; both lookups then stay null.
        ArtContentSpriteRenderer = ArtContent ? ArtContent.GetComponent<SpriteRenderer>() : null;
        Animator = ArtContent ? ArtContent.GetComponent<Animator>() : null;

        if (Animator != null)
        {
            Animator.logWarnings = false;
        }
        else
        {
            Debug.LogError("角色不能没有Animator。name:" + name);
        }
        // A CircleCollider2D on this object is required here; its radius becomes the body size
        // DefRange.
        GetComponent<CircleCollider2D>().radius = DefRange;
        AttackRing.radius = AtkRange;
        // HpBarWidth of 0 or less means this character gets no HP bar.
        if (HpBarWidth > 0 && !_characterHpBar)
        {
            _characterHpBar = Evterel.Math.PrefabHelper.InstantiateAndReset<CharacterHpBar>(HpBarPrefab, this.transform);
            _characterHpBar.Set(HpBarWidth, 1);
        }

    }

    void Start()
    {
        UpdateVisual();
        DidRespawnOrRevive();
    }

    public virtual void DidRespawnOrRevive()
    {
        // The time is recorded even without an Animator, but Respawning is entered only when one
        // exists and RespawningAnimationTime is positive.
        _LastRespawnOrReviveTime = GameManager.GameTime;
        if (!Animator)
        {
            return;
        }
        Animator.SetTrigger("Appear");
        if (RespawningAnimationTime > 0)
        {
            State = StateEnum.Respawning;
        }
    }

    protected void Update()
    {
        // Respawning and Freeze expire here, before UpdateAI, so the AI sees the state it can act
        // on this frame.
        if (State == StateEnum.Respawning && GameManager.GameTime >= _LastRespawnOrReviveTime + RespawningAnimationTime)
        {
            State = StateEnum.Stand;
        }
        if (State == StateEnum.Freeze && (Time.time - _freezeStartTime > AtkFreezedTime))
        {
            State = StateEnum.Stand;
        }

        // Subclass hook; it may change TargetPos or call Attack, and the movement below reacts in
        // the same frame.
        UpdateAI();

        if (State == StateEnum.Stand)
        {
            if ((TargetPos - Position).magnitude > 0.01f)
            {
                State = StateEnum.Run;
            }
        }
        
        if (State == StateEnum.Run)
        {
            Direction = (TargetPos - Position).normalized;

            // Step length for this frame; e.g. RunSpeed 50, deltaTime 0.02 and TimeScale 1 give 1
            // unit, and a target 0.8 away is reached by snapping instead of overshooting.
            float disToRun = CurRunSpeed * Time.deltaTime * TimeScale;
            if ((TargetPos - Position).magnitude <= disToRun)
            {
                Position = TargetPos;
                State = StateEnum.Stand;
            }
            else
            {
                Position = Position + (TargetPos - Position).normalized * disToRun;
            }
        }
        else if (State == StateEnum.Attack)
        {
            switch (CharacterType)
            {
                case CharacterTypeEnum.Sword:
                // 剑兵、盾兵攻击之后冲刺
                case CharacterTypeEnum.Shield:
                    // At the sprint's end this becomes a zero vector, which leaves the facing
                    // unchanged below.
                    Direction = (TargetPos - Position).normalized;

                    // Progress grows by scaled frame time over the duration; e.g. 300 units at 800
                    // per second last 0.375 s. A zero-length sprint divides by 0, giving infinity
                    // or NaN for a non-negative step, neither below 1, so it finishes at once.
                    _curSprintSampleT = _curSprintSampleT + Time.deltaTime * TimeScale / _curSprintDuration;
                    if (_curSprintSampleT < 1)
                    {
                        float sampleValue = SprintDisplacementByTime.Evaluate(_curSprintSampleT);
                        Position = Vector2.Lerp(_curSprintStartPos, TargetPos, sampleValue);
                    }
                    else
                    {
                        Position = TargetPos;
                        // This branch does not change State; while it stays Attack, later frames
                        // call DidFinishAttack again.
                        DidFinishAttack();
                    }

                    break;
                case CharacterTypeEnum.Bow:
                    // Bow attacks have no sprint: the shot was fired in Attack, so finishing is
                    // immediate.
                    DidFinishAttack();
                    break;
            }
        }


        Vector2 d = Direction;
        // The dominant axis picks the facing; a tie such as (1,1) goes to Up or Down, and a zero
        // vector keeps the last facing.
        if (d.x > Mathf.Abs(d.y))
        {
            FaceDirection = FaceDirectionEnum.Right;
        }
        else if (d.x < -Mathf.Abs(d.y))
        {
            FaceDirection = FaceDirectionEnum.Left;
        }
        else if (d.y > 0)
        {
            FaceDirection = FaceDirectionEnum.Up;
        }
        else if (d.y < 0)
        {
            FaceDirection = FaceDirectionEnum.Down;
        }

        UpdateVisual();

        // Triggers fire only when state or facing changed since last frame, so held animations are
        // not restarted.
        if (State != _lastState)
        {
            TriggerAnimation();
        }
        else if (FaceDirection != _lastFaceDirection)
        {
            TriggerAnimation();
        }

        if (Animator)
        {
            Animator.speed = TimeScale;
        }

        _lastState = State;
        _lastFaceDirection = FaceDirection;
    }

    protected virtual void UpdateAI()
    {
    }

    /// <summary>
    /// Trigger names are state plus facing, e.g. Run_Left; Freeze and Respawning set no trigger
    /// here.
    /// </summary>
    private void TriggerAnimation()
    {
        if (!Animator)
        {
            return;
        }

        switch (State)
        {
            case StateEnum.Stand:
                ClearTrigger();
                Animator.SetTrigger(StateEnum.Stand + "_" + FaceDirection);
                break;
            case StateEnum.Run:
                ClearTrigger();
                Animator.SetTrigger(StateEnum.Run + "_" + FaceDirection);
                break;
            case StateEnum.AtkReady:
                ClearTrigger();
                Animator.SetTrigger(StateEnum.AtkReady + "_" + FaceDirection);
                break;
            case StateEnum.Attack:
                ClearTrigger();
                Animator.SetTrigger(StateEnum.Attack + "_" + FaceDirection);
                break;
            case StateEnum.Die:
                ClearTrigger();
                Animator.SetTrigger(StateEnum.Die + "_" + FaceDirection);
                break;
        }
    }

    protected void ClearTrigger()
    {
        if (!Animator)
        {
            return;
        }
        // 综合复位
        for (int stateIndex = 0; stateIndex < 6; stateIndex++)
        {
            for (int dirIndex = 0; dirIndex < 4; dirIndex++)
            {
                string tri = (StateEnum) stateIndex + "_" + (FaceDirectionEnum)dirIndex;
                Animator.ResetTrigger(tri);
            }
        }
    }

    /// <summary>
    /// Only ever extends invincibility. A shorter call never cuts an existing window. This and
    /// IsInvincible both use GameTime.
    /// </summary>
    public void BecomeInvicibleFor(float time)
    {
        InvincibleUntil = Mathf.Max(InvincibleUntil, GameManager.GameTime + time);
    }

    /// <summary>
    /// 攻击
    /// </summary>
    public void Attack(Vector2 direction)
    {
        State = StateEnum.Attack;
        Direction = direction;

        StartSprintTime = Time.time;

        LastAtkTime = StartSprintTime;

        switch (CharacterType)
        {
            case CharacterTypeEnum.Sword:
                StartSprint(direction);
                break;
            case CharacterTypeEnum.Bow:
                ShootBullet(direction);
                break;
            case CharacterTypeEnum.Shield:
                StartSprint(direction);
                break;
        }

        DidAttack();
    }

    public virtual void DidAttack()
    {
        // Empties the hit list so targets from the previous attack can be hit again.
        CurAttackTouchedObjects.Clear();
    }

    /// <summary>
    /// 设置一次冲刺的目的地
    /// </summary>
    /// <param name="direction"></param>
    public void StartSprint(Vector2 direction)
    {
        // ClampStdPos can shorten the sprint below CurSprintDistance; duration uses the clamped
        // length so speed stays CurSprintSpeed, e.g. 150 units at 800 takes 0.1875 s.
        TargetPos = Position + direction.normalized * CurSprintDistance;
        TargetPos = GameManager.ClampStdPos(TargetPos);
        _curSprintStartPos = Position;
        _curSprintDuration = (TargetPos - Position).magnitude / CurSprintSpeed;
        _curSprintSampleT = 0;
    }

    /// <summary>
    /// 冲刺结束时触发
    /// </summary>
    protected virtual void DidFinishAttack()
    {
        CurAttackTouchedObjects.Clear();
    }

    #region hp related

    /// <summary>
    /// 受到伤害，如果血量小于0，就会死亡
    /// </summary>
    /// <param name="pushBackDir">方向</param>
    /// <param name="damage">伤害值</param>
    protected virtual void BeDamaged(Vector2 pushBackDir, AttackSourceEnum attackSource, int damage)
    {
        // Hp is floored at 0 before Die; otherwise the bar shows Hp over HpMax, e.g. 3 of 5 gives
        // 0.6, with 1f forcing float division.
        Hp -= damage;
        if (Hp <= 0)
        {
            Hp = 0;
            Die();

            if (_characterHpBar)
            {
                Destroy(_characterHpBar.gameObject);
            }
        }
        else if (_characterHpBar)
        {
            _characterHpBar.Set(HpBarWidth, 1f * Hp / HpMax);
        }
    }

    /// <summary>
    /// 角色死亡
    /// </summary>
    protected virtual void Die()
    {
        State = StateEnum.Die;
        // Disabled colliders are skipped by physics queries and triggers, so the dead character
        // takes no more hits.
        collider2D.enabled = false;
        if (AttackRing)
        {
            AttackRing.enabled = false;
        }



        if (DidCharacterDie != null) DidCharacterDie(this);
        GameManager.Instance.CreateBlewBloodEffect(this);
    }
    #endregion

    /// <summary>
    /// 将攻击造成的伤害传递过去
    /// </summary>
    /// <param name="attacker"></param>
    public abstract void BeAttacked(ICanAttack attacker, AttackSourceEnum attackSource);

    #region bullet
    public void ShootBullet(Vector2 direction)
    {
        if (BulletPrefabs.Length <= 0)
        {
            Debug.LogError("没有设定子弹");
            return;
        }

        if (BulletPrefabs.Length != TrajectoryStrategys.Length)
        {
            Debug.LogError("子弹种数与弹道种数不一致");
            return;
        }

        if (_barrageIndex < 0 || _barrageIndex >= BulletPrefabs.Length)
        {
            _barrageIndex = 0;
        }

        // The coroutine runs on this character, so it stops if this object is destroyed or
        // deactivated. The index cycles, e.g. with three prefabs: 0, 1, 2, 0.
        this.StartCoroutine(TrajectoryStrategys[_barrageIndex].Shooting(this, direction, BulletPrefabs[_barrageIndex], GameManager.Instance.GameContainer));
        _barrageIndex = (_barrageIndex + 1) % BulletPrefabs.Length;
    }
    #endregion
    /// <summary>
    /// 敌人攻击时，会击退玩家
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="distance"></param>
    public void PushBack(Vector2 dir, float distance)
    {
        // The recorded displacement is dir times distance before clamping, while the tween target
        // is clamped; dir is not normalized, so its length scales the push.
        JustBePushedBackDisplacement = dir * distance;
        Vector2 targetPos = Position + dir * distance;
        targetPos = GameManager.ClampStdPos(targetPos);
        // Moves over 0.2 s with ease-out through a tween rather than through the state machine.
        TweenPosition.Begin(gameObject, 0.2f, targetPos).method = UITweener.Method.EaseOut;
    }

    /// <summary>
    /// 死亡消失
    /// </summary>
    public void FadeOut()
    {
        if (ArtContent)
        {
            TweenAlpha2D.Begin(ArtContent, 1, 0);
        }
        DestroySelf(1);
    }

    public void DestroySelf()
    {
        Destroy(ArtContent);
        Destroy(gameObject);
    }

    public void DestroySelf(float delay)
    {
        Invoke("DestroySelf", delay);
    }

    /// <summary>
    /// 攻击方向
    /// </summary>
    /// <returns></returns>
    public Vector2 GetAttackDirection(Vector2 defenserPos)
    {
        // Ignores the defender's position and returns the current Direction.
        return Direction;
    }

    /// <summary>
    /// While a sword or shield character is in Attack, each body on layerMask that its AttackRing
    /// touches is hit once per attack.
    /// </summary>
    protected void CheckSlashHits(int layerMask)
    {
        // Only sword and shield attacks slash; bow attacks and every other state return here.
        if (State != StateEnum.Attack || CharacterType == CharacterTypeEnum.Bow)
        {
            return;
        }
        // Radius is scaled by the ring's lossy x scale, assuming uniform scale. Each collider
        // joins the hit list before dispatch, so it counts once per attack.
        foreach (var other in Physics2D.OverlapCircleAll(AttackRing.transform.position, AttackRing.radius * AttackRing.transform.lossyScale.x, layerMask))
        {
            if (CurAttackTouchedObjects.Contains(other))
            {
                continue;
            }
            CurAttackTouchedObjects.Add(other);
            // Chest-tagged colliders go to Chest; any other collider on layerMask must carry a
            // BaseCharacter.
            if (other.tag == "Chest")
            {
                other.GetComponent<Chest>().BeAttacked(this, AttackSourceEnum.Slash);
            }
            else
            {
                other.GetComponent<BaseCharacter>().BeAttacked(this, AttackSourceEnum.Slash);
            }
        }
    }
}
