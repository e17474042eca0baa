/*
 * On Awake, hides the rate-me prefab and makes its IAlertPlatformAdapter component the alert
 * adapter that RateBox uses.
 */
using PaperPlaneTools;
using UnityEngine;

public class RateBoxAdapterAssigner : MonoBehaviour 
{
    public GameObject RateMePrefabGameObject;

    private void Awake()
    {
        RateMePrefabGameObject.SetActive(false);
        RateBox.Instance.AlertAdapter = RateMePrefabGameObject.GetComponent<IAlertPlatformAdapter>();
    }
}
