using UnityEngine;

public class LookToCamera : MonoBehaviour {

    private Camera m_target;

	// Use this for initialization
	void Start () {
        // Camera.main is taken once, so a camera swapped in later is not followed.
        m_target = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
        if (m_target != null)
        {
            transform.LookAt(m_target.transform);
        }
	}
}
