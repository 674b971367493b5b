// Stand-in for the host game's own types (global namespace): players, guns, ammo, blocks, health, stats, cards, card choice and bullets.
using System;
using System.Collections.Generic;
using Photon.Pun;
using RarityLib.Utils;
using UnboundLib.Cards;
using UnityEngine;

// Creates and removes the players of a game; the host's part, driven by tests.
public class PlayerManager
{
    private static PlayerManager current;

    public static PlayerManager instance
    {
        get { return current ?? (current = new PlayerManager()); }
    }

    public List<Player> players = new List<Player>();

    private int created;

    // A player at the position: Player, CharacterData, HealthHandler, CharacterStatModifiers, Gravity,
    // PlayerVelocity, PhotonView (ViewID 1001, 1002, ... since the last Clear) and Block, with a child "Gun"
    // carrying Gun and GunAmmo.
    public Player CreatePlayer(int teamID, Vector3 position)
    {
        players.RemoveAll(p => p == null);
        int id = created++;
        var go = new GameObject("Player " + id);
        go.transform.position = position;
        var player = go.AddComponent<Player>();
        var data = go.AddComponent<CharacterData>();
        var health = go.AddComponent<HealthHandler>();
        var stats = go.AddComponent<CharacterStatModifiers>();
        go.AddComponent<Gravity>();
        var vel = go.AddComponent<PlayerVelocity>();
        var view = go.AddComponent<PhotonView>();
        var block = go.AddComponent<Block>();
        view.ViewID = 1001 + id;
        view.IsMine = true;

        var gunObject = new GameObject("Gun");
        gunObject.transform.SetParent(go.transform, false);
        gunObject.transform.position = position;
        var gun = gunObject.AddComponent<Gun>();
        var ammo = gunObject.AddComponent<GunAmmo>();
        ammo.currentAmmo = ammo.maxAmmo;

        player.playerID = id;
        player.teamID = teamID;
        player.data = data;
        data.player = player;
        data.view = view;
        data.playerVel = vel;
        data.stats = stats;
        data.block = block;
        data.healthHandler = health;
        data.health = data.maxHealth;
        players.Add(player);
        return player;
    }

    // Between games: every player is destroyed at once and view ids start again at 1001.
    public void Clear()
    {
        foreach (var p in players.ToArray())
            if (p != null) UnityEngine.Object.DestroyImmediate(p.gameObject);
        players.Clear();
        created = 0;
    }
}

// The arena the camera shows; a player is kept inside it and a bullet leaving it is removed.
internal static class Arena
{
    public static Rect Bounds()
    {
        var cam = Camera.main;
        if (cam != null)
        {
            float dist = Mathf.Abs(cam.transform.position.z);
            Vector3 a = cam.ViewportToWorldPoint(new Vector3(0f, 0f, dist));
            Vector3 b = cam.ViewportToWorldPoint(new Vector3(1f, 1f, dist));
            return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
        }
        return new Rect(-18f, -10f, 36f, 20f);
    }
}

public class Player : MonoBehaviour
{
    public int playerID;
    public int teamID;
    public CharacterData data;
}

public class CharacterData : MonoBehaviour
{
    public float health = 100f;
    public float maxHealth = 100f;
    public bool dead;
    public bool isGrounded = true;
    public Vector3 aimDirection = Vector3.right;
    public List<CardInfo> currentCards = new List<CardInfo>();
    public PhotonView view;
    public PlayerVelocity playerVel;
    public CharacterStatModifiers stats;
    public Player player;
    public Block block;
    public HealthHandler healthHandler;
}

// Moves the player by its velocity each frame: the horizontal velocity decays by 0.9 per 1/60 s, and the position
// stays inside the arena. A player stands on the floor with its feet 0.75 below its centre; the floor or a wall it
// is stopped by takes that part of the velocity. Nothing else moves a player.
public class PlayerVelocity : MonoBehaviour
{
    public const float Feet = 0.75f;

    public Vector2 velocity;

    private void Update()
    {
        float dt = Time.deltaTime;
        Vector3 pos = transform.position + (Vector3)(velocity * dt);
        Rect r = Arena.Bounds();
        Vector3 kept = new Vector3(Mathf.Clamp(pos.x, r.xMin, r.xMax), Mathf.Clamp(pos.y, r.yMin + Feet, r.yMax), pos.z);
        if (kept.x != pos.x) velocity.x = 0f;
        if (kept.y != pos.y) velocity.y = 0f;
        transform.position = kept;
        GetComponent<CharacterData>().isGrounded = kept.y <= r.yMin + Feet;
        velocity.x *= Mathf.Pow(0.9f, dt * 60f);
        if (Mathf.Abs(velocity.x) < 0.01f) velocity.x = 0f;
    }
}

// Pulls the player down at 30 units/s² times its stats.gravity; its PlayerVelocity, which moves after it, stops
// the fall on the floor.
public class Gravity : MonoBehaviour
{
    private const float Pull = 30f;

    private void Update()
    {
        GetComponent<PlayerVelocity>().velocity.y -= Pull * GetComponent<CharacterStatModifiers>().gravity * Time.deltaTime;
    }
}

public class CharacterStatModifiers : MonoBehaviour
{
    // Multipliers
    public float movementSpeed = 1f;
    public float jump = 1f;
    public float gravity = 1f;
    public float health = 1f;
    // Additions
    public float lifeSteal;
    public int numberOfJumps;
    public int respawns;
    public int remainingRespawns;
}

public class HealthHandler : MonoBehaviour
{
    // How long isRespawning stays true after a respawn, in seconds.
    private const float RespawnTime = 0.5f;

    public bool isRespawning;
    private float respawnEnd;

    private CharacterData Data
    {
        get { return GetComponent<CharacterData>(); }
    }

    private void Update()
    {
        if (isRespawning && Time.time >= respawnEnd) isRespawning = false;
    }

    public void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true)
    {
        TakeDamage(damage, position, damagingWeapon, damagingPlayer, lethal);
    }

    // The damage is the vector's length. A hit that is not lethal leaves at least 1 health. The
    // damaging player heals damage * its lifeSteal. At 0 health a remaining respawn revives the
    // player, else it is dead.
    public void TakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true)
    {
        var data = Data;
        if (data == null || data.dead) return;
        float amount = damage.magnitude;
        if (!lethal && data.health - amount < 1f) amount = Mathf.Max(0f, data.health - 1f);
        if (amount <= 0f) return;
        data.health -= amount;
        if (damagingPlayer != null)
        {
            var source = damagingPlayer.GetComponent<CharacterStatModifiers>();
            var sourceHealth = damagingPlayer.GetComponent<HealthHandler>();
            if (source != null && sourceHealth != null && source.lifeSteal > 0f) sourceHealth.Heal(amount * source.lifeSteal);
        }
        if (data.health > 0f) return;
        var stats = GetComponent<CharacterStatModifiers>();
        if (stats != null && stats.remainingRespawns > 0)
        {
            stats.remainingRespawns--;
            isRespawning = true;
            respawnEnd = Time.time + RespawnTime;
            data.health = data.maxHealth;
        }
        else
        {
            data.health = 0f;
            data.dead = true;
        }
    }

    public void Heal(float healAmount)
    {
        var data = Data;
        if (data == null || data.dead || healAmount <= 0f) return;
        data.health = Mathf.Min(data.maxHealth, data.health + healAmount);
    }

    public void Revive(bool isFullRevive = true)
    {
        var data = Data;
        if (data == null) return;
        data.dead = false;
        data.health = data.maxHealth;
    }

    // The force is added to PlayerVelocity.velocity as it is (a mass of 1).
    public void CallTakeForce(Vector2 force, ForceMode2D forceMode = ForceMode2D.Impulse, bool forceIgnoreMass = false, bool ignoreBlock = false, float setFlying = 0f)
    {
        var vel = GetComponent<PlayerVelocity>();
        if (vel != null) vel.velocity += force;
    }
}

public class Gun : MonoBehaviour
{
    // Bullet damage of the game's base gun, multiplied by damage.
    private const float BaseBulletDamage = 55f;
    // Bullet speed of the game's base gun in units per second, multiplied by projectileSpeed.
    private const float BaseBulletSpeed = 45f;

    private static int nextBulletView = 100001;

    public float damage = 1f;
    public float attackSpeed = 0.3f;
    public int numberOfProjectiles = 1;
    // The bullets of one shot fan out evenly over +-(spread * 90) degrees around the aim.
    public float spread;
    public float knockback = 1f;
    public float projectileSpeed = 1f;
    public float reloadTime = 2f;
    public float reloadTimeAdd;
    public int reflects;
    public int ammo;

    public Action<GameObject> ShootPojectileAction;

    private float nextShot;

    // A card's template gun: multipliers at 1, additions at 0.
    internal void MakeTemplate()
    {
        damage = 1f;
        attackSpeed = 1f;
        numberOfProjectiles = 0;
        spread = 0f;
        knockback = 1f;
        projectileSpeed = 1f;
        reloadTime = 1f;
        reloadTimeAdd = 0f;
        reflects = 0;
        ammo = 0;
    }

    // The fire button. Fires when the last shot is attackSpeed seconds ago, the owner is alive and
    // the magazine is not empty; returns whether it fired.
    public bool Attack()
    {
        if (Time.time < nextShot) return false;
        var gunAmmo = GetComponent<GunAmmo>();
        if (gunAmmo != null && gunAmmo.currentAmmo <= 0) return false;
        var data = GetComponentInParent<CharacterData>();
        if (data != null && data.dead) return false;
        var owner = GetComponentInParent<Player>();
        nextShot = Time.time + attackSpeed;
        if (gunAmmo != null)
        {
            gunAmmo.currentAmmo--;
            if (gunAmmo.currentAmmo <= 0) gunAmmo.StartReload();
        }

        Vector2 aim = data != null ? (Vector2)data.aimDirection : Vector2.right;
        if (aim.sqrMagnitude < 0.000001f) aim = Vector2.right;
        aim = aim.normalized;
        int count = Mathf.Max(1, numberOfProjectiles);
        float half = spread * 90f;
        for (int i = 0; i < count; i++)
        {
            float angle = count > 1 ? Mathf.Lerp(-half, half, i / (float)(count - 1)) * Mathf.Deg2Rad : 0f;
            float c = Mathf.Cos(angle), s = Mathf.Sin(angle);
            var dir = new Vector2(aim.x * c - aim.y * s, aim.x * s + aim.y * c);

            var bullet = new GameObject("Bullet");
            bullet.transform.position = transform.position;
            var view = bullet.AddComponent<PhotonView>();
            view.ViewID = nextBulletView++;
            view.IsMine = data == null || data.view == null || data.view.IsMine;
            var move = bullet.AddComponent<MoveTransform>();
            move.velocity = (Vector3)(dir * BaseBulletSpeed * projectileSpeed);
            var hit = bullet.AddComponent<ProjectileHit>();
            hit.damage = BaseBulletDamage * damage;
            hit.ownPlayer = owner;
            if (ShootPojectileAction != null) ShootPojectileAction(bullet);
        }
        return true;
    }
}

// Refills the magazine (reloadTime + reloadTimeAdd) seconds after it runs empty; ammo put back
// while reloading ends the reload.
public class GunAmmo : MonoBehaviour
{
    public int currentAmmo = 3;
    public int maxAmmo = 3;

    private bool reloading;
    private float reloadEnd;

    internal void StartReload()
    {
        var gun = GetComponent<Gun>();
        reloading = true;
        reloadEnd = Time.time + (gun != null ? gun.reloadTime + gun.reloadTimeAdd : 2f);
    }

    private void Update()
    {
        if (currentAmmo > 0) { reloading = false; return; }
        if (!reloading) { StartReload(); return; }
        if (Time.time >= reloadEnd)
        {
            reloading = false;
            currentAmmo = maxAmmo;
        }
    }
}

public class BlockTrigger : MonoBehaviour
{
    public enum BlockTriggerType
    {
        Default
    }
}

public class Block : MonoBehaviour
{
    public Action<BlockTrigger.BlockTriggerType> BlockAction;
    public float cooldown = 4f;
    public float cdMultiplier = 1f;
    public float cdAdd;
    public int additionalBlocks;

    private float cdEnd = float.NegativeInfinity;

    public float Cooldown()
    {
        return cooldown * cdMultiplier + cdAdd;
    }

    public bool IsOnCD()
    {
        return Time.time < cdEnd;
    }

    // The block button. The cooldown starts before BlockAction is raised, so a handler may clear it.
    public bool TryBlock()
    {
        if (IsOnCD()) return false;
        var data = GetComponentInParent<CharacterData>();
        if (data != null && data.dead) return false;
        cdEnd = Time.time + Cooldown();
        if (BlockAction != null) BlockAction(BlockTrigger.BlockTriggerType.Default);
        return true;
    }

    public void ResetCD(bool soundPlay)
    {
        cdEnd = float.NegativeInfinity;
    }
}

// Sits on a card's template object next to CardInfo, Gun, CharacterStatModifiers, Block and the
// CustomCard; Pick applies that card to a player the way a pick in the game does.
public class ApplyCardStats : MonoBehaviour
{
    public void Pick(Player player)
    {
        if (player == null) return;
        var data = player.GetComponent<CharacterData>();
        var gun = player.GetComponentInChildren<Gun>();
        var gunAmmo = player.GetComponentInChildren<GunAmmo>();
        var health = player.GetComponent<HealthHandler>();
        var gravity = player.GetComponent<Gravity>();
        var block = player.GetComponentInChildren<Block>(true);
        var stats = player.GetComponent<CharacterStatModifiers>();

        var cardGun = GetComponent<Gun>();
        if (cardGun != null && gun != null)
        {
            gun.damage *= cardGun.damage;
            gun.attackSpeed *= cardGun.attackSpeed;
            gun.projectileSpeed *= cardGun.projectileSpeed;
            gun.reloadTime *= cardGun.reloadTime;
            gun.knockback *= cardGun.knockback;
            gun.spread += cardGun.spread;
            gun.numberOfProjectiles += cardGun.numberOfProjectiles;
            gun.reflects += cardGun.reflects;
            gun.reloadTimeAdd += cardGun.reloadTimeAdd;
            gun.ammo += cardGun.ammo;
            if (gunAmmo != null)
            {
                gunAmmo.maxAmmo = Mathf.Max(1, gunAmmo.maxAmmo + cardGun.ammo);
                gunAmmo.currentAmmo = gunAmmo.maxAmmo;
            }
        }
        var cardStats = GetComponent<CharacterStatModifiers>();
        if (cardStats != null && stats != null)
        {
            stats.movementSpeed *= cardStats.movementSpeed;
            stats.jump *= cardStats.jump;
            stats.gravity *= cardStats.gravity;
            stats.health *= cardStats.health;
            stats.lifeSteal += cardStats.lifeSteal;
            stats.numberOfJumps += cardStats.numberOfJumps;
            stats.respawns += cardStats.respawns;
            stats.remainingRespawns += cardStats.respawns;
            if (data != null)
            {
                data.maxHealth *= cardStats.health;
                data.health *= cardStats.health;
            }
        }
        var cardBlock = GetComponent<Block>();
        if (cardBlock != null && block != null)
        {
            block.cdMultiplier *= cardBlock.cdMultiplier;
            block.cdAdd += cardBlock.cdAdd;
            block.additionalBlocks += cardBlock.additionalBlocks;
        }

        var info = GetComponent<CardInfo>();
        if (data != null && info != null) data.currentCards.Add(info);
        var card = GetComponent<CustomCard>();
        if (card != null) card.OnAddCard(player, gun, gunAmmo, data, health, gravity, block, stats);
    }
}

public class CardInfo : MonoBehaviour
{
    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }

    public string cardName = "";
    public Rarity rarity;
    public bool allowMultiple = true;
}

[Serializable]
public class CardInfoStat
{
    public enum SimpleAmount
    {
        notAssigned
    }

    public bool positive;
    public string stat;
    public string amount;
    public SimpleAmount simepleAmount;
}

public class CardThemeColor
{
    public enum CardThemeColorType
    {
        DestructiveRed,
        FirepowerYellow,
        DefensiveBlue,
        TechWhite,
        EvilPurple,
        PoisonGreen,
        NatureBrown,
        ColdBlue,
        MagicPink,
        DefensiveBasic
    }
}

// The pick screen: the card pool and the cards on offer. A plain object, made at load with the game's own cards.
public class CardChoice
{
    public static CardChoice instance = new CardChoice();

    public List<CardInfo> cards = new List<CardInfo>();
    public List<GameObject> spawnedCards = new List<GameObject>();

    // The game's own cards, in the pool (and UnboundLib's active cards) before any mod adds one: one of each rarity,
    // with no stats and no effect.
    private CardChoice()
    {
        foreach (var rarity in new[] { CardInfo.Rarity.Common, CardInfo.Rarity.Uncommon, CardInfo.Rarity.Rare })
        {
            string name = "Plain " + rarity;
            var info = CardTemplate(name).GetComponent<CardInfo>();
            info.cardName = name;
            info.rarity = rarity;
            cards.Add(info);
            UnboundLib.Utils.CardManager.Add(info);
        }
    }

    // A card's template object, kept across scenes and inactive: CardInfo, ApplyCardStats, a template Gun,
    // CharacterStatModifiers and Block.
    internal static GameObject CardTemplate(string name)
    {
        var go = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.SetActive(false);
        go.AddComponent<CardInfo>();
        go.AddComponent<ApplyCardStats>();
        go.AddComponent<Gun>().MakeTemplate();
        go.AddComponent<CharacterStatModifiers>();
        go.AddComponent<Block>();
        return go;
    }

    // Puts count distinct cards of the pool on offer (the templates themselves), each draw weighted
    // by RarityUtils.DrawWeight.
    public void Offer(int count, System.Random rng)
    {
        Clear();
        var pool = new List<CardInfo>();
        foreach (var c in cards)
            if (c != null && !pool.Contains(c)) pool.Add(c);
        while (spawnedCards.Count < count && pool.Count > 0)
        {
            float total = 0f;
            foreach (var c in pool) total += Mathf.Max(0f, RarityUtils.DrawWeight(c));
            int pick = pool.Count - 1;
            if (total > 0f)
            {
                float roll = (float)rng.NextDouble() * total;
                for (int i = 0; i < pool.Count; i++)
                {
                    roll -= Mathf.Max(0f, RarityUtils.DrawWeight(pool[i]));
                    if (roll < 0f) { pick = i; break; }
                }
            }
            else pick = rng.Next(pool.Count);
            spawnedCards.Add(pool[pick].gameObject);
            pool.RemoveAt(pick);
        }
    }

    public void Clear()
    {
        spawnedCards.Clear();
    }
}

// Moves its object by velocity (units per second) each frame.
public class MoveTransform : MonoBehaviour
{
    public Vector3 velocity;

    private void Update()
    {
        transform.position += velocity * Time.deltaTime;
    }
}

// A bullet: hurts the first living enemy of ownPlayer that comes within 0.8 units of its path this
// frame, then is removed; a bullet more than 2 units outside the arena is removed too.
public class ProjectileHit : MonoBehaviour
{
    private const float HitRadius = 0.8f;
    private const float ArenaMargin = 2f;

    public float damage;
    public Player ownPlayer;

    private Vector3 last;
    private bool done;

    // The path is checked from where the bullet was fired.
    private void Start()
    {
        last = transform.position;
    }

    private void Update()
    {
        if (done) return;
        Vector3 pos = transform.position;
        Vector2 from = last;
        Vector2 to = pos;
        last = pos;

        Player target = null;
        float best = float.MaxValue;
        Vector2 seg = to - from;
        float len2 = seg.sqrMagnitude;
        foreach (var p in PlayerManager.instance.players)
        {
            if (p == null || p == ownPlayer) continue;
            if (ownPlayer != null && p.teamID == ownPlayer.teamID) continue;
            var data = p.GetComponent<CharacterData>();
            if (data == null || data.dead) continue;
            Vector2 at = p.transform.position;
            float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(at - from, seg) / len2) : 0f;
            if ((at - (from + seg * t)).magnitude > HitRadius) continue;
            if (t < best) { best = t; target = p; }
        }
        if (target != null)
        {
            done = true;
            var move = GetComponent<MoveTransform>();
            Vector2 dir = move != null ? (Vector2)move.velocity : Vector2.zero;
            if (dir.sqrMagnitude < 0.000001f) dir = (Vector2)target.transform.position - from;
            if (dir.sqrMagnitude < 0.000001f) dir = Vector2.right;
            var health = target.GetComponent<HealthHandler>();
            if (health != null && damage > 0f)
                health.CallTakeDamage(dir.normalized * damage, from + seg * best, null, ownPlayer, true);
            Destroy(gameObject);
            return;
        }

        Rect r = Arena.Bounds();
        if (pos.x < r.xMin - ArenaMargin || pos.x > r.xMax + ArenaMargin || pos.y < r.yMin - ArenaMargin || pos.y > r.yMax + ArenaMargin)
        {
            done = true;
            Destroy(gameObject);
        }
    }
}

public class NetworkPhysicsObject : MonoBehaviour
{
}
