/*
 * Keeps extra pieces for skins: each piece is a prefab path, a parent bone name and optional
 * DynamicBone settings, stored by skin name token. It also keeps the set of SkinDefs those pieces
 * belong to. SkinDefApply takes the shape of a hook around SkinDef.Apply: it runs the original
 * apply, then removes whatever it put on that model before. If the applied SkinDef is registered
 * and its token has pieces, it then instantiates each piece under its bone in index order, gives
 * it a DynamicBone with colliders on the model's bones, and records everything it added for that
 * model. Pieces and SkinDefs must be registered before the skin is applied. The other classes only
 * carry their constructor values.
 */
using BepInEx.Logging;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RuneFoxMods.DynamicSkins
{
    /// <summary>
    /// Puts a skin's extra pieces, each with its physics bone, on a model when that skin is applied, and
    /// takes them off again when another skin is applied.
    /// </summary>
    public class DynamicSkinManager
    {
        /// <summary>
        /// Takes every skip warning and every error caught in SkinDefApply, so it must be set
        /// before the first apply.
        /// </summary>
        public ManualLogSource InstanceLogger;

        // Pieces by skin name token, in order of the integer they were registered with.
        private readonly Dictionary<string, SortedDictionary<int, Modification>> modificationsByToken = new Dictionary<string, SortedDictionary<int, Modification>>();
        /// <summary>
        /// Only SkinDefs in this set get pieces, even when another SkinDef shares a registered
        /// token.
        /// </summary>
        private readonly HashSet<SkinDef> skinDefs = new HashSet<SkinDef>();
        // What was put on each model: the pieces and the colliders added for them.
        private readonly Dictionary<GameObject, List<UnityEngine.Object>> appliedByModel = new Dictionary<GameObject, List<UnityEngine.Object>>();

        /// <summary>
        /// A second call with the same token and index replaces the earlier piece. Pieces are
        /// applied in ascending index order: indexes 2, 0, 1 go on as 0, 1, 2.
        /// </summary>
        public void AddModification(string skinNameToken, int index, Modification modification)
        {
            if (!modificationsByToken.TryGetValue(skinNameToken, out var modifications))
            {
                modificationsByToken[skinNameToken] = modifications = new SortedDictionary<int, Modification>();
            }
            modifications[index] = modification;
        }

        public void AddSkinDef(SkinDef skinDef)
        {
            skinDefs.Add(skinDef);
        }

        public void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject modelObject)
        {
            // The original apply runs first, so the skin's materials and meshes are set whether or
            // not the pieces below succeed.
            orig(self, modelObject);
            // Nothing may be thrown into the game from here.
            try
            {
                // Old pieces and colliders are removed even when the new skin has no pieces, so
                // switching to a plain skin strips them.
                if (appliedByModel.Remove(modelObject, out var applied))
                {
                    applied.ForEach(UnityEngine.Object.Destroy);
                }
                if (!skinDefs.Contains(self) || !modificationsByToken.TryGetValue(self.nameToken, out var modifications))
                {
                    return;
                }
                // The list is stored before any piece is made. If an exception stops the loop,
                // what was already added is still recorded and is removed at the next apply.
                applied = appliedByModel[modelObject] = new List<UnityEngine.Object>();
                // SortedDictionary gives its values in ascending key order.
                foreach (Modification modification in modifications.Values)
                {
                    ApplyModification(modification, modelObject, applied);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogError(e);
            }
        }

        private void ApplyModification(Modification modification, GameObject modelObject, List<UnityEngine.Object> applied)
        {
            // The prefab is looked up on every application. A missing path skips only this piece.
            GameObject prefab = modification.assetBundle.LoadAsset<GameObject>(modification.prefabPath);
            if (!prefab)
            {
                InstanceLogger.LogWarning($"Skipped \"{modification.prefabPath}\": it isn't in the asset bundle");
                return;
            }
            // FindBone has already logged the missing bone, so the piece is skipped without
            // another message.
            Transform parent = FindBone(modelObject, modification.parentBoneName);
            if (!parent)
            {
                return;
            }
            GameObject piece = UnityEngine.Object.Instantiate(prefab, parent);
            // Unity names a copy "name(Clone)"; this resets it to the prefab's file name, so
            // "pieces/ribbon.prefab" becomes "ribbon".
            piece.name = Path.GetFileNameWithoutExtension(modification.prefabPath);
            applied.Add(piece);

            DynamicBoneData data = modification.dynamicBoneData;
            // Without settings the piece stays a plain static object.
            if (data == null)
            {
                return;
            }
            DynamicBone dynamicBone = piece.AddComponent<DynamicBone>();
            // The root is searched only inside the piece. A missing one leaves m_Root null, after
            // a warning.
            dynamicBone.m_Root = FindBone(piece, data.rootBoneName);
            dynamicBone.m_Damping = data.damping;
            dynamicBone.m_DampingDistrib = data.dampingDistrib;
            dynamicBone.m_Elasticity = data.elasticity;
            dynamicBone.m_ElasticityDistrib = data.elasticityDistrib;
            dynamicBone.m_Stiffness = data.stiffness;
            dynamicBone.m_StiffnessDistrib = data.stiffnessDistrib;
            dynamicBone.m_Inert = data.inert;
            dynamicBone.m_InertDistrib = data.inertDistrib;
            dynamicBone.m_Radius = data.radius;
            dynamicBone.m_RadiusDistrib = data.radiusDistrib;
            dynamicBone.m_EndLength = data.endLength;
            dynamicBone.m_EndOffset = data.endOffset;
            dynamicBone.m_Gravity = data.gravity;
            dynamicBone.m_Force = data.force;
            dynamicBone.m_Colliders = new List<DynamicBoneCollider>();
            foreach (DynamicBoneColliderData colliderData in data.colliders)
            {
                // Collider bones are searched in the whole model, which includes the pieces added
                // earlier in this apply and this piece itself.
                Transform bone = FindBone(modelObject, colliderData.boneName);
                if (!bone)
                {
                    continue;
                }
                // A new collider is added on every apply, even if the bone already has one. It is
                // recorded so that it is destroyed along with the piece.
                DynamicBoneCollider collider = bone.gameObject.AddComponent<DynamicBoneCollider>();
                collider.m_Direction = colliderData.direction;
                collider.m_Center = colliderData.center;
                collider.m_Bound = colliderData.bound;
                collider.m_Radius = colliderData.radius;
                collider.m_Height = colliderData.height;
                dynamicBone.m_Colliders.Add(collider);
                applied.Add(collider);
            }
            dynamicBone.m_Exclusions = new List<Transform>();
            // Exclusions are names inside the piece. Names that are not found are dropped, each
            // after a warning.
            foreach (string exclusion in data.exclusions)
            {
                Transform bone = FindBone(piece, exclusion);
                if (bone)
                {
                    dynamicBone.m_Exclusions.Add(bone);
                }
            }
        }

        // Finds a transform anywhere under root by its name; a missing one is reported and skipped.
        private Transform FindBone(GameObject root, string boneName)
        {
            // When names repeat, the first match in the order GetComponentsInChildren returns
            // wins. Inactive objects are searched too.
            foreach (Transform transform in root.GetComponentsInChildren<Transform>(true))
            {
                if (transform.name == boneName)
                {
                    return transform;
                }
            }
            InstanceLogger.LogWarning($"Skipped \"{boneName}\": \"{root.name}\" has no such bone");
            return null;
        }
    }

    /// <summary>
    /// One piece of a skin: a prefab from the bundle, put under a bone of the model.
    /// </summary>
    public class Modification
    {
        public readonly string prefabPath;
        public readonly string parentBoneName;
        public readonly AssetBundle assetBundle;
        /// <summary>
        /// Not readonly: it is set after construction, and null means the piece gets no
        /// DynamicBone.
        /// </summary>
        public DynamicBoneData dynamicBoneData;

        // The manager keys a piece by the token and integer given to AddModification; the body name and
        // the flag are not read.
        public Modification(string prefabPath, string parentBoneName, string bodyName, string skinNameToken, int index, bool enabled, AssetBundle assetBundle)
        {
            this.prefabPath = prefabPath;
            this.parentBoneName = parentBoneName;
            this.assetBundle = assetBundle;
        }
    }

    /// <summary>
    /// The settings of a piece's DynamicBone, with its root given by name.
    /// </summary>
    public class DynamicBoneData
    {
        /// <summary>
        /// Looked up inside the instantiated piece, not the model.
        /// </summary>
        public readonly string rootBoneName;
        public readonly float damping;
        public readonly AnimationCurve dampingDistrib;
        public readonly float elasticity;
        public readonly AnimationCurve elasticityDistrib;
        public readonly float stiffness;
        public readonly AnimationCurve stiffnessDistrib;
        public readonly float inert;
        public readonly AnimationCurve inertDistrib;
        public readonly float radius;
        public readonly AnimationCurve radiusDistrib;
        public readonly float endLength;
        public readonly Vector3 endOffset;
        public readonly Vector3 gravity;
        public readonly Vector3 force;
        /// <summary>
        /// Each entry adds one collider on a bone of the whole model.
        /// </summary>
        public readonly List<DynamicBoneColliderData> colliders;
        /// <summary>
        /// Bone names inside the piece that the DynamicBone leaves out.
        /// </summary>
        public readonly List<string> exclusions;

        public DynamicBoneData(string rootBoneName, float damping, AnimationCurve dampingDistrib, float elasticity, AnimationCurve elasticityDistrib,
            float stiffness, AnimationCurve stiffnessDistrib, float inert, AnimationCurve inertDistrib, float radius, AnimationCurve radiusDistrib,
            float endLength, Vector3 endOffset, Vector3 gravity, Vector3 force, List<DynamicBoneColliderData> colliders, List<string> exclusions)
        {
            this.rootBoneName = rootBoneName;
            this.damping = damping;
            this.dampingDistrib = dampingDistrib;
            this.elasticity = elasticity;
            this.elasticityDistrib = elasticityDistrib;
            this.stiffness = stiffness;
            this.stiffnessDistrib = stiffnessDistrib;
            this.inert = inert;
            this.inertDistrib = inertDistrib;
            this.radius = radius;
            this.radiusDistrib = radiusDistrib;
            this.endLength = endLength;
            this.endOffset = endOffset;
            this.gravity = gravity;
            this.force = force;
            this.colliders = colliders;
            this.exclusions = exclusions;
        }
    }

    /// <summary>
    /// A DynamicBoneCollider to put on the model's bone of that name.
    /// </summary>
    public class DynamicBoneColliderData
    {
        /// <summary>
        /// Searched in the whole model, pieces included; a name that is not found skips only this
        /// collider.
        /// </summary>
        public readonly string boneName;
        public readonly DynamicBoneCollider.Direction direction;
        public readonly Vector3 center;
        public readonly DynamicBoneCollider.Bound bound;
        public readonly float radius;
        public readonly float height;

        public DynamicBoneColliderData(string boneName, DynamicBoneCollider.Direction direction, Vector3 center, DynamicBoneCollider.Bound bound, float radius, float height)
        {
            this.boneName = boneName;
            this.direction = direction;
            this.center = center;
            this.bound = bound;
            this.radius = radius;
            this.height = height;
        }
    }
}
