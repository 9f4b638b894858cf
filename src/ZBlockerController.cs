/*
 * Shows zBlockerButton while this component is enabled and hides it when disabled.
 */
using UnityEngine;

public class ZBlockerController : MonoBehaviour
{
	
    public GameObject zBlockerButton;

    void OnEnable()
    {
        zBlockerButton.SetActive(true);
    }
	
	void OnDisable()
	{
        zBlockerButton.SetActive(false);
	}
	
}
