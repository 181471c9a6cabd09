/*
 * A scene UI component whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class UESceneUI : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

}
