/*
 * Enemy-side tower: it takes damage like the castle, and when destroyed it plays an explosion and
 * then tells ThemeManager the stage is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Portal : Tower {
    private bool finish;

    public void Init(int stage) {
        Hp = DataManager.Instance.GetPortalHp(stage);
        CurrentHp = DataManager.Instance.GetPortalHp(stage);
        finish = false;
    }

    /// <summary>
    /// The finish flag turns later hits into no-ops returning 0, so the destroy coroutine starts
    /// only once.
    /// </summary>
    public override BigNumber SetDamage(BigNumber damage, Attr attr = Attr.NONE) {
        if (finish) {
            return 0;
        }
        base.SetDamage(damage);
        if (CurrentHp <= 0) {
            finish = true;
            hpGameObject.SetActive(false);
            StopAllCoroutines();
            StartCoroutine(PlayDestory());
        } else {
            // Bar width follows current over maximum health, e.g. 400 of 800 gives 0.5.
            UpdateHpGage((float)(CurrentHp / Hp));
        }
        return damage;
    }

    private IEnumerator PlayDestory() {
        //fx
        var fx = Instantiate(Resources.Load<GameObject>(FX_BOOM));
        fx.transform.SetParent(ThemeManager.Instance.transform);
        fx.transform.localScale = Vector3.one;
        // Places the effect 3 units below the portal's position.
        fx.transform.position = (Vector2)transform.position + new Vector2(0f, -3f);

        body.gameObject.SetActive(false);

        AudioManager.PlaySFX(SFX.sfx_tower_destroy);

        yield return new WaitForSeconds(1.0f);
        // Fires one second after the explosion begins.
        ThemeManager.Instance.PortalDestoryed();
    }
}
