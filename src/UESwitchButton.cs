/*
 * An on/off switch; SetOnOff shows the state's look without raising the switch handler.
 */
using UnityEngine;

public class UESwitchButton : MonoBehaviour
{
    [SerializeField] private GameObject onObject;
    [SerializeField] private GameObject offObject;

    public void SetOnOff(bool on)
    {
        onObject.SetActive(on);
        offObject.SetActive(!on);
    }
}
