/*
 * Scrolls randomly picked guide tips across this object once game data has loaded, and keeps doing
 * so without end. Each tip is a copy of the prefab placed under this transform. It slides from x
 * 720 to 0, holds for two seconds, then slides on to -720 and is destroyed, while the next tip is
 * already sliding in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGuide : MonoBehaviour
{
	public GameObject prefab = null;

	IEnumerator Start()
	{
		yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance != null && GameObjectSingleton<GameManager>.Instance.DataLoaded == true);

		while (true)
		{
			yield return StartCoroutine(ShowGuide());
		}
	}

	public IEnumerator ShowGuide()
	{
		// Random.Range with int arguments leaves out the upper bound, so the index runs from 0 to
		// Count - 1.
		GuideData guideData = GameObjectSingleton<MetaDataLoader>.Instance.GuideDatas[Random.Range(0, GameObjectSingleton<MetaDataLoader>.Instance.GuideDatas.Count)];

		string contents = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? guideData.kr : guideData.en;

		GameObject obj = Instantiate(prefab);
		obj.transform.SetParent(transform);
		obj.transform.localScale = Vector3.one;

		obj.GetComponent<Text>().text = contents;

		RectTransform rect = obj.GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(720, 0);
		obj.SetActive(true);

		float duration = 6f;
		float acc = 0f;
		while (acc < duration)
		{
			// Unscaled time keeps the tip moving even when timeScale is 0; at acc 3 of 6 seconds,
			// x is 360.
			float x = Mathf.Lerp(720, 0, acc / duration);
			rect.anchoredPosition = new Vector2(x, 0);
			acc += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSecondsRealtime(2f);

		// This exit is not yielded, so ShowGuide returns at once and Start's loop spawns the next
		// tip while this one is still leaving.
		StartCoroutine(ShowGuide(rect));
	}

	public IEnumerator ShowGuide(RectTransform rect)
	{
		float duration = 6f;
		float acc = 0f;
		while (acc < duration)
		{
			float x = Mathf.Lerp(0, -720, acc / duration);
			rect.anchoredPosition = new Vector2(x, 0);
			acc += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		Destroy(rect.gameObject);
	}
}
