/*
 * Implements a tappable reward chest placed at a fixed local height. It listens to
 * TouchEventObserver, and a press that both begins and ends on its collider opens it. Opening
 * grants random keys and dias plus gold, saves the data, and reports to missions and analytics. It
 * may also show an interstitial, then fades the chest out and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chest : MonoBehaviour
{
	public float PosY = 3.5f;

    private readonly string FX_COIN = "Prefabs/Fx/FX_Coin_Tail";

    public SpriteRenderer closed;
    public SpriteRenderer opened;
    public Collider2D collider2d;

    private bool isTouchBegan = false;

	protected void Start()
    {
        closed.enabled = true;
        opened.enabled = false;

        GameObjectSingleton<TouchEventObserver>.Instance.AddOnTouch(OnTouch);

        this.transform.localPosition = new Vector3(0f, PosY, 0f);
    }

    protected void OnDestroy()
    {
        if (GameObjectSingleton<TouchEventObserver>.Instance != null)
        {
            GameObjectSingleton<TouchEventObserver>.Instance.RemoveOnTouch(OnTouch);
        }
    }

    private void OpenChest()
    {
        // Guard so that a second tap during the fade grants nothing more.
        if (opened.enabled)
        {
            return;
        }

        opened.enabled = true;
        closed.enabled = false;

        bool ChestUpgradePurchased = GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.purchased;

        int keyReward = 0;
        int diaReward = 0;

        // The key and dia rolls are independent, at 50% and 20%. Random.Range with int arguments
        // excludes the maximum, so each grants 1–2 normally, or 1–8 with the chest upgrade.
        if (Random.Range(0f, 1f) < 0.5f)
        {
			keyReward = Random.Range(1, ChestUpgradePurchased ? 9 : 3);
			GameObjectSingleton<DataManager>.Instance.UserData.AddKey(keyReward);
        }

        if (Random.Range(0f, 1f) < 0.2f)
        {
			diaReward = Random.Range(1, ChestUpgradePurchased ? 9 : 3);
			GameObjectSingleton<DataManager>.Instance.UserData.AddDia(diaReward);
        }

		BigNumber goldReward = GameObjectSingleton<DataManager>.Instance.GetChestReward();  
        GameObjectSingleton<DataManager>.Instance.UserData.AddGold(goldReward);  
        GameObjectSingleton<DataManager>.Instance.SaveUserData();

		GameObjectSingleton<MissionManager>.Instance.OpenChest();
        AnalyticsManager.OpenChest(keyReward, diaReward);

        if (diaReward > 0)
        {
            AnalyticsManager.GetDia(diaReward, AnalyticsManager.DIA_CAT_FREE.OPEN_CHEST);
        }

		// An interstitial is considered only for users without the upgrade, at stage ≥ the
		// rebirth_level config value, with a 50% chance. The mission and analytics calls run
		// whether or not an ad was actually shown, and the ad flag records which.
		if (!ChestUpgradePurchased)
        {
            if (GameObjectSingleton<DataManager>.Instance.UserData.stage >= (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_level).value)
            {
				if (Random.Range(0f, 1f) < 0.5f)
				{
					bool ad = GameObjectSingleton<AdmobManager>.Instance.CheckAndShowInterstitial();

					GameObjectSingleton<MissionManager>.Instance.ShowAd();
					AnalyticsManager.RequestShowAd(ADType.INTERSTITIAL, ADRewardType.ETC, ADPlacement.CHEST, ad, diaReward, keyReward);
				}
			}
        }

        StartCoroutine(Hide());

		AudioManager.PlaySFX(SFX.sfx_check_click);
	}

    private void OnTouch(Vector3 touchPosition, TouchPhase touchPhase)
    {
        touchPosition.z = 0f;
        // Adds the theme camera's x so the collider test happens in that camera's scrolled space.
        touchPosition.x += ThemeManager.Instance.ThemeCamera.transform.position.x;

        switch (touchPhase)
        {
            case TouchPhase.Began:
                {
                    // The tap must start on the collider and end on it as well; a press ending
                    // elsewhere does not open the chest.
                    isTouchBegan = collider2d.OverlapPoint(touchPosition);
                }
                break;
            case TouchPhase.Ended:
                {
                    if (isTouchBegan && collider2d.OverlapPoint(touchPosition))
                    {
                        OpenChest();
                    }
                }
                break;
        }
    }

	/// <summary>
	/// Fades the opened sprite's alpha from 1 to 0 over 0.5 s of scaled time, then destroys the
	/// chest, whose OnDestroy unsubscribes from touch.
	/// </summary>
	private IEnumerator Hide()
    {
        float duration = 0.5f;
        float acc = 0f;
        while (acc < duration)
        {
			Color col = Color.white;
			col.a = Mathf.Lerp(1f, 0f, acc / duration);
			opened.color = col;
			
            acc += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        Destroy(this.gameObject);
    }

	/// <summary>
	/// Moves a coin effect from the chest to the gold icon over 0.5 s, then destroys the effect.
	/// </summary>
	private IEnumerator MoveFx()
	{
		Vector3 startPos = this.transform.position;
		Vector3 endPos = GameObjectSingleton<UIStatus>.Instance.GoldIconTransform.position;

		GameObject fx = CreateFx();

		float duration = 0.5f;
		float acc = 0f;
		while (acc < duration)
		{
			fx.transform.position = Vector2.Lerp(startPos, endPos, acc / duration);

			acc += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		Destroy(fx.gameObject);
	}

	private GameObject CreateFx()
	{
		GameObject container = Instantiate(Resources.Load<GameObject>(FX_COIN));
		container.transform.SetParent(GameObjectSingleton<UIStatus>.Instance.GoldIconTransform);
		container.transform.localScale = Vector3.one * 25;
		container.transform.position = this.transform.position;
		return container;
	}
}
