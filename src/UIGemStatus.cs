/*
 * Shows the player's amounts of the five gem types in five text labels. Start waits until the game
 * manager reports that data has loaded, then fills the labels once. After that, Update rewrites
 * them every frame, so gem amounts changed elsewhere, such as by treasure upgrades, appear without
 * any explicit refresh call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIGemStatus : MonoBehaviour
{
    [SerializeField] private Text gem01Text;
    [SerializeField] private Text gem02Text;
    [SerializeField] private Text gem03Text;
    [SerializeField] private Text gem04Text;
    [SerializeField] private Text gem05Text;

    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded);

        UpdateData();
    }

    protected void Update()
    {
        if (GameObjectSingleton<GameManager>.Instance.DataLoaded)
        {
            UpdateData();
        }
    }

    private void UpdateData()
    {
        // Each label looks up its gem's entry by type in the user's gem list and formats the
        // amount with "n0", which adds group separators and drops decimals, so 12345 shows as
        // 12,345 in an English culture.
        gem01Text.text = GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => g.gem == Gem.Emerald).amount.ToString("n0");
        gem02Text.text = GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => g.gem == Gem.Aquamarine).amount.ToString("n0");
        gem03Text.text = GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => g.gem == Gem.Amethyst).amount.ToString("n0");
        gem04Text.text = GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => g.gem == Gem.Topaz).amount.ToString("n0");
        gem05Text.text = GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => g.gem == Gem.Ruby).amount.ToString("n0");
    }
}
