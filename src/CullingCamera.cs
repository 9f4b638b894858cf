/*
 * Moves registered objects under the m_to camera while active and puts them back when deactivated.
 * AddCulledObject records each object's parent, layer and child UIWidgets once. Activate reparents
 * every registered object under m_to.camera and sets its layers to that camera object's layer.
 * Deactivate and RemoveCulledObject restore what was recorded. The same calls toggle the cameras:
 * m_to's camera and UI camera on with m_from's UI camera off, or the reverse.
 */
using UnityEngine;
using System.Collections.Generic;

public class CullingCamera
    :   MonoBehaviour                       
{
    [System.Serializable]
    public class CullingData
    {
        public Camera camera;
        public UICamera uiCamera;
    }

    public CullingData m_from = new CullingData();
    public CullingData m_to = new CullingData();

    public class CulledObjectData
    {
        public Transform parent;
        public int layer;
        public UIWidget[] widgets;
        public FollowTarget anchor;
    }

    /// <summary>
    /// Each object is recorded once; later AddCulledObject calls for it are ignored, so the parent
    /// and layer restored are those from its first registration.
    /// </summary>
    private Dictionary<GameObject, CulledObjectData> m_culledObjects = new Dictionary<GameObject, CulledObjectData>();

    public void Awake()
    {
        // The scene starts with m_to off and m_from's UI camera on; the dictionary is still empty
        // here, so nothing is restored.
        Deactivate();
    }

    public void Activate()
    {
        m_to.camera.enabled = true;
        m_to.uiCamera.enabled = true;
        m_from.uiCamera.enabled = false;

        // Objects registered while already active are only moved on the next Activate call.
        foreach (GameObject go in m_culledObjects.Keys)
        {
            SetObjectToCull(go);
        }
    }

    public void Deactivate()
    {
        m_to.camera.enabled = false;
        m_to.uiCamera.enabled = false;
        m_from.uiCamera.enabled = true;
        
        foreach (GameObject go in m_culledObjects.Keys)
        {
            RestoreCulledObject(go);
        }
    }

    public void AddCulledObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (m_culledObjects.ContainsKey(obj))
        {
            return;
        }

        CulledObjectData data = new CulledObjectData();
        data.parent = obj.transform.parent;
        data.layer = obj.layer;
        data.widgets = obj.GetComponentsInChildren<UIWidget>();

        m_culledObjects.Add(obj, data);        
    }

    public void RemoveCulledObject(GameObject obj)
    {
        // Restore has to come first: RestoreCulledObject finds the record in the dictionary and
        // does nothing once it is removed.
        RestoreCulledObject(obj);

        m_culledObjects.Remove(obj);
    }

    private void SetObjectToCull(GameObject obj)
    {
        if (!m_culledObjects.ContainsKey(obj))
        {
            AddCulledObject(obj);
        }

        Vector3 savedPosition = obj.transform.position;

        obj.transform.parent = m_to.camera.transform;
        foreach (UIWidget uiWidget in m_culledObjects[obj].widgets)
        {
            uiWidget.ParentHasChanged();
        }

        obj.transform.position = savedPosition;

        Utilities.LayerHelpers.SetLayersRecursively(obj, m_to.camera.gameObject.layer, float.PositiveInfinity);
    }

    private void RestoreCulledObject(GameObject obj)
    {
        if (m_culledObjects.ContainsKey(obj))
        {
            obj.transform.parent = m_culledObjects[obj].parent;
            Object.Destroy(obj.GetComponent<FollowTarget>());
            foreach (UIWidget uiWidget in m_culledObjects[obj].widgets)
            {
                uiWidget.ParentHasChanged();
            }

            Utilities.LayerHelpers.SetLayersRecursively(obj, m_culledObjects[obj].layer, float.PositiveInfinity);
        }
    }
}
