// Stand-in for the game's own assembly (namespace RoR2, and the DynamicBone components it ships in the
// global namespace): skins, the body catalog, language strings. Methods that a hook detours are kept
// from inlining. Dynamic bones hold their settings only; the engine would simulate them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public class SkinDef : ScriptableObject
    {
        /// <summary>
        /// These are empty structs here and Apply ignores gameObjectActivations, whereas the game's
        /// SkinDef also turns the listed objects on or off when it is applied.
        /// </summary>
        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }

        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        private List<CharacterModel.RendererInfo> bakedRendererInfos;
        private List<MeshReplacement> bakedMeshReplacements;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            Bake();
        }

        // The base skins come first, so that this skin's own entries are applied over theirs.
        private void Bake()
        {
            bakedRendererInfos = new List<CharacterModel.RendererInfo>();
            bakedMeshReplacements = new List<MeshReplacement>();
            foreach (SkinDef baseSkin in baseSkins ?? Array.Empty<SkinDef>())
            {
                baseSkin.Bake();
                bakedRendererInfos.AddRange(baseSkin.bakedRendererInfos);
                bakedMeshReplacements.AddRange(baseSkin.bakedMeshReplacements);
            }
            bakedRendererInfos.AddRange(rendererInfos ?? Array.Empty<CharacterModel.RendererInfo>());
            bakedMeshReplacements.AddRange(meshReplacements ?? Array.Empty<MeshReplacement>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Apply(GameObject modelObject)
        {
            if (bakedRendererInfos == null)
            {
                Bake();
            }
            foreach (CharacterModel.RendererInfo rendererInfo in bakedRendererInfos)
            {
                rendererInfo.renderer.material = rendererInfo.defaultMaterial;
                rendererInfo.renderer.shadowCastingMode = rendererInfo.defaultShadowCastingMode;
            }
            foreach (MeshReplacement meshReplacement in bakedMeshReplacements)
            {
                ((SkinnedMeshRenderer)meshReplacement.renderer).sharedMesh = meshReplacement.mesh;
            }
        }
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;

        public void ApplySkin(int skinIndex)
        {
            skins[skinIndex].Apply(gameObject);
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public enum BodyIndex
    {
        None = -1
    }

    public struct ResourceAvailability
    {
        private bool available;
        private event Action onAvailable;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
                return;
            }
            onAvailable += callback;
        }

        public void MakeAvailable()
        {
            if (available)
            {
                return;
            }
            available = true;
            onAvailable?.Invoke();
            onAvailable = null;
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability;
        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        // The host hands the bodies over; each body's skins are read from its model's skin controller.
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = Array.ConvertAll(bodyPrefabs, body =>
                body.GetComponent<ModelLocator>()?.modelTransform?.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>());
        }

        public static GameObject FindBodyPrefab(string bodyName) => Array.Find(bodyPrefabs, body => body.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
    }

    public class Language
    {
        private readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        // Loading starts the strings anew; the stand-in has no language files to read them from.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            stringsByToken.Clear();
        }

        public void SetStringByToken(string token, string localizedString)
        {
            stringsByToken[token] = localizedString;
        }

        public string GetLocalizedStringByToken(string token) => stringsByToken.TryGetValue(token, out string value) ? value : token;
    }
}

public class DynamicBone : MonoBehaviour
{
    public Transform m_Root;
    public float m_Damping;
    public AnimationCurve m_DampingDistrib;
    public float m_Elasticity;
    public AnimationCurve m_ElasticityDistrib;
    public float m_Stiffness;
    public AnimationCurve m_StiffnessDistrib;
    public float m_Inert;
    public AnimationCurve m_InertDistrib;
    public float m_Radius;
    public AnimationCurve m_RadiusDistrib;
    public float m_EndLength;
    public Vector3 m_EndOffset;
    public Vector3 m_Gravity;
    public Vector3 m_Force;
    public List<DynamicBoneCollider> m_Colliders;
    public List<Transform> m_Exclusions;
}

public class DynamicBoneCollider : MonoBehaviour
{
    public enum Direction
    {
        X,
        Y,
        Z
    }

    public enum Bound
    {
        Outside,
        Inside
    }

    public Direction m_Direction;
    public Vector3 m_Center;
    public Bound m_Bound;
    public float m_Radius;
    public float m_Height;
}
