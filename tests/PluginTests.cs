/*
 * Checks what the plug-in does once Game.Boot runs on a built Railgunner body. The second skin's
 * material gets the shader registered at Game.HGStandardAddress, and the skin joins both the
 * controller and BodyCatalog. Its name token resolves to "Bocchi", and applying it adds hair bones
 * with DynamicBone physics and colliders. Bodies missing a part produce a warning instead of a
 * skin. Logged captures console output so that warnings printed during Boot or ApplySkin can be
 * matched as text.
 */
using RoR2;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The plug-in's hooks are process-wide, so these tests run one after another in this one class.
public class PluginTests
{
    private const string Token = "TORVIRIX_SKIN_BOCCHISKINDEF_NAME";
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test edits its own body without
    /// affecting the others.
    /// </summary>
    private readonly GameObject body = Game.BuildRailgunnerBody();
    /// <summary>
    /// model and skinController are looked up again on every access, so they see components that a
    /// test has destroyed or replaced.
    /// </summary>
    private GameObject model => body.GetComponent<ModelLocator>().modelTransform.gameObject;
    private ModelSkinController skinController => model.GetComponent<ModelSkinController>();

    /// <summary>
    /// Swaps Console.Out for a StringWriter while action runs and returns what was written. The
    /// finally restores the previous writer even if action throws, so later output isn't left
    /// redirected.
    /// </summary>
    private static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void LoadingGivesBocchiMatTheGamesShader()
    {
        Game.Boot(body);
        var shader = (Shader)UnityEngine.AddressableAssets.Addressables.registered[Game.HGStandardAddress];
        Assert.All(skinController.skins[1].rendererInfos, info =>
        {
            Assert.Equal("bocchiMat", info.defaultMaterial.name);
            Assert.Same(shader, info.defaultMaterial.shader);
        });
    }

    [Fact]
    public void CatalogAddsBocchiToRailgunnerAndItsFieldsReachTheModel()
    {
        // The default skin and renderers are captured before Boot so the test can check that the
        // new skin's base and renderers are these same objects. Passing true includes inactive
        // renderers.
        SkinDef defaultSkin = skinController.skins[0];
        var renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        Game.Boot(body);

        Assert.Equal(2, skinController.skins.Length);
        SkinDef bocchi = skinController.skins[1];
        Assert.Equal(("BocchiSkinDef", Token, "BocchiSkinDefIcon"), (bocchi.name, bocchi.nameToken, bocchi.icon.name));
        Assert.Same(defaultSkin, Assert.Single(bocchi.baseSkins));
        // Only renderers 2 and 3 get material entries, while mesh replacements cover every
        // renderer.
        Assert.Equal(new Renderer[] { renderers[2], renderers[3] }, bocchi.rendererInfos.Select(info => info.renderer));
        // Replacements are sorted by their index in renderers, so the comparison doesn't depend on
        // the order the skin lists them.
        Assert.Equal(renderers, bocchi.meshReplacements.Select(replacement => (SkinnedMeshRenderer)replacement.renderer).OrderBy(renderer => Array.IndexOf(renderers, renderer)));
        Assert.Same(skinController.skins, BodyCatalog.skins[0]);

        // Applying skin 1 sets renderer 3's material and mesh, leaves renderer 4's mesh as it was,
        // and clears renderer 0's mesh to null.
        skinController.ApplySkin(1);
        Assert.Equal(("bocchiMat", "bocchiHead"), (renderers[3].material.name, renderers[3].sharedMesh.name));
        Assert.Equal("mdlRailgunProto", renderers[4].sharedMesh.name);
        Assert.Null(renderers[0].sharedMesh);
    }

    [Theory]
    [InlineData("body", "because \"RailgunnerBody\" doesn't exist")]
    [InlineData("ModelLocator", "doesn't have \"ModelLocator\" component")]
    [InlineData("ModelSkinController", "doesn't have \"ModelSkinController\" component")]
    [InlineData("skins", "Field causing issue: Base Skins")]
    public void CatalogWarnsAndAddsNoSkinWhenTheBodyLacksAPart(string missing, string warning)
    {
        // Taken before the switch because the ModelSkinController case destroys it, and the last
        // assertion still reads its skins.
        ModelSkinController controller = skinController;
        switch (missing)
        {
            case "body": body.name = "CommandoBody"; break;
            case "ModelLocator": UnityEngine.Object.Destroy(body.GetComponent<ModelLocator>()); break;
            case "ModelSkinController": UnityEngine.Object.Destroy(controller); break;
            // With no skins there is no default skin to use as a base, which the expected warning
            // reports as Base Skins.
            case "skins": controller.skins = Array.Empty<SkinDef>(); break;
        }
        // For each missing part, Boot must log the warning rather than throw.
        string log = Logged(() => Game.Boot(body));

        Assert.Contains("[Warning:BocchiSkin] Failed to add \"BocchiSkinDef\" skin", log);
        Assert.Contains(warning, log);
        Assert.DoesNotContain(controller.skins, skin => skin.name == "BocchiSkinDef");
    }

    [Fact]
    public void SkinNameReadsBocchiAfterEveryLoad()
    {
        Game.Boot(body);
        var language = new Language();
        language.LoadStrings();
        Assert.Equal("Bocchi", language.GetLocalizedStringByToken(Token));
        // Overwriting the token and then reloading shows that the value is set again on every
        // LoadStrings call, not only the first.
        language.SetStringByToken(Token, "stale");
        language.LoadStrings();
        Assert.Equal("Bocchi", language.GetLocalizedStringByToken(Token));
    }

    [Fact]
    public void BocchiPutsTheHairOnOnceAndAnotherSkinTakesItOff()
    {
        Game.Boot(body);
        Transform head = Game.FindBone(model, "head");
        skinController.ApplySkin(1);
        // A second apply must not duplicate the hair: head still ends with exactly thirteen
        // children.
        skinController.ApplySkin(1);

        Transform[] pieces = head.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "髪_前a", "髪_前b", "髪_前c", "髪_前e", "髪_前d", "sidehair", "髪横L1", "髪横R1", "髪後cL1", "髪後a1", "髪後bL1", "髪後bR1", "髪後cR1" }, pieces.Select(piece => piece.name));
        DynamicBone front = pieces[0].GetComponent<DynamicBone>();
        Assert.Same(pieces[0], front.m_Root);
        Assert.Equal((0.1f, 0.1f, 0.1f, 0f, 0f, 0f, new Vector3(0f, 0f, 0f)), (front.m_Damping, front.m_Elasticity, front.m_Stiffness, front.m_Inert, front.m_Radius, front.m_EndLength, front.m_Force));
        DynamicBoneCollider headCollider = Assert.Single(front.m_Colliders);
        Assert.Same(head, headCollider.transform);
        Assert.Equal((DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f), DynamicBoneCollider.Bound.Outside, 0.13f, 0f), (headCollider.m_Direction, headCollider.m_Center, headCollider.m_Bound, headCollider.m_Radius, headCollider.m_Height));
        // The tenth child is the piece whose physics and chest collider are checked, unlike the
        // front piece, which collides with the head.
        DynamicBone back = pieces[9].GetComponent<DynamicBone>();
        Assert.Same(pieces[9], back.m_Root);
        Assert.Equal((0.4f, 0.1f, 0.5f, 0.2f, new Vector3(0f, 0f, 0f), new Vector3(0f, -0.005f, 0f)), (back.m_Damping, back.m_Elasticity, back.m_Stiffness, back.m_Inert, back.m_Gravity, back.m_Force));
        DynamicBoneCollider chestCollider = Assert.Single(back.m_Colliders);
        Assert.Equal(("chest", DynamicBoneCollider.Direction.X, new Vector3(0.07f, 0f, 0.53f), 0.65f), (chestCollider.name, chestCollider.m_Direction, chestCollider.m_Center, chestCollider.m_Radius));
        // In the last test, where no bone is named chest, only 7 colliders remain, all named head.
        Assert.Equal(12, model.GetComponentsInChildren<DynamicBoneCollider>(true).Length);

        // Switching back to the default skin must remove every hair child and every collider.
        skinController.ApplySkin(0);
        Assert.Equal(0, head.childCount);
        Assert.Empty(model.GetComponentsInChildren<DynamicBoneCollider>(true));
    }

    [Fact]
    public void WithoutAChestBoneTheBackCollidersAreSkippedWithAWarning()
    {
        // Renaming the bone makes the lookup for "chest" fail, while the hair still attaches to
        // head.
        Game.FindBone(model, "chest").name = "spine";
        Game.Boot(body);
        string log = Logged(() => skinController.ApplySkin(1));

        Assert.Contains("[Warning:BocchiSkin] Skipped \"chest\"", log);
        Assert.Equal(13, Game.FindBone(model, "head").childCount);
        Assert.All(model.GetComponentsInChildren<DynamicBoneCollider>(true), collider => Assert.Equal("head", collider.name));
        Assert.Equal(7, model.GetComponentsInChildren<DynamicBoneCollider>(true).Length);
    }
}
