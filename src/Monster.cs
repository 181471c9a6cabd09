/*
 * Runs a monster that fights the player's heroes, with stats from MonsterLiveData and DataManager.
 * SetDamage applies defense with a 10% floor but no attribute bonus, while SetRealDamage subtracts
 * raw damage; both report a death to ThemeManager.PostMonsterDeath. FindTarget looks for a hero
 * within metaData.range. Move closes in for melee or walks toward -x, and RealAttack hits directly
 * or hands a projectile to ShootAttack.
 */
using UnityEngine;

public class Monster : Character
{   
    private MonsterLiveData liveData;
    
    /// <summary>
    /// Velocity that SmoothDamp in Move keeps across frames.
    /// </summary>
    private Vector2 velocity;
    
    /// <summary>
    /// HP starts at liveData.Hp, which is also the denominator of the HP gauge.
    /// </summary>
    public virtual void Init(MonsterLiveData liveData)
    {
        this.Init();
        
        this.liveData = liveData;
        this.metaData = liveData.MetaData;
        
        CurrentHP = this.liveData.Hp;

        StartMove();

        ShowSpawnMonsterFx();
    }

    /// <summary>
    /// Uses the same defense ratio and 10% floor as heroes: damage 50 against def 40 gives 0.2, so
    /// 10 HP is lost. The attr argument plays no part.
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
            
            BigNumber damageRate = (damage - DataManager.Instance.GetMonsterDef(liveData)) / damage;
            
            if (damageRate < 0.1)
            {
                damageRate = 0.1;
            }
            
            BigNumber result =  damage * (decimal)damageRate;

            CurrentHP -= result > 0 ? result : 1; 
            UpdateHpGage((float)(CurrentHP / liveData.Hp));
            
            if (CurrentHP <= 0)
            {
                hpGameObject.SetActive(false);
                
                state = CharacterState.DIE;
                
                StopAllCoroutines();
                
                StartCoroutine(PlayDie());
                
                ThemeManager.Instance.PostMonsterDeath(this);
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
    /// Skips defense entirely: the full amount is subtracted, with no 1-HP minimum and no return
    /// value. The gauge and death handling match SetDamage.
    /// </summary>
    public void SetRealDamage(BigNumber damage)
    {
        if (this.IsInvincible())
            return;
        
        if (state == CharacterState.DIE)
            return;

        if (damage > 0)
        {
            base.SetDamage(damage, Attr.NONE);
            
            CurrentHP -= damage; 
            UpdateHpGage((float)(CurrentHP / liveData.Hp));
            
            if (CurrentHP <= 0)
            {
                hpGameObject.SetActive(false);
                
                state = CharacterState.DIE;
                
                StopAllCoroutines();
                
                StartCoroutine(PlayDie());
                
                ThemeManager.Instance.PostMonsterDeath(this);
            }
            else
            {
                StartCoroutine(PlayDamaged());
            }
        }
    }

    /// <summary>
    /// False until Init has assigned liveData.
    /// </summary>
    public override bool IsTargetable()
    {
        if (liveData == null)
            return false;

        return base.IsTargetable();
    }

    public override float GetHpRate()
    {
        return 1;
    }

    protected override void FindTarget()
    {
        // Searches only heroes, using the monster's own metaData.range.
        target = ThemeManager.Instance.FindHero(transform.position.x, metaData.range);

        if (target == null || !target.IsTargetable())
        {
            target = null;
            StartMove();
        }
        else if (metaData.type == ATKType.RANGE || metaData.type == ATKType.MAGIC)
        {
            state = CharacterState.ATTACK;
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void Move(float speed = 1f)
    {
        // The speed multiplier is fixed at 1, whatever is passed in.
        base.Move(1f);
        
        var position = (Vector2)transform.position;

        if (target != null)
        {
            // Melee and spear monsters close in on a point just right of the hero. A ranged
            // monster with a target does not move here.
            if (liveData.MetaData.type == ATKType.MELEE ||
                liveData.MetaData.type == ATKType.SPEAR)
            {
                if (Vector2.Distance(transform.position, GetMeleeTargetOffsetPos()) > liveData.MetaData.range / 2)
                {
                    transform.position = Vector2.SmoothDamp(transform.position, GetMeleeTargetOffsetPos(), ref velocity, 0.4f);
                    var monsterPos = transform.position;
                    monsterPos.y = Mathf.Max(2f, monsterPos.y);
                    transform.transform.position = monsterPos;
                }
                else
                {
                    state = CharacterState.ATTACK;
                }
            }
        }
        else
        {
            position.x -= metaData.move * Time.deltaTime;
            
            transform.position = position;
        }
    }

    private void OnDrawGizmos()
    {
        if (metaData != null)
        {
            var rect = new Rect(transform.position.x - (IsFlipedX() ? metaData.range : 0), transform.position.y, metaData.range, 0.4f);
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(rect.center, rect.size);
            
            if (target != null && target.IsTargetable())
            {
                var rectTarget = new Rect(target.GetTransform().position.x - 0.25f, target.GetTransform().position.y, 0.5f, 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(rectTarget.center, rectTarget.size);
            }
        }
    }

    protected override void RealAttack()
    {
        base.RealAttack();
        
        if (metaData.type == ATKType.MELEE || liveData.MetaData.type == ATKType.SPEAR)
        {
            if (target != null)
            {
                bool isCritical = IsCritical();
                BigNumber damage = isCritical ? DataManager.Instance.GetMonsterCritical(liveData) : DataManager.Instance.GetMonsterDamage(liveData);
                target.SetDamage(damage);
                StartCoroutine(ShowDamageFx(target.GetTransform(), isCritical));

                if (metaData.type == ATKType.SPEAR)
                {
                    // Strip 0.4 high centred on the monster's y. Every hero found in it takes the
                    // same damage, with no limit on the count and no check against the main
                    // target.
                    var rect = new Rect(transform.position.x - (IsFlipedX() ? metaData.range : 0), transform.position.y - 0.2f, metaData.range, 0.4f);
                    var heroGroup = ThemeManager.Instance.FindHeroAll(rect);
                    foreach (var hero in heroGroup)
                    {
                        hero.SetDamage(damage);
                    }
                }
            }
        }
        else if (metaData.type == ATKType.RANGE || metaData.type == ATKType.MAGIC)
        {
            // At impact the target field is read again and the critical is rolled. Nothing is hit
            // if the target was cleared in flight.
            shootAttack.ShootToTarget(target == null ? rangeShootTarget : target.GetTransform(), () =>
            {
                if (target != null)
                {
                    if (IsCritical())
                    {
                        target.SetDamage(DataManager.Instance.GetMonsterCritical(liveData));
                        StartCoroutine(ShowDamageFx(target.GetTransform(), true));
                    }
                    else
                    {
                        target.SetDamage(DataManager.Instance.GetMonsterDamage(liveData));
                        StartCoroutine(ShowDamageFx(target.GetTransform(), false));
                    }
                }
            });
        }
    }

    private Vector2 GetMeleeTargetOffsetPos()
    {
        if (target != null && target.IsTargetable())
        {
            // The stand point is 0.25 to 0.5 units right of the hero, the side monsters approach
            // from.
            return new Vector2(target.GetTransform().position.x + Random.Range(0.25f, 0.5f), target.GetTransform().position.y - target.GetSpawnOffset().y);
        }

        return Vector2.zero;
    }

    private bool IsCritical()
    {
        // The roll runs from 1 to 99, so a rate of 0.3 passes on 29 of the 99 values.
        return Random.Range(1, 100) < DataManager.Instance.GetMonsterCriticalRate(liveData) * 100;
    }
}
