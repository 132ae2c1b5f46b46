/*
 * Builds the game world in code, the way a loaded scene would provide it. It sets up the physics
 * layers, then creates the root with its containers, camera and night overlay. Next come the UI
 * and audio singletons and the GameManager, which is filled with prefabs from the helper methods.
 * The helpers build on one another: Art adds the blank art child, Character adds tag, layer,
 * colliders and base stats, Enemy adds enemy stats, and Arm and BulletPrefab add bullets. Art
 * always runs before any other child is added, so components can find their art at GetChild(0).
 */
using UnityEngine;

/// <summary>
/// The host's part: builds the game scene as Unity would load it (objects, prefabs and Resources, all art blank).
/// </summary>
public static class Scene
{
    public static GameManager Build()
    {
        EngineHost.Reset();
        // All 32×32 layer pairs are first set to ignore each other, so only the pairs re-enabled
        // below can collide.
        for (int a = 0; a < 32; a++)
        {
            for (int b = 0; b < 32; b++) Physics2D.IgnoreLayerCollision(a, b);
        }
        // Bullets and pickables touch the player's body only.
        Physics2D.IgnoreLayerCollision(Bullet.LayerID, BaseCharacter.PlayerDefenseLayerID, false);
        Physics2D.IgnoreLayerCollision(12, BaseCharacter.PlayerDefenseLayerID, false);

        var root = new GameObject("MainRoot");
        // Everything under the root is scaled by 0.01, so the game's units are a hundredth of a
        // world unit: a collider radius of 20 is 0.2 world units.
        root.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        root.AddComponent<MainRoot>();
        var gameContainer = Child("GameContainer", root.transform);
        var binContainer = Child("BinContainer", root.transform);
        // The bin container starts inactive, so anything placed under it is inactive too.
        binContainer.SetActive(false);
        var camera = Child("GameCamera", root.transform);
        var cam = camera.AddComponent<Camera>();
        // An orthographic size of 3.2 world units is 320 of the root's local units from the centre
        // to the top edge.
        cam.orthographicSize = 3.2f;
        // Program turns press offsets into pixels through UICamera.currentCamera, so it must be
        // set before any input is read.
        UICamera.currentCamera = cam;
        UICamera.lastHit = new RaycastHit();
        var bgNight = Child("BgNight", root.transform);
        // The night overlay starts fully transparent; Status prints its alpha as "night".
        bgNight.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

        var ui = new GameObject("GameUI").AddComponent<GameUI>();
        ui.GuideAnimator = Child("Guide", ui.transform).AddComponent<Animator>();
        var audio = new GameObject("AudioHolder").AddComponent<AudioHolder>();
        audio.SoundThunderAppear = new AudioClip("ThunderAppear");
        audio.SoundThunderAtk = new AudioClip("ThunderAtk");

        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.GameCamera = camera;
        gm.BgNight = bgNight;
        gm.GameContainer = gameContainer.transform;
        gm.BinContainer = binContainer.transform;
        // The shake curve rises from 0 to 1 at 0.1 and falls back to 0 at 0.3.
        gm.SlightlyShakeCameraCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.3f, 0));

        // The player sits on the player defense layer, the only layer bullets can hit, with 100 hp
        // and 1 damage.
        var player = Character<Player>("Player", BaseCharacter.PlayerDefenseLayerID, BaseCharacter.CharacterTypeEnum.Sword, 100, 1);
        player.RunSpeed = 300;
        player.AtkSpeed = 1500;
        player.AtkRange = 30;
        player.AtkFreezedTime = 0.3f;
        player.RespawningAnimationTime = 0.5f;
        gm.PlayerCharacterPrefab = player.gameObject;

        var arrow = BulletPrefab<Bullet>("Arrow");
        var accelerating = BulletPrefab<AcceleratingBullet>("AcceleratingBullet");
        var circular = BulletPrefab<CircularBullet>("CircularBullet");
        var boomerang = BulletPrefab<BoomerangBullet>("BoomerangBullet");
        boomerang.GetComponent<BoomerangBullet>().Decceleration = 100;
        var explosion = BulletPrefab<ExplosionBullet>("ExplosionBullet");
        // An exploding bullet spawns copies of the arrow prefab as its sub bullets.
        explosion.GetComponent<ExplosionBullet>().SubBulletPrefab = arrow;
        // The laser uses a box trigger and never moves on its own, because its speed is 0. It
        // cannot be slashed, and it is marked penetrable.
        var laser = BulletPrefab<LaserBullet>("LaserBullet", box: true);
        laser.GetComponent<Bullet>().Speed = 0;
        laser.GetComponent<Bullet>().Slashable = false;
        laser.GetComponent<Bullet>().Penetrable = true;

        var sword = Enemy<EnemyCharacter>("Sword", 100, BaseCharacter.CharacterTypeEnum.Sword, 1);
        var bow = Enemy<EnemyCharacter>("Bow", 101, BaseCharacter.CharacterTypeEnum.Bow, 1);
        // Bowmen get two bullet prefabs and two trajectories, passed through Arm's params array.
        Arm(bow, new[] { arrow, accelerating }, bow.gameObject.AddComponent<BowmanTrajectory>(), bow.gameObject.AddComponent<WavyTrajectory>());
        var shield = Enemy<EnemyCharacter>("Shield", 102, BaseCharacter.CharacterTypeEnum.Shield, 2);
        gm.EnemyCharacterPrefabs = new[] { sword.gameObject, bow.gameObject, shield.gameObject };

        // Boss ids start at 200; EnemyCharacter reports boss hurts by checking Id / 100 == 2.
        // Every boss has 6 hp, against 1 or 2 for the soldiers.
        var boss0 = Enemy<EnemyCharacter>("Boss200", 200, BaseCharacter.CharacterTypeEnum.Bow, 6);
        Arm(boss0, new[] { explosion, circular }, boss0.gameObject.AddComponent<Boss0Trajectory>(), boss0.gameObject.AddComponent<SpiralTrajectory>());
        var boss1 = Enemy<EnemyCharacter>("Boss201", 201, BaseCharacter.CharacterTypeEnum.Bow, 6);
        Arm(boss1, new[] { boomerang, laser }, boss1.gameObject.AddComponent<BowmanTrajectory>(), boss1.gameObject.AddComponent<BowmanTrajectory>());
        var boss2 = Enemy<Boss202>("Boss202", 202, BaseCharacter.CharacterTypeEnum.Sword, 6);
        var boss3 = Enemy<EnemyCharacter>("Boss203", 203, BaseCharacter.CharacterTypeEnum.Shield, 6);
        // These two boss prefabs carry a local position offset, which clones made with
        // PrefabHelper.InstantiateAndReset keep.
        boss3.transform.localPosition = new Vector3(0, 180, 0);
        var boss4 = Enemy<Boss204>("Boss204", 204, BaseCharacter.CharacterTypeEnum.Shield, 6);
        boss4.transform.localPosition = new Vector3(0, 150, 0);
        gm.BossCharacterPrefabs = new[] { boss0.gameObject, boss1.gameObject, boss2.gameObject, boss3.gameObject, boss4.gameObject };

        gm.PickableItemPrefab = Art(EngineHost.NewPrefab("PickableItem"));
        gm.PickableItemPrefab.AddComponent<InGameObject>().ArtContent = gm.PickableItemPrefab.transform.GetChild(0).gameObject;
        // Pickable items are triggers with a radius of 20 game units.
        gm.PickableItemPrefab.AddComponent<CircleCollider2D>().isTrigger = true;
        gm.PickableItemPrefab.GetComponent<CircleCollider2D>().radius = 20;
        gm.ChestPrefab = Art(EngineHost.NewPrefab("Chest"));
        // Chest Hp is left at 0, so the first hit in Chest.BeAttacked takes it to -1 and breaks
        // the chest.
        gm.ChestPrefab.tag = "Chest";
        gm.ChestPrefab.AddComponent<Chest>().ArtContent = gm.ChestPrefab.transform.GetChild(0).gameObject;
        gm.ChestPrefab.AddComponent<CircleCollider2D>().radius = 20;
        gm.BombPrefab = Art(EngineHost.NewPrefab("Bomb"));
        gm.BombPrefab.AddComponent<Bomb>().ArtContent = gm.BombPrefab.transform.GetChild(0).gameObject;
        // The buff holder prefabs get no art child.
        gm.BuffHolderPrefabs = new[]
        {
            EngineHost.NewPrefab("HuixueBuff").AddComponent<HuixueBuff>().gameObject,
            EngineHost.NewPrefab("LeiqieBuff").AddComponent<LeiqieBuff>().gameObject,
            EngineHost.NewPrefab("LeiyingjifengBuff").AddComponent<LeiyingjifengBuff>().gameObject,
            EngineHost.NewPrefab("LeizhangBuff").AddComponent<LeizhangBuff>().gameObject,
        };

        gm.ThunderStandPrefab = Art(EngineHost.NewPrefab("ThunderStand"));
        gm.HurtWarningEffect = Art(EngineHost.NewPrefab("HurtWarning"));
        gm.AppearEffect = new[] { Art(EngineHost.NewPrefab("Appear")) };
        gm.ArrowBrokenEffect = Art(EngineHost.NewPrefab("ArrowBroken"));
        gm.BlewBloodEffects = new[] { Art(EngineHost.NewPrefab("BlewBlood")) };
        gm.SlashBloodEffect = Art(EngineHost.NewPrefab("SlashBlood"));
        gm.AtkEffects = new[] { Art(EngineHost.NewPrefab("AtkEffect")) };
        gm.SprintEffectPrefab = Art(EngineHost.NewPrefab("SprintEffect"));
        gm.SprintEffectPrefab.AddComponent<SprintEffect>();

        Resources.Register("Game/CharacterHpBar", EngineHost.NewPrefab("CharacterHpBar").AddComponent<CharacterHpBar>().gameObject);
        Resources.Register("Game Effect/Laser", Art(EngineHost.NewPrefab("Laser")));
        Resources.Register("Game Effect/WindEffectLizi", Art(EngineHost.NewPrefab("WindEffectLizi")));
        Resources.Register("Game Effect/BuffEffect", Art(EngineHost.NewPrefab("BuffEffect")));
        // One recharge offer, stored as index 0 across the parallel lists; Program prints
        // Name.Count as the offer count.
        var offers = EngineHost.NewPrefab("RechargeInfoHolder").AddComponent<RechargeInfoHolder>();
        offers.Name.Add("coins100");
        offers.Open.Add(true);
        offers.DisplayName.Add("100 coins");
        offers.Price.Add(6f);
        offers.Coin.Add(100);
        offers.Code.Add("001");
        Resources.Register("RechargeInfoHolder", offers.gameObject);
        return gm;
    }

    /// <summary>
    /// Local position and scale are reset after parenting, so the child sits at the parent's origin
    /// and takes on the parent's scale.
    /// </summary>
    private static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>Adds the blank art child (sprite and animator) a prefab shows.</summary>
    private static GameObject Art(GameObject prefab)
    {
        // Art returns the prefab, not the art child, so calls can wrap NewPrefab directly.
        var art = EngineHost.NewPrefab("ArtContent", prefab.transform);
        art.AddComponent<SpriteRenderer>();
        art.AddComponent<Animator>();
        return prefab;
    }

    /// <summary>
    /// Every character gets a body collider and a trigger AttackRing child. The ring is added after
    /// the art, so the art stays at child index 0.
    /// </summary>
    private static T Character<T>(string name, int layer, BaseCharacter.CharacterTypeEnum type, int hp, int damage) where T : BaseCharacter
    {
        var prefab = Art(EngineHost.NewPrefab(name));
        prefab.tag = "Character";
        prefab.layer = layer;
        prefab.AddComponent<CircleCollider2D>();
        var c = prefab.AddComponent<T>();
        c.ArtContent = prefab.transform.GetChild(0).gameObject;
        c.AttackRing = EngineHost.NewPrefab("AttackRing", prefab.transform).AddComponent<CircleCollider2D>();
        c.AttackRing.isTrigger = true;
        c.CharacterType = type;
        c.HpMax = hp;
        c.AtkDamage = damage;
        // The sprint displacement curve is linear, from 0 to 1.
        c.SprintDisplacementByTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        return c;
    }

    private static T Enemy<T>(string name, int id, BaseCharacter.CharacterTypeEnum type, int hp) where T : EnemyCharacter
    {
        // Enemies go on the enemy defense layer and deal 10 damage.
        var e = Character<T>(name, BaseCharacter.EnemyDefenseLayerID, type, hp, 10);
        e.Id = id;
        e.HpBarWidth = 40;
        e.RunSpeed = 60;
        e.AtkDistance = 150;
        e.AtkSpeed = 600;
        e.AtkReadyTime = 0.5f;
        e.AtkFreezedTime = 1.5f;
        // Bowmen notice a target from 300 units away and other types from 120; within this range
        // EnemyCharacter switches to AtkReady.
        e.WatchRange = type == BaseCharacter.CharacterTypeEnum.Bow ? 300 : 120;
        return e;
    }

    /// <summary>
    /// UseBullet is set here, so only armed enemies shoot.
    /// </summary>
    private static void Arm(EnemyCharacter e, GameObject[] bullets, params BaseTrajectory[] trajectories)
    {
        e.UseBullet = true;
        e.BulletPrefabs = bullets;
        e.TrajectoryStrategys = trajectories;
    }

    /// <summary>
    /// Bullets default to a circle trigger of radius 8, a speed of 200 and being slashable; box
    /// gives a box trigger instead, sized by its own defaults.
    /// </summary>
    private static GameObject BulletPrefab<T>(string name, bool box = false) where T : Bullet
    {
        var prefab = Art(EngineHost.NewPrefab(name));
        prefab.tag = "Bullet";
        prefab.layer = Bullet.LayerID;
        if (box)
        {
            prefab.AddComponent<BoxCollider2D>().isTrigger = true;
        }
        else
        {
            var collider = prefab.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 8;
        }
        var bullet = prefab.AddComponent<T>();
        bullet.ArtContent = prefab.transform.GetChild(0).gameObject;
        bullet.Speed = 200;
        bullet.Slashable = true;
        bullet.VisualHeight = 20;
        return prefab;
    }
}
