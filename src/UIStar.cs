/*
 * Shows the first star images and hides the rest, e.g. 3 lights images 0 to 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStar : MonoBehaviour {
    [SerializeField]
    private Image[] starImages;

    public void SetStar(int star) {
        for (int i = 0; i < starImages.Length; i++) {
            starImages[i].gameObject.SetActive(i < star);
        }
    }
}
