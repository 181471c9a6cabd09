/*
 * Base for the castle and portal as attack targets: it holds health as BigNumber, subtracts
 * damage, reports whether it can be targeted and resizes its health bar. Subclasses set health and
 * decide what happens at zero.
 */
using UnityEngine;

public class Tower : MonoBehaviour, ITargetable {
    [SerializeField]
    protected GameObject body;
    [SerializeField]
    protected GameObject hpGameObject;
    [SerializeField]
    protected SpriteRenderer hpSprite;

    protected readonly string FX_BOOM = "Prefabs/Fx/FX_Boom";
    protected BigNumber CurrentHp = new BigNumber(0);
    protected BigNumber Hp = new BigNumber(0);

    public virtual BigNumber SetDamage(BigNumber damage, Attr attr = Attr.NONE) {
        // Every hit removes at least 1 health, even when damage is zero or negative, and the
        // original damage is returned.
        CurrentHp -= damage > 0 ? damage : 1;
        return damage;
    }
    public virtual void SetHeal(BigNumber heal) {
    }
    public Transform GetTransform() {
        return transform;
    }
    public virtual int GetId() {
        return 0;
    }
    /// <summary>
    /// The tower stays targetable only while health is above zero.
    /// </summary>
    public bool IsTargetable() {
        return CurrentHp > 0;
    }
    public virtual Vector2 GetSpawnOffset() {
        return Vector2.zero;
    }
    public bool IsInvincible() {
        return CurrentHp < 0;
    }
    public float GetHpRate() {
        return 1f;
    }

    /// <summary>
    /// Scales only the bar's x, so 0.25 shows a quarter-width bar at the same height.
    /// </summary>
    protected void UpdateHpGage(float gage) {
        hpSprite.transform.localScale = new Vector2(gage, hpSprite.transform.localScale.y);
    }
}
