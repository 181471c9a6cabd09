/*
 * Contract for anything that can be hit or healed: damage carries an element and returns a
 * BigNumber, alongside targeting, invincibility, position and health-ratio queries.
 */
using UnityEngine;

public interface ITargetable
{
    BigNumber SetDamage(BigNumber damage, Attr attr = Attr.NONE);
    void SetHeal(BigNumber heal);
    Transform GetTransform();
    int GetId();
    bool IsTargetable();
    bool IsInvincible();
    Vector2 GetSpawnOffset();
    float GetHpRate();
}
