/*
 * Drives a Spine-animated combatant through its states, animations and hit effects; subclasses
 * supply targeting, damage, healing and HP. Init must run first: it caches the components, loads
 * the skeleton's animation list and subscribes to Spine events. Each frame, Update does nothing
 * until metaData is set, or while the character is dead or stunned. Otherwise it calls FindTarget
 * and then plays idle, move or, when the attackTime countdown reaches zero, an attack. The attack
 * animation's Spine event calls RealAttack. All animation goes through the PlayAnim coroutine, and
 * the isPlayingAttack and isPlayingDamaged flags keep hit reactions from cutting into attacks or
 * moves.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Character : MonoBehaviour, ITargetable
{
    /// <summary>
    /// Resources paths of effect prefabs; each is loaded with Resources.Load every time its effect
    /// is shown.
    /// </summary>
    private readonly string FX_SPAWN = "Prefabs/Fx/FX_Summon01";
    private readonly string FX_SPAWN_M = "Prefabs/Fx/FX_Summon02";

    private readonly string FX_MELEE_DAMAGE = "Prefabs/Fx/FX_Sword_Damage";
    private readonly string FX_RANGE_DAMAGE = "Prefabs/Fx/FX_Take_Damage";
    private readonly string FX_GRIFFIN_DAMAGE = "Prefabs/Fx/FX_GriffinRider_Damage";
    private readonly string FX_SPEAR_DAMAGE = "Prefabs/Fx/FX_Spearman_Damage";
    private readonly string FX_KNIGHT_DAMAGE = "Prefabs/Fx/FX_Knight_Damage";
    private readonly string FX_PALADIN_DAMAGE = "Prefabs/Fx/FX_Paladin_damage";
    private readonly string FX_MUSKETEER_DAMAGE = "Prefabs/Fx/FX_Musketeer_damage";

    private readonly string FX_CRITICAL = "Prefabs/Fx/FX_Critical";
    private readonly string FX_SHIELD = "Prefabs/Fx/FX_Skill_Shield";
    private readonly string FX_STUN = "Prefabs/Fx/FX_Skill_Stun";
    private readonly string FX_HEAL = "Prefabs/Fx/FX_Skill_Heal";

    [SerializeField]
    protected SFX attackSound;

    [SerializeField]
    protected SFX specialAttackSound;

    [SerializeField]
    protected SFX skillSound;

    [SerializeField]
    protected GameObject hpGameObject;

    [SerializeField]
    protected SpriteRenderer hpSprite;

    /// <summary>
    /// Name of the Spine event inside the attack animation that calls RealAttack, so the hit lands
    /// at that frame of the animation rather than when the animation starts.
    /// </summary>
    [SpineEvent]
    public string attackEvent = string.Empty;

    [SpineAnimation]
    public string attackAnim = string.Empty;

    [SpineAnimation]
    public string damageAnim = string.Empty;

    [SpineAnimation]
    public string deathAnim= string.Empty;
    
    [SpineAnimation]
    public string idleAnim = string.Empty;
    
    [SpineAnimation]
    public string moveAnim = string.Empty;
    
    [SpineAnimation]
    public string stunAnim = string.Empty;

    [SerializeField]
    protected Vector2 spawnOffset = Vector2.zero;
    
    /// <summary>
    /// Read by Update every frame; DIE and STUN stop all per-frame logic, including targeting and
    /// the attack countdown.
    /// </summary>
    [SerializeField]
    protected CharacterState state;
    
    public CharacterState State { get { return state; } }

    protected ShootAttack shootAttack;
    protected CharacterMetaData metaData;
    protected SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Every animation in the skeleton data; PlayAnim looks names up here to get each animation's
    /// duration.
    /// </summary>
    protected ExposedList<Spine.Animation> animationList;
    protected MeshRenderer meshRenderer;
    /// <summary>
    /// Seconds left before the next attack may start; Update counts it down and ResetAttackTime
    /// refills it.
    /// </summary>
    protected float attackTime;
    protected BigNumber CurrentHP { get; set; }

    /// <summary>
    /// Set by subclasses in FindTarget; PlayAttack does nothing while this is null.
    /// </summary>
    protected ITargetable target;
    /// <summary>
    /// Captured when an attack starts, so the shot aims at whatever was targeted at that moment.
    /// </summary>
    protected Transform rangeShootTarget;
    protected GameObject shieldObj;
    protected GameObject stunObj;
    protected bool isOpponent;
    
    public Vector2 GetSpawnOffset() { return spawnOffset; }

    /// <summary>
    /// Must run before any animation call, because PlayAnim and the state methods use
    /// skeletonAnimation and animationList, which are only assigned here.
    /// </summary>
    public void Init()
    {
        shootAttack = GetComponent<ShootAttack>();
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        animationList = skeletonAnimation.SkeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
        skeletonAnimation.AnimationState.Event += HandleSpineEvent;
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// The base class applies nothing and reports zero damage; subclasses that track HP override
    /// it.
    /// </summary>
    public virtual BigNumber SetDamage(BigNumber damage, Attr attr = Attr.NONE)
    {
        return 0;
    }
    
    public virtual void SetHeal(BigNumber heal)
    {
    }

    public Transform GetTransform()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so
        // callers holding a dead character get null here instead of an exception.
        if (this != null)
        {
            return transform;
        }

        return null;
    }

    /// <summary>
    /// Requires metaData to be assigned.
    /// </summary>
    public int GetId()
    {
        return metaData.id;
    }

    public virtual bool IsTargetable()
    {
        return state != CharacterState.DIE;
    }

    protected void HandleSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == attackEvent)
        {
            RealAttack();
        }
    }

    /// <summary>
    /// Musketeers play their attack sound when PlayAttack starts, so it is skipped here to avoid
    /// playing it twice.
    /// </summary>
    protected virtual void RealAttack()
    {
        if (metaData.sType != SpecialType.MUSKETEER)
        {
            AudioManager.PlaySFX(attackSound);
        }
    }

    protected virtual void FindTarget()
    {
    }

    protected virtual float GetAttackSpeed()
    {
        return 1.0f;
    }

    protected virtual void ResetAttackTime()
    {
        // Example: an atkSpeed of 1.5 lets the next attack start after about 1.5 seconds of Update
        // countdown.
        attackTime = metaData.atkSpeed;
    }

    protected virtual void Move(float speed = 1f)
    {
        if (skeletonAnimation.AnimationName != moveAnim)
        {
            skeletonAnimation.loop = true;
            StartCoroutine(PlayAnim(moveAnim, speed));
        }
    }

    protected virtual void Update()
    {
        // Without metaData the character is not set up yet, so it neither acts nor counts down.
        if (metaData == null)
        {
            return;
        }
        
        if (state == CharacterState.DIE)
        {
            return;
        }

        if (state == CharacterState.STUN)
        {
            return;
        }

        // Runs before the state checks, so a subclass can change state and have it handled in the
        // same frame.
        FindTarget();

        if (state == CharacterState.WAIT)
        {
            skeletonAnimation.loop = true;
            StartCoroutine(PlayAnim(idleAnim, 1f));
        }
        else if (state == CharacterState.MOVE)
        {
            // While the hit reaction plays, Move would replace its animation, so moving resumes
            // only after PlayDamaged clears the flag.
            if (!isPlayingDamaged)
            {
                Move();
            }
        }
        else if (state == CharacterState.ATTACK)
        {
            if (attackTime <= 0)
            {
                // Halts any running idle, move or damage coroutine and clears both flags, so the
                // attack animation starts cleanly.
                StopAllActions();

                StartCoroutine(PlayAttack(GetAttackSpeed()));
                ResetAttackTime();
            }
        }
        
        // Counts down in every state that reaches this point, so time spent moving or waiting also
        // counts toward the first attack. A value that goes slightly negative lets the next ATTACK
        // frame fire at once.
        if (attackTime > 0)
        {
            attackTime -= Time.deltaTime;
        }
    }

    private float lastPosY;
    /// <summary>
    /// Re-sorts only when the vertical position changes. Because lastPosY starts at 0, a character
    /// spawned at y = 0 is not sorted until it moves.
    /// </summary>
    protected void LateUpdate()
    {
        if (metaData == null)
        {
            return;
        }

        if (lastPosY != transform.position.y)
        {
            AdjustSortOrder();
            lastPosY = transform.position.y;
        }
    }

    /// <summary>
    /// True for the length of the attack animation; while it is set, PlayDamaged exits at once, so
    /// hits cannot interrupt an attack.
    /// </summary>
    private bool isPlayingAttack;
    protected System.Collections.IEnumerator PlayAttack(float speed)
    {
        if (state == CharacterState.DIE)
        {
            yield break;
        }

        if (target == null)
        {
            yield break;
        }

        rangeShootTarget = target.GetTransform();

        isPlayingAttack = true;
        skeletonAnimation.loop = false;
        
        if (metaData.sType == SpecialType.MUSKETEER)
        {
            AudioManager.PlaySFX(attackSound);
        }

        // Yielding on PlayAnim holds for the attack's duration at this speed, then switches back
        // to a looping idle.
        yield return StartCoroutine(PlayAnim(attackAnim, speed));
        isPlayingAttack = false;
        
        skeletonAnimation.loop = true;
        yield return StartCoroutine(PlayAnim(idleAnim, speed));
    }

    protected System.Collections.IEnumerator ShowDamageFx(Transform targetTransform, bool isCritical)
    {
        if (state == CharacterState.DIE)
        {
            yield break;
        }

        ShowFx(targetTransform);

        if (isCritical)
        {
            ShowCriticalFx(targetTransform.position);
        }

        yield break;
    }

    private bool isPlayingDamaged;
    /// <summary>
    /// Skipped entirely during an attack. Otherwise it sets isPlayingDamaged so Update holds off
    /// Move, plays the hit animation once through, then resumes the move or idle animation that
    /// matches the state.
    /// </summary>
    protected System.Collections.IEnumerator PlayDamaged()
    {
        if (isPlayingAttack == true)
        {
            yield break;
        }

        isPlayingDamaged = true;
        skeletonAnimation.loop = true;
        yield return StartCoroutine(PlayAnim(damageAnim, 1f));
        isPlayingDamaged = false;

        if (state == CharacterState.MOVE)
        {
            yield return StartCoroutine(PlayAnim(moveAnim, 1f));
        }
        else
        {
            yield return StartCoroutine(PlayAnim(idleAnim, 1f));
        }
    }

    protected System.Collections.IEnumerator PlayDie()
    {
        skeletonAnimation.loop = false;
        yield return StartCoroutine(PlayAnim(deathAnim, 1f));
        // The object is destroyed only after the full death animation has played.
        Destroy(gameObject);
    }

    /// <summary>
    /// Finds the animation by exact name. A missing name logs an error and ends at once, so callers
    /// yielding on it continue immediately. Looping comes from skeletonAnimation.loop, which
    /// callers set beforehand.
    /// </summary>
    protected IEnumerator PlayAnim(string animationName, float speed = 1f)
    {
        var anim = animationList.Find((Spine.Animation a) => { return a.Name.Equals(animationName); });
        if (anim == null)
        {
            Debug.LogError(gameObject.name + " " + "PlayAnim" + " " + animationName + " is not found.");
            yield break;
        }
        else
        {
            skeletonAnimation.timeScale = speed;
            skeletonAnimation.AnimationName = anim.Name;

            // Duration is divided by speed to match timeScale; for example, a 1.2 second animation
            // at speed 2 waits 0.6 seconds.
            yield return new WaitForSeconds(anim.Duration / speed);
        }
    }

    /// <summary>
    /// The gauge value becomes the bar's x scale, with negatives clamped to 0; for example, 0.25
    /// shows a quarter-width bar.
    /// </summary>
    protected virtual void UpdateHpGage(float gage)
    {
        gage = Mathf.Max(0f, gage);
        hpSprite.transform.localScale = new Vector2(gage, hpSprite.transform.localScale.y);
    }

    protected void ShowSpawnHeroFx()
    {
        GameObject fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_SPAWN));
        fx.transform.SetParent(ThemeManager.Instance.transform);
        fx.transform.localScale = Vector3.one;
        // Hero spawn effects sit 0.2 to the right of the character and monster spawn effects 0.2
        // to the left.
        fx.transform.position = (Vector2)transform.position + new Vector2(0.2f, 0f);
    }

    protected void ShowSpawnMonsterFx()
    {
        GameObject fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_SPAWN_M));
        fx.transform.SetParent(ThemeManager.Instance.transform);
        fx.transform.localScale = Vector3.one;
        fx.transform.position = (Vector2)transform.position + new Vector2(-0.2f, 0f);
    }

    /// <summary>
    /// Picks the hit effect from this attacker's ATKType and SpecialType. MAGIC attackers other
    /// than healers, and any type not listed, get none, and null is returned.
    /// </summary>
    GameObject ShowFx(Transform target)
    {
        GameObject fx = null;

        switch (metaData.type)
        {
            case ATKType.MELEE:
                if (metaData.sType == SpecialType.PALADIN)
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_PALADIN_DAMAGE));
                }
                else
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_MELEE_DAMAGE));
                }
                break;
            case ATKType.RANGE:
                if (metaData.sType == SpecialType.GRIFFIN)
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_GRIFFIN_DAMAGE));
                }
                else if (metaData.sType == SpecialType.MUSKETEER)
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_MUSKETEER_DAMAGE));
                }
                else
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_RANGE_DAMAGE));
                }
                break;
            case ATKType.SPEAR:
                if (metaData.sType == SpecialType.KNIGHT)
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_KNIGHT_DAMAGE));
                }
                else
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_SPEAR_DAMAGE));
                }
                break;
            case ATKType.MAGIC:
              
                if (metaData.sType == SpecialType.HEALER)
                {
                    fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_HEAL));
                }
                break;
            
        }

        if (fx != null)
        {
            fx.transform.localScale = Vector3.one;

            // A paladin's effect is placed in world space under the theme root at the target's
            // position, so it stays put. Other effects become children 0.5 above the target and
            // move with it.
            if (metaData.sType == SpecialType.PALADIN)
            {
                fx.transform.SetParent(ThemeManager.Instance.gameObject.transform);
                fx.transform.position = target.position;
            }
            else
            {
                fx.transform.SetParent(target);
                fx.transform.localPosition = Vector2.zero + new Vector2(0f, 0.5f);
            }
            
            if (fx.GetComponent<FxPlayer>() != null)
            {
                // Passes the attacker's flip so the effect faces the direction of the attack.
                fx.GetComponent<FxPlayer>().Init(skeletonAnimation.initialFlipX);
            }
        }

        return fx;
    }

    private void ShowCriticalFx(Vector2 position)
    {
        GameObject fx = Instantiate<GameObject>(Resources.Load<GameObject>(FX_CRITICAL));
        fx.transform.SetParent(ThemeManager.Instance.transform);
        fx.transform.localScale = Vector3.one;
        fx.transform.position = position + new Vector2(0f, 1f);
        // Rises 0.5 units from 1 unit above the hit while fading from opaque to transparent.
        fx.GetComponent<STweenPositionY>().Begin(fx.transform.position.y, fx.transform.position.y + 0.5f, SimpleTweenerEx.EasingType.LinearEasing);
        fx.GetComponent<STweenAlpha>().Begin(1f, 0f, SimpleTweenerEx.EasingType.LinearEasing);
    }

    IEnumerator Knockback()
    {
        float startPosX = transform.position.x;
        // Shifts 0.15 toward +x when flipped and toward -x otherwise. Restoring startPosX after
        // 0.3 seconds also undoes any x movement made during that time.
        float newPosX = startPosX + (IsFlipedX() ? 0.15f : -0.15f);

        var newPos = (Vector2)transform.position;
        newPos.x = newPosX;
        transform.position = newPos;

        yield return new WaitForSeconds(0.3f);
        newPos.x = startPosX;
        transform.position = newPos;
    }

    /// <summary>
    /// IsInvincible reports true for as long as this object exists.
    /// </summary>
    public void ShowShield()
    {
        shieldObj = Instantiate<GameObject>(Resources.Load<GameObject>(FX_SHIELD));
        shieldObj.transform.SetParent(transform);
        shieldObj.transform.localScale = Vector3.one;
        shieldObj.transform.localPosition = new Vector3(0, 0.65f, 0);
    }

    public void HideShield()
    {
        if (shieldObj != null)
        {
            Destroy(shieldObj);
        }
    }

    /// <summary>
    /// The STUN state makes Update return early, so targeting and the attack countdown pause until
    /// ReleaseStun.
    /// </summary>
    public void SetStun()
    {
        stunObj = Instantiate<GameObject>(Resources.Load<GameObject>(FX_STUN));
        stunObj.transform.SetParent(transform);
        stunObj.transform.localScale = Vector3.one;
        stunObj.transform.localPosition = new Vector3(0, 0f, 0);

        state = CharacterState.STUN;
        skeletonAnimation.loop = true;
        StartCoroutine(PlayAnim(stunAnim, 1f));
    }

    public void ReleaseStun()
    {
        if (stunObj != null)
        {
            Destroy(stunObj);
        }

        // The character always returns to MOVE, whatever state it was in before the stun.
        StartMove();
    }

    public bool IsInvincible()
    {
        // Destroy is deferred by Unity, so this stays true until the shield is actually destroyed
        // at the end of the frame.
        return (shieldObj != null);
    }

    protected bool IsFlipedX()
    {
        return (skeletonAnimation != null && skeletonAnimation.skeleton.FlipX == true);
    }

    protected void AdjustSortOrder()
    {
        // Lower characters draw on top; for example, y = 1.5 gives 850 and y = -2 gives 1200. The
        // cast truncates toward zero.
        meshRenderer.sortingOrder = 1000 - (int)(transform.position.y * 100);
    }

    protected void StopAllActions()
    {
        StopAllCoroutines();
        isPlayingDamaged = false;
        isPlayingAttack = false;
    }

    protected void StartMove()
    {
        state = CharacterState.MOVE;
        skeletonAnimation.loop = true;
        StartCoroutine(PlayAnim(moveAnim, 1f));
    }
    
    public virtual float GetHpRate()
    {
        return 1f;
    }
}
