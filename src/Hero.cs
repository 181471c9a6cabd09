/*
 * Runs one hero unit for either side of a battle. Init stores the live data and the isOpponent
 * flag, and that flag then decides most stat lookups: opponents read the Force values on their
 * live data, while own heroes ask DataManager. The flag also sets the walking direction, which HP
 * bar is shown and which death notice ThemeManager receives. FindTarget picks an enemy, or for
 * healers the most hurt ally, and sets the next state. Move walks forward or closes in until melee
 * range sets ATTACK, and RealAttack deals damage directly or through ShootAttack. Incoming hits go
 * through defense, a 10% floor and colour-attribute bonuses in SetDamage.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class Hero : Character
{
    /// <summary>
    /// HP bar shown in place of hpSprite when this hero is an opponent; UpdateHpGage scales its x
    /// to the HP ratio.
    /// </summary>
    [SerializeField] protected SpriteRenderer opponentHpSprite;
    
    /// <summary>
    /// Per-unit stats: opponents read its Force and rate fields directly, while own heroes pass it
    /// to DataManager, which computes HP, damage, defense, range and speeds from it.
    /// </summary>
    private HeroLiveData liveData;
    public HeroLiveData LiveData { get { return liveData; } }

    /// <summary>
    /// Velocity that SmoothDamp in Move carries from frame to frame; it has to persist between
    /// calls for the approach to ease in smoothly.
    /// </summary>
    private Vector2 velocity;

    /// <summary>
    /// Must run before the hero acts, because the other methods read liveData and isOpponent
    /// without checks. Opponents are flipped to face left and start at ForceHp, while own heroes
    /// start at DataManager's computed HP.
    /// </summary>
    public void Init(HeroLiveData liveData, int sortingOrder, bool isOpponent = false)
    {
        this.Init();
        
        this.liveData = liveData;
        this.metaData = liveData.MetaData;

        // Sorting order on the Spine mesh decides which overlapping hero is drawn on top.
        skeletonAnimation.gameObject.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;

        this.isOpponent = isOpponent;
        skeletonAnimation.skeleton.FlipX = this.isOpponent;

        if (this.isOpponent)
        {
            CurrentHP = this.liveData.ForceHp;
            
            opponentHpSprite.gameObject.SetActive(true);
            hpSprite.gameObject.SetActive(false);
        }
        else
        {
            CurrentHP = DataManager.Instance.GetHeroHp(liveData);
            
            opponentHpSprite.gameObject.SetActive(false);
            hpSprite.gameObject.SetActive(true);
        }

        this.StartMove();

        ShowSpawnHeroFx();

        AudioManager.PlaySFX(SFX.sfx_char_summon);
    }

    /// <summary>
    /// Returns the HP actually removed, which is at least 1. It returns 0 when the hit is ignored:
    /// invincible, already dead, or damage not positive.
    /// </summary>
    public override BigNumber SetDamage(BigNumber damage, Attr attr = Attr.NONE)
    {
        if (this.IsInvincible())
            return 0;
        
        if (state == CharacterState.DIE)
            return 0;

        if (damage > 0)
        {
            base.SetDamage(damage, Attr.NONE);
            
            // Defense cuts damage proportionally: rate = (damage - def) / damage. For example,
            // damage 100 against def 30 gives 0.7, so 70 is taken.
            BigNumber damageRate;
            
            if (this.isOpponent)
            {
                damageRate = (damage - liveData.ForceDef) / damage;
            }
            else
            {
                damageRate = (damage - DataManager.Instance.GetHeroDef(liveData)) / damage;
            }

            // Floor of 10%: damage 100 against def 95 gives 0.05, which is raised to 0.1, so 10 is
            // taken. A defense above the damage gives a negative rate and is floored the same way.
            if (damageRate < 0.1)
            {
                damageRate = 0.1;
            }

            BigNumber result = damage * (decimal)damageRate;
            
            float attrValue = MetaDataLoader.Instance.GetConfigValue(ConfigKey.attribution_attack).value;
            float counterAttrValue = MetaDataLoader.Instance.GetConfigValue(ConfigKey.attribution_counter_attack).value;

            // Attribute bonus: the result is multiplied by the attribution_attack config value
            // when the attacker's attr counters this hero's. RED hits GREEN, GREEN hits BLUE, BLUE
            // hits RED, and GOLD and DARK hit each other. NONE and all other pairs leave the
            // result unchanged.
            switch (metaData.attr)
            {
                case Attr.GREEN:
                    if (attr == Attr.RED)
                        result *= (decimal)attrValue;
                    break;
                
                case Attr.BLUE:
                    if (attr == Attr.GREEN)
                        result *= (decimal)attrValue;
                    break;
                
                case Attr.RED:
                    if (attr == Attr.BLUE)
                        result *= (decimal)attrValue;
                    break;
                
                case Attr.GOLD:
                    if (attr == Attr.DARK)
                        result *= (decimal)attrValue;
                    break;

                case Attr.DARK:
                    if (attr == Attr.GOLD)
                        result *= (decimal)attrValue;
                    break;
            }

            // A result that is not positive still removes 1 HP, and the same minimum is returned
            // below.
            CurrentHP -= result > 0 ? result : 1;
            if (this.isOpponent)
            {
                // The gauge ratio uses the side's maximum HP, the same one used by GetHpRate.
                this.UpdateHpGage((float)(CurrentHP / liveData.ForceHp));
            }
            else
            {
                this.UpdateHpGage((float)(CurrentHP / DataManager.Instance.GetHeroHp(liveData)));
            }

            // On death the HP bar is hidden and the state becomes DIE, so the check above ignores
            // later hits. Running coroutines, such as a damaged animation, stop before the death
            // animation starts. ThemeManager is then told which side lost the hero.
            if (CurrentHP <= 0)
            {
                hpGameObject.SetActive(false);
                state = CharacterState.DIE;
                StopAllCoroutines();
                StartCoroutine(PlayDie());

                if (this.isOpponent)
                    ThemeManager.Instance.PostOppositHeroDeath(this);
                else
                    ThemeManager.Instance.PostHeroDeath(this);
            }
            else
            {
                StartCoroutine(PlayDamaged());
            }
            
            return result > 0 ? result : 1;
        }

        return 0;
    }

    /// <summary>
    /// Overheal is discarded: with max 500 and current 450, a heal of 100 ends at 500.
    /// </summary>
    public override void SetHeal(BigNumber heal)
    {
        CurrentHP += heal;
        BigNumber maxHp = this.isOpponent ? liveData.ForceHp : DataManager.Instance.GetHeroHp(liveData);
        if (CurrentHP > maxHp)
        {
            CurrentHP = maxHp;
        }
        UpdateHpGage(GetHpRate());
    }

    /// <summary>
    /// Healers compare these ratios in FindTarget to choose the most hurt ally.
    /// </summary>
    public override float GetHpRate()
    {
        if (this.isOpponent)
            return (float)(CurrentHP / liveData.ForceHp);
        else
            return (float)(CurrentHP / DataManager.Instance.GetHeroHp(liveData));
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// The opponent bar is scaled directly on x. It is floored at 0 so that an overkill hit does
    /// not give a negative, mirrored scale. Own heroes use the base gauge.
    /// </summary>
    protected override void UpdateHpGage(float gage)
    {
        if (this.isOpponent)
        {
            gage = Mathf.Max(0, gage);
            opponentHpSprite.transform.localScale = new Vector2(gage, opponentHpSprite.transform.localScale.y);
        }
        else
        {
            base.UpdateHpGage(gage);
        }
    }

    /// <summary>
    /// The side's speed multiplier goes to base.Move, with opponents at no less than 1x. The
    /// transform is then moved here: melee and spear units with a target close in, and others walk
    /// at metaData.move times the multiplier per second. Own heroes walk toward +x and opponents
    /// toward -x.
    /// </summary>
    protected override void Move(float speed = 1f)
    {
        if (this.isOpponent)
            base.Move(Mathf.Max(1f, liveData.MoveUp));
        else
            base.Move(DataManager.Instance.GetHeroMoveSpeedUp(liveData));
        
        var position = (Vector2)transform.position;

        if (target != null)
        {
            if (liveData.MetaData.type == ATKType.MELEE || liveData.MetaData.type == ATKType.SPEAR)
            {
                // GetMeleeTargetOffsetPos rolls a new random offset on each call, so the distance
                // check and the SmoothDamp goal use slightly different points. Within half the
                // range the hero stops moving and switches to ATTACK.
                if (Vector2.Distance(transform.position, GetMeleeTargetOffsetPos()) > liveData.MetaData.range / 2)
                {
                    // SmoothDamp with 0.4 s smoothing eases toward the stand point, and y is then
                    // held at 2 or above.
                    transform.position = Vector2.SmoothDamp(transform.position, GetMeleeTargetOffsetPos(), ref velocity, 0.4f);
                    var heroPos = transform.position;
                    heroPos.y = Mathf.Max(2f, heroPos.y);
                    transform.transform.position = heroPos;
                }
                else
                {
                    state = CharacterState.ATTACK;
                }
            }
            else
            {
                // A ranged or magic hero with a target still advances here; FindTarget is what
                // switches it to ATTACK.
                if (this.isOpponent)
                    position.x -= metaData.move * Mathf.Max(1f, liveData.MoveUp) * Time.deltaTime;
                else
                    position.x += metaData.move * DataManager.Instance.GetHeroMoveSpeedUp(liveData) * Time.deltaTime;

                transform.position = position;
            }
        }
        else
        {
            if (this.isOpponent)
                position.x -= metaData.move * Mathf.Max(1f, liveData.MoveUp) * Time.deltaTime;
            else
                position.x += metaData.move * DataManager.Instance.GetHeroMoveSpeedUp(liveData) * Time.deltaTime;
            
            transform.position = position;
        }
    }

    protected override void FindTarget()
    {
        // Healers search only their own side, within the square from GetHealerRange.
        if (LiveData.MetaData.sType == SpecialType.HEALER)
        {
            var targetRect = GetHealerRange();

            List<ITargetable> heals;

            if (this.isOpponent)
            {
                heals = ThemeManager.Instance.FindOppositHeroAll(targetRect);
            }
            else
            {
                heals = ThemeManager.Instance.FindHeroAll(targetRect);
            }

            target = null;
            
            foreach (var heal in heals)
            {
                // Entries with id 0 are skipped. So are entries sharing this hero's metaId while
                // at full HP, which leaves out the healer itself when it is unhurt.
                if (heal.GetId() == 0)
                    continue;

                if (heal.GetId() == liveData.metaId)
                {
                    if (heal.GetHpRate() >= 1f)
                        continue;
                }

                // Keeps the lowest HP ratio, and only a strictly lower ratio replaces the current
                // pick, so ties go to the earlier entry. For example, ratios 0.8, 0.4, 0.4 pick
                // the second.
                if (target == null)
                {
                    target = heal;
                }
                else
                {
                    if (target.GetHpRate() > heal.GetHpRate())
                    {
                        target = heal;
                    }
                }
            }

            if (target != null)
            {
                if (target.GetHpRate() < 1f)
                {
                    this.state = CharacterState.HEAL;
                }
                else if (target.GetId() == liveData.metaId)
                {
                    // No one needs healing here: the healer keeps walking only while some ally
                    // stands further forward (greater x for its own side, smaller x for
                    // opponents), and waits when nobody is ahead.
                    Hero ally;

                    if (this.isOpponent)
                    {
                        ally = ThemeManager.Instance.OppositHeros.Find(h => h.transform.position.x < this.transform.position.x);
                    }
                    else
                    {
                        ally = ThemeManager.Instance.Heros.Find(h => h.transform.position.x > this.transform.position.x);
                    }
                    
                    if (ally == null)
                    {
                        this.state = CharacterState.WAIT;
                    }
                    else
                    {
                        StartMove();    
                    }
                }
                else
                {
                    // A full-HP ally with another id is followed until the healer is 0.1 behind
                    // it. For example, an own healer at x 1 with the ally at 3 aims at 2.9 and
                    // moves; once it reaches 2.9 it waits.
                    var targetPosX = target.GetTransform().position.x + (this.isOpponent ? 0.1f : -0.1f);
                    if (this.isOpponent)
                    {
                        if (targetPosX < this.transform.position.x)
                        {
                            StartMove();
                        }
                        else
                        {
                            this.state = CharacterState.WAIT;
                        }
                    }
                    else
                    {
                        if (targetPosX > this.transform.position.x)
                        {
                            StartMove();    
                        }
                        else
                        {
                            this.state = CharacterState.WAIT;
                        }
                    }
                }
            }
            else
            {
                // No candidate at all: the same forward-ally rule decides between moving and
                // waiting.
                Hero ally = null;

                if (this.isOpponent)
                {
                    ally = ThemeManager.Instance.OppositHeros.Find(h => h.transform.position.x < this.transform.position.x);
                }
                else
                {
                    ally = ThemeManager.Instance.Heros.Find(h => h.transform.position.x > this.transform.position.x);
                }
                
                if (ally == null)
                {
                    this.state = CharacterState.WAIT;
                }
                else
                {
                    StartMove();    
                }
            }
        }
        else
        {
            // Non-healers look for an enemy within attack range of their x. In PvP that is the
            // other side's heroes; otherwise it is monsters. Opponents use liveData.AttackRange
            // and own heroes use DataManager's range.
            if (ThemeManager.Instance.IsPvp)
            {
                if (this.isOpponent)
                {
                    target = ThemeManager.Instance.FindHero(transform.position.x, liveData.AttackRange);
                }
                else
                {
                    target = ThemeManager.Instance.FindOppositHero(transform.position.x, DataManager.Instance.GetHeroAttackRange(liveData));
                }
            }
            else
            {
                target = ThemeManager.Instance.FindMonster(transform.position.x, DataManager.Instance.GetHeroAttackRange(liveData));
            }
            
            if (target != null)
            {
                // Ranged and magic units attack from where they stand. Melee and spear units keep
                // their state so that Move can close the gap and set ATTACK.
                if (liveData.MetaData.type == ATKType.RANGE || metaData.type == ATKType.MAGIC)
                {
                    state = CharacterState.ATTACK;
                }
                // A target that can no longer be targeted is dropped, and the hero resumes moving.
                if (!target.IsTargetable())
                {
                    target = null;
                    StartMove();
                    return;
                }
            }
            else
            {
                StartMove();
            }
        }
    }

    protected override void RealAttack()
    {
        base.RealAttack();
        
        // Healers heal by their attack value, ForceAtk or DataManager damage, and show the
        // non-critical effect.
        if (LiveData.MetaData.sType == SpecialType.HEALER)
        {
            if (this.isOpponent)
            {
                target.SetHeal(this.liveData.ForceAtk);
            }
            else
            {
                target.SetHeal(DataManager.Instance.GetHeroDamage(liveData));
            }
            
            StartCoroutine(ShowDamageFx(target.GetTransform(), false));
        }
        else
        {
            float attackRange;

            if (this.isOpponent)
                attackRange = liveData.AttackRange;
            else
                attackRange = DataManager.Instance.GetHeroAttackRange(liveData);
            
            if (metaData.type == ATKType.MELEE || metaData.type == ATKType.SPEAR)
            {
                if (target != null)
                {
                    // On a critical, opponents multiply ForceAtk by liveData.Critical, while own
                    // heroes take DataManager's precomputed critical value.
                    bool isCritical = IsCritical();
                    BigNumber damage;
                    
                    if (this.isOpponent)
                        damage = isCritical ? this.liveData.ForceAtk * (decimal)liveData.Critical : this.liveData.ForceAtk;
                    else
                        damage = isCritical ? DataManager.Instance.GetHeroCritical(liveData) : DataManager.Instance.GetHeroDamage(liveData);
                    
                    // SetDamage returns the HP actually removed. In PvP that amount is added to
                    // the side's running total through AddAccAttack, where true marks the own
                    // side.
                    var attackDamage = target.SetDamage(damage, metaData.attr);
                    
                    if (ThemeManager.Instance.IsPvp)
                        ThemeManager.Instance.AddAccAttack(!this.isOpponent, metaData.id, attackDamage);
                    
                    StartCoroutine(ShowDamageFx(target.GetTransform(), isCritical));

                    if (metaData.type == ATKType.SPEAR)
                    {
                        // Spear splash: a strip 0.4 high and attackRange wide that extends from
                        // the hero in its facing direction, leftward when flipped. Up to two units
                        // in it whose id differs from the main target take the same damage,
                        // without attribute bonus. With five such units inside, only the first two
                        // in list order are hit.
                        var rectCenter = new Rect(transform.position.x - (IsFlipedX() ? attackRange : 0), transform.position.y, attackRange, 0.4f);
                        
                        int extraAttackCount = 0;
                        List<ITargetable> targets;

                        if (ThemeManager.Instance.IsPvp)
                        {
                            if (this.isOpponent)
                            {
                                targets = ThemeManager.Instance.FindHeroAll(rectCenter);
                            }
                            else
                            {
                                targets = ThemeManager.Instance.FindOppositHeroAll(rectCenter);
                            }
                        }
                        else
                        {
                            targets = ThemeManager.Instance.FindMonsterAll(rectCenter);
                        }
                        
                        foreach (var character in targets)
                        {
                            if (target.GetId() != character.GetId())
                            {
                                var attackDamage2 = character.SetDamage(damage);
                                
                                if (ThemeManager.Instance.IsPvp)
                                    ThemeManager.Instance.AddAccAttack(!this.isOpponent, metaData.id, attackDamage2);

                                extraAttackCount++;
                            }

                            if (extraAttackCount == 2)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else if (metaData.type == ATKType.RANGE || metaData.type == ATKType.MAGIC)
            {
                // The hit lands when the projectile arrives. With no target the shot flies to
                // rangeShootTarget and deals nothing. The callback reads target and rolls the
                // critical at impact time, so a target that is changed or cleared in flight
                // changes or cancels the hit.
                shootAttack.ShootToTarget(target == null ? rangeShootTarget : target.GetTransform(), () =>
                {
                    if (target != null)
                    {
                        BigNumber attackDamage;
                        
                        if (IsCritical())
                        {
                            if (this.isOpponent)
                                attackDamage = target.SetDamage(liveData.ForceAtk * (decimal)liveData.Critical, metaData.attr);
                            else
                                attackDamage = target.SetDamage(DataManager.Instance.GetHeroCritical(liveData), metaData.attr);
                                
                            StartCoroutine(ShowDamageFx(target.GetTransform(), true));
                        }
                        else
                        {
                            if (this.isOpponent)
                                attackDamage = target.SetDamage(liveData.ForceAtk, metaData.attr);
                            else
                                attackDamage = target.SetDamage(DataManager.Instance.GetHeroDamage(liveData), metaData.attr);
                                
                            StartCoroutine(ShowDamageFx(target.GetTransform(), false));
                        }
                        
                        if (ThemeManager.Instance.IsPvp)
                            ThemeManager.Instance.AddAccAttack(!this.isOpponent, metaData.id, attackDamage);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Opponents treat an AtkSpeedUp of 0 as 1x.
    /// </summary>
    protected override float GetAttackSpeed()
    {
        if (this.isOpponent)
        {
            if (this.liveData.AtkSpeedUp != 0)
                return this.liveData.AtkSpeedUp;
            
            return 1f;
        }
        
        return DataManager.Instance.GetHeroAttackSpeedUp(this.liveData);
    }

    /// <summary>
    /// attackTime is the base interval divided by the multiplier: atkSpeed 2 with multiplier 1.25
    /// gives 1.6. A multiplier of 0 keeps the base interval instead of dividing by zero.
    /// </summary>
    protected override void ResetAttackTime()
    {
        float attackSpeedUp = this.GetAttackSpeed();
        if (attackSpeedUp == 0)
        {
            attackTime = liveData.MetaData.atkSpeed;
        }
        else
        {
            attackTime = liveData.MetaData.atkSpeed / attackSpeedUp;
        }

        if (this.isOpponent)
        {
            Debug.Log("this.attackTime " + attackTime);
        }
    }

    /// <summary>
    /// Melee stand point: 0.25 to 0.5 units short of the target on the attacker's side (left of it
    /// for own heroes, right of it for opponents), at the target's y minus its spawn offset.
    /// Returns Vector2.zero when there is no targetable target.
    /// </summary>
    private Vector2 GetMeleeTargetOffsetPos()
    {
        if (target != null && target.IsTargetable())
        {
            if (this.isOpponent)
                return new Vector2(target.GetTransform().position.x + Random.Range(0.25f, 0.5f), target.GetTransform().position.y - target.GetSpawnOffset().y);
            
            return new Vector2(target.GetTransform().position.x - Random.Range(0.25f, 0.5f), target.GetTransform().position.y - target.GetSpawnOffset().y);
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Integer Random.Range excludes its maximum, so the roll runs from 1 to 99. A rate of 0.3
    /// passes on rolls 1 to 29, about 29%. A rate of 1 or more always crits, and a rate of 0 never
    /// does.
    /// </summary>
    private bool IsCritical()
    {
        if (this.isOpponent)
            return Random.Range(1, 100) < this.liveData.CriRate * 100;
        
        return Random.Range(1, 100) < DataManager.Instance.GetHeroCriticalRate(liveData) * 100;
    }

    /// <summary>
    /// Scene-view aids: a healer's search square and chosen target, or otherwise the same strip the
    /// spear splash uses.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (metaData != null)
        {
            if (LiveData.MetaData.sType == SpecialType.HEALER)
            {
                var rect = GetHealerRange();
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireCube(rect.center, rect.size);
                
                if (target != null)
                {
                    var rectTarget = new Rect(target.GetTransform().position.x - 0.5f, target.GetTransform().position.y, 1f, 1f);
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireCube(rectTarget.center, rectTarget.size);   
                }
            }
            else
            {
                float attackRange;

                if (this.isOpponent)
                    attackRange = liveData.AttackRange;
                else
                    attackRange = DataManager.Instance.GetHeroAttackRange(liveData);
                
                var rect = new Rect(transform.position.x - (IsFlipedX() ? attackRange : 0), transform.position.y, attackRange, 0.4f);
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireCube(rect.center, rect.size);
            }
        }
    }

    /// <summary>
    /// Square of side 2 × range centred on the hero: range 3 at (5, 2) covers x 2 to 8 and y -1 to
    /// 5.
    /// </summary>
    private Rect GetHealerRange()
    {
        return new Rect(transform.position.x - metaData.range, transform.position.y - metaData.range, metaData.range * 2, metaData.range * 2);
    }
}
