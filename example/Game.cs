using BocchiSkin;
using RoR2;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: the game's world, and the plug-in loaded into it as BepInEx and Unity load it.
/// </summary>
public static class Game
{
    public const string HGStandardAddress = "RoR2/Base/Shaders/HGStandard.shader";

    // RailgunnerBody, whose model holds 22 renderers, the bones ROOT > base > chest > head and a skin
    // controller with the default skin.
    public static GameObject BuildRailgunnerBody()
    {
        var body = new GameObject("RailgunnerBody");
        var model = new GameObject("mdlRailGunner");
        model.transform.parent = body.transform;
        body.AddComponent<ModelLocator>().modelTransform = model.transform;

        var defaultMaterial = new Material { name = "matRailGunner" };
        var rendererInfos = new CharacterModel.RendererInfo[22];
        var meshReplacements = new SkinDef.MeshReplacement[22];
        for (int i = 0; i < 22; i++)
        {
            var part = new GameObject($"mdlRailGunnerPart{i}");
            part.transform.parent = model.transform;
            var renderer = part.AddComponent<SkinnedMeshRenderer>();
            rendererInfos[i] = new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = defaultMaterial };
            meshReplacements[i] = new SkinDef.MeshReplacement { renderer = renderer, mesh = new Mesh { name = $"meshRailGunnerPart{i}" } };
        }
        Transform bone = model.transform;
        foreach (string boneName in new[] { "ROOT", "base", "chest", "head" })
        {
            var child = new GameObject(boneName);
            child.transform.parent = bone;
            bone = child.transform;
        }
        // Like a loaded asset: its fields are set first, and it is baked at its first Apply.
        var defaultSkin = new SkinDef { name = "skinRailGunnerDefault", nameToken = "RAILGUNNER_DEFAULT_SKIN_NAME", rootObject = model, rendererInfos = rendererInfos, meshReplacements = meshReplacements };
        model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
        defaultSkin.Apply(model);
        return body;
    }

    // A new game: the shader under its address, the bodies in the catalog, the plug-in started, then the
    // catalog made available.
    public static void Boot(params GameObject[] bodyPrefabs)
    {
        UnityEngine.AddressableAssets.Addressables.registered[HGStandardAddress] = new Shader { name = "HGStandard" };
        BodyCatalog.availability = default;
        BodyCatalog.SetBodyPrefabs(bodyPrefabs);
        var plugin = new GameObject("BepInEx_Manager").AddComponent<BocchiSkinPlugin>();
        typeof(BocchiSkinPlugin).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
        BodyCatalog.availability.MakeAvailable();
    }

    public static Transform FindBone(GameObject model, string boneName) =>
        System.Array.Find(model.GetComponentsInChildren<Transform>(true), transform => transform.name == boneName);
}
