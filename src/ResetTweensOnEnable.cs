using UnityEngine;

/// <summary>
/// Utility class to reset all of the UITweeners in the current object when
/// the object is enabled.
/// </summary>
public class ResetTweensOnEnable : MonoBehaviour
{
    /// <summary>
    /// Includes inactive children, so tweens under hidden objects also restart from their start
    /// state.
    /// </summary>
    void OnEnable() {
        // Reset all the tweens
        UITweener[] tweens = gameObject.GetComponentsInChildren<UITweener>(true);
        for (int i = tweens.Length - 1; i > -1; --i) {
            tweens[i].Reset();
            tweens[i].enabled = true;
        }
    }
}
