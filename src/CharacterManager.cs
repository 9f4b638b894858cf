/*
 * Builds and maintains the visual model of a character entity from its equipment. On reuse it
 * instantiates a prebuilt model under a fresh "Model" child. Equipment can arrive through the
 * entity controller's equipment event, or, if none came before the first enabled frame, from the
 * WargearManager in Update. Depending on CombineMesh, it then either instantiates each wargear
 * model under that child or merges their skinned meshes into one renderer with a generated texture
 * atlas. Update also rebuilds the combined model when its render texture is no longer created, and
 * the class offers cached bone lookup and a collider-based center point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Rules;

public class CharacterManager : EntityComponent
{
    /// <summary>
    /// Pairs a skinned mesh renderer with a texture so pairs can be sorted by texture size.
    /// CompareTo orders by width plus height: 512x256 (768) against 256x256 (512) gives 256, so an
    /// ascending sort places the larger one after the smaller. Both textures must be non-null.
    /// </summary>
    public class TextureSMRHelper : IComparable<TextureSMRHelper> {
        public Texture2D t;
        public SkinnedMeshRenderer smr;
        public TextureSMRHelper(SkinnedMeshRenderer a_smr, Texture2D a_t) {
            smr = a_smr;
            t = a_t;
        }
        public int CompareTo(TextureSMRHelper other) {
            return (t.width + t.height) - (other.t.width + other.t.height);
        }
    }

    /// <summary>
    /// Maps bone names to GameObjects found by FindBoneGameObject; CreateModelChild clears it, so
    /// lookups are redone against the new hierarchy.
    /// </summary>
    Dictionary<string, GameObject> m_boneCache = new Dictionary<string, GameObject>();
    private GameObject m_model;
    private Collider m_collider;

    /// <summary>
    /// COMPOSITE_NONE, the default, selects the per-piece BuildModel path; any other value selects
    /// BuildCombinedModel and also picks its submesh merge mode.
    /// </summary>
    private CombineMeshMode m_combineMeshMode = CombineMeshMode.COMPOSITE_NONE;
    public CombineMeshMode CombineMesh { get { return m_combineMeshMode; } set { m_combineMeshMode = value; } }

    private bool m_setupComplete = false;
    private WargearManager m_wargearManager;
    /// <summary>
    /// Holds the GameObject with the combined SkinnedMeshRenderer, set by BuildCombinedModel;
    /// Update watches its material's main texture.
    /// </summary>
    private GameObject m_renderObject;


    public GameObject Model { get { return m_model; } }
    public bool SetupComplete { get { return m_setupComplete; } }


    //-------------------------------------------------------------------------
    protected override void entityEvent_OnInitialize(Hashtable data)
    {
        // The base call enables this component, which lets Update run; the WargearManager is
        // fetched here because Update reads its equipment list.
        base.entityEvent_OnInitialize(data);
        m_wargearManager = this.GetComponent<WargearManager>();
        m_entityController.OnEquipmentLoad += entityEvent_OnEquipmentLoad;
    }

    //-------------------------------------------------------------------------
    protected override void entityEvent_OnRecycle(Hashtable data)
    {
    }
	
    //-------------------------------------------------------------------------
    protected override void entityEvent_OnReuse(Hashtable data)
    {
        // Each reuse starts again from the prebuilt model and re-reads the collider that
        // GetCenterPoint measures.
        LoadPrebuiltModel();
        m_collider = this.GetComponent<Collider>();
    }

    //-------------------------------------------------------------------------
    void entityEvent_OnEquipmentLoad(Hashtable data)
    {
        // The list is read under the same key as EntityEventData.ENTITY_DATA_EQUIPMENT_LIST.
        if(CombineMesh != CombineMeshMode.COMPOSITE_NONE)
        {
            BuildCombinedModel(data["EQUIPMENT_LIST"] as string[]);
        }
        else
        {
            BuildModel(data["EQUIPMENT_LIST"] as string[]);
        }
        
        // Inactive children are included, so every piece just built ends up on the Character layer
        // whether or not it is active.
        var layer = LayerMask.NameToLayer("Character");
        foreach (var t in gameObject.GetComponentsInChildren<Transform>(true))
            t.gameObject.layer = layer;

        // Marks setup as done, so Update will not build a second time from the WargearManager.
        m_setupComplete = true;
    }

    void Update()
    {
        // Runs only when no equipment event arrived before the first enabled frame: it builds from
        // the WargearManager's current list instead.
        if(!m_setupComplete)
        {
            if(CombineMesh == CombineMeshMode.COMPOSITE_NONE)
            {
                BuildModel(m_wargearManager.EquipmentModule.GetEquipmentList());
            }
            else
            {
                BuildCombinedModel(m_wargearManager.EquipmentModule.GetEquipmentList());
            }
            m_setupComplete = true;
        }
        else if (m_renderObject != null && m_renderObject.renderer != null)
        {
            Material mat = m_renderObject.renderer.sharedMaterial;
            if (mat != null)
            {
                // After setup, a combined model whose main texture is a RenderTexture that is no
                // longer created has lost its atlas, so the combined model is rebuilt. This check
                // runs every frame.
                RenderTexture rt = mat.mainTexture as RenderTexture;
                if (rt != null && rt.IsCreated() == false)
                {
                    BuildCombinedModel(m_wargearManager.EquipmentModule.GetEquipmentList());
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    public void CreateModelChild()
    {
        // Destroying the previous model and clearing the bone cache together stops cached bones
        // from pointing into the discarded hierarchy.
        if (m_model != null)
        {
            GameObject.Destroy(m_model);
        }
        m_boneCache.Clear();

        // The world position and rotation are set before parenting, so the child's local pose
        // starts at identity relative to this entity.
        m_model = new GameObject();
        m_model.transform.position = this.transform.position;
        m_model.transform.rotation = this.transform.rotation;
        m_model.transform.parent = this.transform;
        m_model.name = "Model";
    }

    //-------------------------------------------------------------------------
    public void LoadPrebuiltModel()
    {
        // An empty model name leaves any current model in place. So does a name with no loadable
        // asset, because CreateModelChild runs only after the asset is found.
        string modelName = m_objectDefinition.model;
        if (string.IsNullOrEmpty(modelName)) { return; }

        UnityEngine.Object gameObject = AssetManager.Instance.GetAsset(modelName, "Models/");
        if (gameObject != null)
        {
            CreateModelChild();
            var instantiatedObject = UnityEngine.Object.Instantiate(gameObject) as GameObject;

            instantiatedObject.transform.position = this.transform.position;
            instantiatedObject.transform.rotation = this.transform.rotation;
            instantiatedObject.transform.parent = m_model.transform;
        }
    }
    //-------------------------------------------------------------------------
    public void BuildModel(string[] equipmentList)
    {
        // ShouldRebuildModel returns true for any list, so every call replaces the whole model.
        if (ShouldRebuildModel(equipmentList) == false) { return; }

        CreateModelChild();

        for (int i = 0; i < equipmentList.Length; i++)
        {
            // An unknown equipment name yields null and is skipped; one wargear can contribute
            // several models.
            Wargear wargear = RulesManager.Instance().GetByName<Wargear>(equipmentList[i], true);
            if (wargear != null)
            { 
                foreach (ModelData modelData in wargear.modelDataList)
                {
                    UnityEngine.Object gameObject = AssetManager.Instance.GetAsset(modelData.model, "Models/Wargear/");
                    if (gameObject == null) { continue; }
                
                    var instantiatedObject = UnityEngine.Object.Instantiate(gameObject) as GameObject;
                    // Each piece is parented first and then given the model's rotation and a zero
                    // local position, so it sits at the model's origin.
                    instantiatedObject.transform.parent = m_model.transform;
                    instantiatedObject.transform.rotation = m_model.transform.rotation;
                    instantiatedObject.transform.localPosition = Vector3.zero;

                    // Pieces without a texture keep their asset materials.
                    if (string.IsNullOrEmpty(modelData.texture)) { continue; }

                    UnityEngine.Texture texture = AssetManager.Instance.GetAsset(modelData.texture, "Textures/") as UnityEngine.Texture;
                    if (texture != null)
                    {
                        // Only the first Renderer found in the piece gets the texture. Reading
                        // materials gives that renderer its own material instances, so the shared
                        // assets are not changed.
                        Renderer turretRenderer = instantiatedObject.GetComponentInChildren<Renderer>();
                        if (turretRenderer != null)
                        {
                            Material[] materialList = turretRenderer.materials;
                            for (int j = 0; j < materialList.Length; j++)
                            {
                                materialList[j].mainTexture = texture;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Searches depth-first in pre-order: the given transform is tested first, then each child
    /// subtree in order. It returns the first GameObject carrying T, or null.
    /// </summary>
    GameObject FindChildWithComponent<T>(Transform ThisGObj) where T : Component
    {
        if (ThisGObj.GetComponent<T>() != null)
        {
            return ThisGObj.gameObject;
        }

        foreach (Transform child in ThisGObj)
        {
            GameObject go = FindChildWithComponent<T>(child);
            if (go != null)
                return go;
        }

        return null;

    }
    //-------------------------------------------------------------------------
    public void BuildCombinedModel(string[] equipmentList)
    {
        if (ShouldRebuildModel(equipmentList) == false) return;

        // The first SkinnedMeshRenderer found under this entity becomes the target that receives
        // the combined mesh. Without one, or without its parent transform, the method logs and
        // returns before anything is instantiated.
        var oldModel = FindChildWithComponent<SkinnedMeshRenderer>(transform);

        m_renderObject = oldModel;
        var oldModelParentTransform = m_renderObject != null ? m_renderObject.transform.parent : null;

        if (oldModel == null)
        {
            Debug.Log("ERRROR: could not find a game object with a SkinnedMeshRenderer component");
            return;
        }

        if (oldModelParentTransform == null)
        {
            Debug.Log("ERRROR: could not find the parent Transform of the skinned mesh game object");
            return;
        }

        List<SkinnedMeshRenderer> skinnedMeshRendererArray = new List<SkinnedMeshRenderer>();
        List<GameObject> gameObjectArray = new List<GameObject>();
        // Filled alongside skinnedMeshRendererArray, one entry per piece, so index i of each list
        // is meant to describe the same piece; the count check below relies on this.
        List<EquipmentAtlasLayout> textureLayouts = new List<EquipmentAtlasLayout>();

        for (int i = 0; i < equipmentList.Length; i++)
        {
            Wargear wargear = RulesManager.Instance().GetByName<Wargear>(equipmentList[i], true);
            if (wargear != null)
            {
                foreach (ModelData modelData in wargear.modelDataList)
                {
                    if (string.IsNullOrEmpty(modelData.model)) continue;

                    UnityEngine.Object gameObject = AssetManager.Instance.GetAsset(modelData.model, "Models/Wargear/");
                    if (gameObject == null) { continue; }

                    // Takes the first layout whose slot equals the wargear's first slot; a piece
                    // with no matching layout adds none.
                    for (int j = 0; j < m_objectDefinition.EquipmentAtlasLayouts.Count; j++)
                    {
                        if (m_objectDefinition.EquipmentAtlasLayouts[j].equipmentSlot.Equals(wargear.slots[0].slot))
                        {
                            textureLayouts.Add(m_objectDefinition.EquipmentAtlasLayouts[j]);
                            break;
                        }
                    }

                    var instantiatedObject = UnityEngine.Object.Instantiate(gameObject) as GameObject;

                    // Every instance is recorded for destruction in the finally block, including
                    // ones without a SkinnedMeshRenderer.
                    gameObjectArray.Add(instantiatedObject);
                    SkinnedMeshRenderer renderer = instantiatedObject.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (renderer != null)
                    {
                        skinnedMeshRendererArray.Add(renderer);
                    }

                    if (string.IsNullOrEmpty(modelData.texture)) { continue; }

                    UnityEngine.Texture texture = AssetManager.Instance.GetAsset(modelData.texture, "Textures/") as UnityEngine.Texture;
                    if (texture != null)
                    {
                        Renderer turretRenderer = instantiatedObject.GetComponentInChildren<Renderer>();
                        if (turretRenderer != null)
                        {
                            // Textures go on per-renderer material instances before the renderers
                            // are handed to the combine and atlas steps.
                            Material[] materialList = turretRenderer.materials;
                            for (int j = 0; j < materialList.Length; j++)
                            {
                                materialList[j].mainTexture = texture;
                            }
                        }
                    }
                }
            }
        }

        try
        {
            // Example: three skinned pieces where one slot has no layout give 3 renderers but 2
            // layouts, so nothing is combined. This return still runs the finally block, which
            // destroys the instances.
            if (skinnedMeshRendererArray.Count != textureLayouts.Count)
            {
                Debug.LogError("There is likely a problem as the number of textureLayouts doesn't match the number of equiptment textures");
                return;
            }

            if (m_renderObject != null && skinnedMeshRendererArray.Count > 0)
            {
                var mergeTextureMode = SkinMeshCombineUtility.MergeMode.NoSubmeshes;
                // Any mode not listed here, including COMPOSITE_NONE, keeps NoSubmeshes.
                switch (CombineMesh)
                {
                    case CombineMeshMode.BY_SOURCE_MATERIALS:
                        mergeTextureMode = SkinMeshCombineUtility.MergeMode.SubmeshesPerInstance;
                        break;
                    case CombineMeshMode.BY_UNIQUE_SOURCE_MATERIALS:
                        mergeTextureMode = SkinMeshCombineUtility.MergeMode.SubmeshPerMaterial;
                        break;
                }

                // The combine writes into m_renderObject, whose SkinnedMeshRenderer is read back
                // for the atlas; the atlas size comes from the object definition's
                // equipmentTextureAtlasSize.
                CombineMeshesAndTextures.DoCombineSkinnedMeshes(skinnedMeshRendererArray.ToArray(), transform, oldModelParentTransform, m_renderObject, mergeTextureMode);
                SkinnedMeshRenderer newRenderer = m_renderObject.GetComponent<SkinnedMeshRenderer>();

                Texture outputTexture = CombineMeshesAndTextures.GenerateTextureAtlas(newRenderer, skinnedMeshRendererArray.ToArray(), textureLayouts.ToArray(), m_objectDefinition.equipmentTextureAtlasSize, false);
                if (outputTexture == null)
                {
                    Debug.Log("WARNING: texture atlas is null");
                }

                // Runs after every combine attempt; a null atlas is only logged as a warning.
                AssetManager.Instance.UnloadAll();
            }
        }
        catch (Exception e)
        {
            // Exceptions from combining or atlasing are logged and not rethrown, so the calling
            // handler still marks setup as complete.
            Debug.LogError("BuildCombinedModels failed due to: " + e);
        }
        finally
        {
            //Destroy the instantiated meshes
            foreach (GameObject go in gameObjectArray)
            {
                // The temporary instances only served as input to the combine; Unity defers
                // Destroy to the end of the frame.
                GameObject.Destroy(go);
            }
        }
    }

    /// <summary>
    /// Starts at the entity's pivot and moves along its up axis by half the collider height: a
    /// capsule of height 2 gives pivot + up * 1. A sphere uses half its radius, so radius 1 gives
    /// 0.5. Any other collider, or none before the first reuse, returns the pivot.
    /// </summary>
    public Vector3 GetCenterPoint()
    {
        Vector3 centerPosition = transform.position;
        if (m_collider != null)
        {
            if (m_collider is CharacterController)
            {
                centerPosition += base.transform.up * ((CharacterController)m_collider).height * 0.5f;
            }
            else if (m_collider is CapsuleCollider)
            {
                centerPosition += base.transform.up * ((CapsuleCollider)m_collider).height * 0.5f;
            }
            else if (m_collider is SphereCollider)
            {
                centerPosition += transform.up * ((SphereCollider)m_collider).radius * 0.5f;
            }
        }
        
        return centerPosition;
    }

    /// <summary>
    /// Searches depth-first by child index: each child's name is compared before its own subtree is
    /// searched, and the starting object itself is never compared.
    /// </summary>
    GameObject FindChildRecursively(GameObject parentGo, string childName)
    {
        for (int i = 0; i < parentGo.transform.childCount; ++i)
        {
            Transform childTm = parentGo.transform.GetChild(i);
 
            if (childTm.gameObject.name.Equals(childName))
            {
                return childTm.gameObject;
            }

            GameObject foundObject = FindChildRecursively(childTm.gameObject, childName);
            if (foundObject != null)
            {
                return foundObject;
            }
        }

        return null;
    }

    public GameObject FindBoneGameObject(string boneName)
    {
        // Only hits are cached; a missing bone is searched for and logged again on every request.
        if(m_boneCache.ContainsKey(boneName) == false)
        {
            GameObject boneObject = FindChildRecursively(this.gameObject, boneName);
            if(boneObject != null)
            {
                m_boneCache.Add(boneName, boneObject);
            }
            else
            {
                Debug.LogError("The requested bone: " + boneName + " couldn't be found on " + this.gameObject);
                return null;
            }
        }

        return m_boneCache[boneName];
    }

    /// <summary>
    /// Returns true for every list, so neither BuildModel nor BuildCombinedModel ever skips a
    /// rebuild.
    /// </summary>
    public bool ShouldRebuildModel(string[] equipmentList)
    {
        return true;
    }
}
