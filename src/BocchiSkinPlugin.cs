/*
 * Adds one extra skin to the game's RailgunnerBody character from an asset bundle embedded in the
 * assembly, and hands the skin's hair pieces to a shared dynamic-skin manager. Start does the
 * following in order: installs a detour on SkinDef.Apply, loads the bundle, hooks language loading
 * to define the skin's name token, moves a bundle material onto the game's shader, and builds the
 * hair modifications, which need the loaded bundle. Once the body catalog is available,
 * BodyCatalogInit subscribes the extension's handler and builds the SkinDef while SkinDef.Awake is
 * suppressed. It then appends the skin and raises an event that registers it with the manager.
 */
using BepInEx;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;
using MonoMod.RuntimeDetour;
using RoR2;

namespace BocchiSkin
{
    //This attribute is required, and lists metadata for your plugin.
    [BepInPlugin("com.Torvirix.BocchiSkin", "BocchiSkin", "1.0.0")]

    //BepInEx searches for all classes inheriting from BaseUnityPlugin to initialize on startup.
    public class BocchiSkinPlugin : BaseUnityPlugin
    {
        //========================================================================================//
        //========================================= Access =======================================//
        //========================================================================================//
        internal static BocchiSkinPlugin Instance { get; private set; }
        /// <summary>
        /// Yields null until Start has assigned Instance, so anything that logs through it, such as
        /// the skin builder, must run after Start.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

        /// <summary>
        /// Static, so it exists before Start; Start and the body-catalog callback route their
        /// before and after steps to this single instance.
        /// </summary>
        private static DynamicSkinExtension _DynamicSkinExtension = new DynamicSkinExtension();
        /// <summary>
        /// The one manager shared with the nested extension: it receives the SkinDef.Apply detour,
        /// the hair modifications and the new SkinDef, so all three must reach this same object.
        /// </summary>
        private static RuneFoxMods.DynamicSkins.DynamicSkinManager _DynamicSkinManager = new RuneFoxMods.DynamicSkins.DynamicSkinManager();

        //========================================================================================//
        //========================================= Startup ======================================//
        //========================================================================================//
        void Start()
        {
            //First we make sure that the plugin is accessible by other classes
            Instance = this;
            // Runs before the bundle is loaded, so the steps it triggers cannot use assetBundle;
            // it installs the SkinDef.Apply detour ahead of everything else.
            BeforeStart();

            // The resource name is the assembly's namespace followed by the embedded file name;
            // GetManifestResourceStream returns null if no resource has that name.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BocchiSkin.fzzybocchiskin"))
            {
                // Every later use of assetBundle, in ReplaceShaders, the skin builder and
                // InitializeModifications, depends on this assignment happening first.
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // CallWhenAvailable runs BodyCatalogInit once the body catalog is ready, or right away
            // if it already is; body prefabs and skins can only be looked up from then on.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Hooks Language.LoadStrings through MonoMod so LanguageLoadStrings wraps each call;
            // the cast gives the (orig, self) delegate shape the hook expects.
            MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Add(typeof(RoR2.Language).GetMethod(nameof(RoR2.Language.LoadStrings)), (Action<Action<RoR2.Language>, RoR2.Language>)LanguageLoadStrings);

            // Must follow the bundle load, since it reads a material from assetBundle.
            ReplaceShaders();

            // Runs last because building the modifications passes assetBundle, which is set above.
            AfterStart();
        }

        /// <summary>
        /// Adds the extension's BeforeStart to a static multicast delegate and invokes it; the
        /// null-conditional invoke does nothing if the delegate is empty.
        /// </summary>
        private void BeforeStart()
        {
            BeforeStartDelegate += new VoidDelegate(_DynamicSkinExtension.BeforeStart);
            BeforeStartDelegate?.Invoke();
        }

        /// <summary>
        /// Same pattern as BeforeStart, for the steps that need the loaded bundle.
        /// </summary>
        private void AfterStart()
        {
            AfterStartDelegate += new VoidDelegate(_DynamicSkinExtension.AfterStart);
            AfterStartDelegate?.Invoke();
        }

        /// <summary>
        /// Parameterless callback type used by the four before and after points below.
        /// </summary>
        public delegate void VoidDelegate();

        /// <summary>
        /// Each static delegate holds the extension callbacks for one point: before Start's work,
        /// after it, before the body-catalog work and after it.
        /// </summary>
        private static VoidDelegate BeforeStartDelegate;
        private static VoidDelegate AfterStartDelegate;
        private static VoidDelegate BeforeBodyCatalogDelegate;
        private static VoidDelegate AfterBodyCatalogDelegate;

        /// <summary>
        /// Set in Start and read afterwards by the shader swap, the skin construction and the
        /// modification setup.
        /// </summary>
        private static AssetBundle assetBundle;

        /// <summary>
        /// Runs at the start of BodyCatalogInit, so the extension subscribes to the skin-added
        /// event before the skin is built and the event is raised.
        /// </summary>
        private static void BeforeBodyCatalogInit()
        {
            BeforeBodyCatalogDelegate += new VoidDelegate(_DynamicSkinExtension.BeforeBodyCatalogInit);
            BeforeBodyCatalogDelegate?.Invoke();
        }

        /// <summary>
        /// Runs after the Awake hook has been removed; the extension's AfterBodyCatalogInit returns
        /// without doing anything.
        /// </summary>
        private static void AfterBodyCatalogInit()
        {
            AfterBodyCatalogDelegate += new VoidDelegate(_DynamicSkinExtension.AfterBodyCatalogInit);
            AfterBodyCatalogDelegate?.Invoke();
        }

        //===================================================================================================//
        //========================================= Change Shaders ==========================================//
        //===================================================================================================//
        static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Lists the bundle materials that should render with the game's HGStandard shader instead
        /// of the shader stored in the bundle.
        /// </summary>
        private static void ReplaceShaders()
        {
            LoadMaterialsWithReplacedShader(
                shaderPath: "RoR2/Base/Shaders/HGStandard.shader",
                materialPaths: new string[]
                {
                "Assets/bocchiMat.mat"
                });
        }

        /// <summary>
        /// Loads the shader once from Addressables, then for each path loads the bundle material,
        /// assigns that shader and keeps the material in materialsWithRoRShader. With the single
        /// path passed above, one material is changed and stored.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion blocks until the asynchronous Addressables load finishes, so the
            // shader is ready before the loop assigns it.
            var shader = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (string materialPath in materialPaths)
            {
                // LoadAsset yields null for a path the bundle does not contain, and setting the
                // shader on it would then throw out of Start.
                Material mat = assetBundle.LoadAsset<Material>(materialPath);
                mat.shader = shader;
                // The static list keeps a reference to each changed material for the plugin's
                // lifetime.
                materialsWithRoRShader.Add(mat);
            }
        }

        //=======================================================================================================//
        //========================================= Language Overrides ==========================================//
        //=======================================================================================================//
        private static void LanguageLoadStrings(Action<RoR2.Language> orig, RoR2.Language self)
        {
            // The original loader runs first and the token is set afterwards, so the added name is
            // applied on top of the language's loaded strings each time LoadStrings runs.
            orig.Invoke(self);
            // The same token is used as skin.nameToken and as the key for every modification,
            // which ties the display name, the SkinDef and the dynamic-skin entries together.
            self.SetStringByToken("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", "Bocchi");
        }

        //==============================================================================================================//
        //========================================= Gets Called After Body Catalog =====================================//
        //==============================================================================================================//
        private static void Nothing(Action<RoR2.SkinDef> orig, RoR2.SkinDef self)
        {
            // Returning without calling orig means no SkinDef runs the body of Awake while this
            // hook is installed.
            return;
        }

        /// <summary>
        /// Called once the body catalog is available. The order matters: the extension subscribes
        /// first, Awake is suppressed while the new SkinDef is created and filled, and the hook is
        /// removed before the after step.
        /// </summary>
        private static void BodyCatalogInit()
        {
            BeforeBodyCatalogInit();

            // Awake is non-public, hence the binding flags; the same MethodInfo is reused to
            // remove the hook.
            MethodInfo skinDefawake = typeof(RoR2.SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            // ScriptableObject.CreateInstance runs Awake immediately, so this hook keeps Awake
            // from running on the new SkinDef while its fields are still empty.
            MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Add(skinDefawake, (Action<Action<RoR2.SkinDef>, RoR2.SkinDef>)Nothing);

            //Skins
            AddRailgunnerBodyBocchiSkinDefSkin();

            // Removed once the skin is added, so SkinDefs created later run Awake normally. The
            // skin method catches its own exceptions, so control reaches this removal even when
            // adding the skin fails. A fresh delegate to the same static method compares equal,
            // which lets Remove match the one added above.
            MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Remove(skinDefawake, (Action<Action<RoR2.SkinDef>, RoR2.SkinDef>)Nothing);
            AfterBodyCatalogInit();
        }

        //========================================= Events ==================================================//
        private static event EventHandler<SkinAddedArgs> RailgunnerBodyBocchiSkinDefSkinAddedEvent;
        /// <summary>
        /// Wraps the skin and body prefab in SkinAddedArgs with the plugin instance as sender; the
        /// handler attached in BeforeBodyCatalogInit forwards the skin to the manager.
        /// </summary>
        private static void RailgunnerBodyBocchiSkinDefSkinAdded(RoR2.SkinDef skinDef, GameObject bodyPrefab)
        {
            // The event is invoked directly, so this relies on BeforeBodyCatalogInit having added
            // a subscriber earlier in BodyCatalogInit.
            RailgunnerBodyBocchiSkinDefSkinAddedEvent(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
        }

        //========================================= Skins ==================================================//
        private static void AddRailgunnerBodyBocchiSkinDefSkin()
        {
            //---- Find Body ----
            const string bodyName = "RailgunnerBody";
            // Builds a SkinDef for RailgunnerBody from bundle assets and appends it to that body's
            // skin list. A missing prefab, ModelLocator or ModelSkinController logs a warning and
            // returns without changes. A failure while setting a field is reported with the label
            // of the failing step.
            const string newSkinName = "BocchiSkinDef";
            try
            {
                // FindBodyPrefab needs the body catalog, which is why this runs from the
                // CallWhenAvailable callback.
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{newSkinName}\" skin because \"{bodyName}\" doesn't exist");
                    return;
                }
                // The ModelLocator leads to the model object that carries the skin controller and
                // the renderers used below.
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{newSkinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject modelTransform = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = modelTransform ? modelTransform.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{newSkinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                // includeInactive is true, so hidden renderers are counted too. The indices used
                // below depend on the order of this array, and because the highest index used is
                // 21, the model needs at least 22 renderers.
                Renderer[] renderers = modelTransform.GetComponentsInChildren<Renderer>(true);
                //---- Create Skin ----
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                // Each field is set inside TryCatchThrow so a failure is wrapped in a
                // FieldException named after that step, for example "Icon" if the sprite load
                // throws.
                TryCatchThrow("Icon", () =>
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\BocchiSkin\\Icons\\BocchiSkinDefIcon.png");
                });
                skin.name = newSkinName;
                skin.nameToken = "TORVIRIX_SKIN_BOCCHISKINDEF_NAME";
                // rootObject is the model object found above, the same one whose renderers are
                // indexed below.
                skin.rootObject = modelTransform;

                // Uses the body's first existing skin as the base; if the skin list is empty, the
                // index throws and the log names "Base Skins".
                TryCatchThrow("Base Skins", () =>
                {
                    skin.baseSkins = new SkinDef[]
                    {
                    skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", () =>
                {

                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", () =>
                {
                    // Empty arrays rather than null give later readers zero entries to iterate;
                    // the minion and projectile ghost replacements below follow the same rule.
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", () =>
                {
                    // Both entries use the same bundle material with shadows on and overlays
                    // allowed. They target renderers 2 and 3, the same two that get new meshes
                    // first below. With only three renderers, renderers[3] throws and the log
                    // names "Renderer Infos".
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/bocchiMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/bocchiMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    };
                });

                TryCatchThrow("Mesh Replacements", () =>
                {
                    // The first, second and fifth entries give renderers 2, 3 and 4 meshes from
                    // the bundle, and every other entry pairs a renderer with a null mesh. Indices
                    // 0 through 21 each appear once, 22 entries in all, with 21 placed between 5
                    // and 6.
                    skin.meshReplacements = new SkinDef.MeshReplacement[] { new SkinDef.MeshReplacement
                    {
                        // A mesh path the bundle lacks gives a null mesh here without throwing, so
                        // a wrong path does not show up under "Mesh Replacements" in the log.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\BocchiSkin\\Meshes\\bocchiBase.mesh"),
                        renderer = renderers[2]
                    },
    new SkinDef.MeshReplacement
    {
        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\BocchiSkin\\Meshes\\bocchiHead.mesh"),
        renderer = renderers[3]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[1]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[0]
    },
    new SkinDef.MeshReplacement
    {
        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\BocchiSkin\\Meshes\\mdlRailgunProto.mesh"),
        renderer = renderers[4]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[5]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[21]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[6]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[7]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[8]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[9]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[10]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[11]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[12]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[13]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[14]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[15]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[16]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[17]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[18]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[19]
    },
    new SkinDef.MeshReplacement
    {
        mesh = null,
        renderer = renderers[20]
    },
    };
                });
                // Leaves the skin with no minion skin replacements.
                TryCatchThrow("Minion Skin Replacements", () =>
                {
                    skin.minionSkinReplacements = Array.Empty<RoR2.SkinDef.MinionSkinReplacement>();
                });
                // Leaves the skin with no projectile ghost replacements.
                TryCatchThrow("Projectile Ghost Replacements", () =>
                {
                    skin.projectileGhostReplacements = Array.Empty<RoR2.SkinDef.ProjectileGhostReplacement>();
                });
                //---- Add Skin ----
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize allocates a larger copy, so a list of 3 skins becomes a new array
                // of 4 and the new skin lands at index 3.
                skinController.skins[skinController.skins.Length - 1] = skin;
                // Because Resize made a new array, the catalog's entry for this body still points
                // at the old one; writing the resized array back keeps BodyCatalog.skins and the
                // controller in step.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
                //---- Send Event Around Saying We Just Added A Skin ----
                RailgunnerBodyBocchiSkinDefSkinAdded(skin, bodyPrefab);

            }
            catch (FieldException e)
            {
                // The FieldException message is the step label given to TryCatchThrow, and its
                // inner exception holds the error that was thrown inside that step.
                InstanceLogger.LogWarning($"Failed to add \"{newSkinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                // Any other exception, such as one from the lookups or from raising the event, is
                // logged whole; the skin is only appended if nothing threw before Array.Resize.
                InstanceLogger.LogWarning($"Failed to add \"{newSkinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Runs the action and rethrows any exception wrapped in a FieldException whose message is
        /// the given label, with the original kept as the inner exception. A null action does
        /// nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)// Used For Debugging To Find Which Field Is Causing The Error
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                throw new FieldException(message, e);
            }
        }


        /// <summary>
        /// Private, so only this plugin's catch block tells it apart from other exceptions.
        /// </summary>
        private class FieldException : Exception
        {
            public FieldException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        //========================================= Event Args ==================================================//
        public class SkinAddedArgs : EventArgs
        {
            /// <summary>
            /// Both properties are read-only and set once by the constructor.
            /// </summary>
            public SkinDef skinDef { get; }
            public GameObject bodyPrefab { get; }
            public SkinAddedArgs(SkinDef newSkinDef, GameObject newGameObject)
            {
                skinDef = newSkinDef;
                bodyPrefab = newGameObject;
            }
        }
        /// <summary>
        /// Holds the thirteen hair modifications and connects the plugin's before and after points
        /// to the shared dynamic-skin manager.
        /// </summary>
        public class DynamicSkinExtension
        {
            /// <summary>
            /// Each field is created in InitializeModifications, given bone data in
            /// InitializeDynamicBones and registered in AddModificationsToList, in that order.
            /// </summary>
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDefsidehairModification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪_前aModification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪_前bModification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪_前cModification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪_前dModification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪_前eModification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪後a1Modification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪後bL1Modification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪後bR1Modification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪後cL1Modification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪後cR1Modification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪横L1Modification;
            RuneFoxMods.DynamicSkins.Modification BocchiSkinDef髪横R1Modification;

            internal void BeforeStart()
            {
                // Gives the manager the plugin's logger; Instance is already set because Start
                // assigns it before calling BeforeStart.
                _DynamicSkinManager.InstanceLogger = Instance.Logger;
                // Detours SkinDef.Apply through a MonoMod Hook so each skin application passes
                // through the manager's SkinDefApply.
                new Hook(typeof(RoR2.SkinDef).GetMethod(nameof(RoR2.SkinDef.Apply)), (Action<Action<RoR2.SkinDef, UnityEngine.GameObject>, RoR2.SkinDef, GameObject>)_DynamicSkinManager.SkinDefApply).Apply();
            }
            internal void AfterStart()
            {
                // Creates the modification objects that the next two calls write into and
                // register.
                InitializeModifications();
                // Writes into the objects created just above; if it ran before them, each field
                // would still be null.
                InitializeDynamicBones();
                AddModificationsToList();
            }

            /// <summary>
            /// Attaches onSkinAdded before BodyCatalogInit builds the skin, so the event raised
            /// there reaches the manager.
            /// </summary>
            internal void BeforeBodyCatalogInit()
            {
                RailgunnerBodyBocchiSkinDefSkinAddedEvent += onSkinAdded;
                return;
            }
            internal void AfterBodyCatalogInit()
            {
                return;
            }

            private void InitializeModifications()
            {
                // Each modification takes a prefab file name, "head", the body name, the skin's
                // name token, a number, a flag and the loaded bundle. The same number is passed
                // again when the modification is registered, for example 37 for sidehair.
                BocchiSkinDefsidehairModification = new RuneFoxMods.DynamicSkins.Modification("sidehair.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 37, true, assetBundle);
                BocchiSkinDef髪_前aModification = new RuneFoxMods.DynamicSkins.Modification("髪_前a.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 32, true, assetBundle);
                BocchiSkinDef髪_前bModification = new RuneFoxMods.DynamicSkins.Modification("髪_前b.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 33, true, assetBundle);
                BocchiSkinDef髪_前cModification = new RuneFoxMods.DynamicSkins.Modification("髪_前c.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 34, true, assetBundle);
                BocchiSkinDef髪_前dModification = new RuneFoxMods.DynamicSkins.Modification("髪_前d.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 36, true, assetBundle);
                BocchiSkinDef髪_前eModification = new RuneFoxMods.DynamicSkins.Modification("髪_前e.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 35, true, assetBundle);
                BocchiSkinDef髪後a1Modification = new RuneFoxMods.DynamicSkins.Modification("髪後a1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 62, true, assetBundle);
                BocchiSkinDef髪後bL1Modification = new RuneFoxMods.DynamicSkins.Modification("髪後bL1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 82, true, assetBundle);
                BocchiSkinDef髪後bR1Modification = new RuneFoxMods.DynamicSkins.Modification("髪後bR1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 102, true, assetBundle);
                BocchiSkinDef髪後cL1Modification = new RuneFoxMods.DynamicSkins.Modification("髪後cL1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 42, true, assetBundle);
                BocchiSkinDef髪後cR1Modification = new RuneFoxMods.DynamicSkins.Modification("髪後cR1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 122, true, assetBundle);
                BocchiSkinDef髪横L1Modification = new RuneFoxMods.DynamicSkins.Modification("髪横L1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 38, true, assetBundle);
                BocchiSkinDef髪横R1Modification = new RuneFoxMods.DynamicSkins.Modification("髪横R1.prefab", "head", "RailgunnerBody", "TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 40, true, assetBundle);
                return;
            }
            private void InitializeDynamicBones()
            {
                // Each call names the same piece as its prefab, without the ".prefab" suffix.
                // sidehair gets an empty collider list, unlike every other entry.
                BocchiSkinDefsidehairModification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("sidehair", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { }, new System.Collections.Generic.List<string> { });
                // Same values as sidehair apart from a single collider on "head" offset 0.07 along
                // Y; the other 髪_前 entries and both 髪横 entries repeat this exact setup.
                BocchiSkinDef髪_前aModification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪_前a", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪_前bModification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪_前b", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪_前cModification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪_前c", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪_前dModification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪_前d", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪_前eModification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪_前e", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                // The 髪後 entries differ from the others in their first, third and fourth numbers
                // (0.4, 0.5, 0.2 instead of 0.1, 0.1, 0.0) and in a third vector of (0, -0.005,
                // 0). They also use a collider on "chest" instead of "head".
                BocchiSkinDef髪後a1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪後a1", 0.4f, null, 0.1f, null, 0.5f, null, 0.2f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, -0.005f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.X, new Vector3(0.07f, 0f, 0.53f), DynamicBoneCollider.Bound.Outside, 0.65f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪後bL1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪後bL1", 0.4f, null, 0.1f, null, 0.5f, null, 0.2f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, -0.005f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.X, new Vector3(0.07f, 0f, 0.53f), DynamicBoneCollider.Bound.Outside, 0.65f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪後bR1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪後bR1", 0.4f, null, 0.1f, null, 0.5f, null, 0.2f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, -0.005f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.X, new Vector3(0.07f, 0f, 0.53f), DynamicBoneCollider.Bound.Outside, 0.65f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪後cL1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪後cL1", 0.4f, null, 0.1f, null, 0.5f, null, 0.2f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, -0.005f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.X, new Vector3(0.07f, 0f, 0.53f), DynamicBoneCollider.Bound.Outside, 0.65f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪後cR1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪後cR1", 0.4f, null, 0.1f, null, 0.5f, null, 0.2f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, -0.005f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.X, new Vector3(0.07f, 0f, 0.53f), DynamicBoneCollider.Bound.Outside, 0.65f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪横L1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪横L1", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                BocchiSkinDef髪横R1Modification.dynamicBoneData = new RuneFoxMods.DynamicSkins.DynamicBoneData("髪横R1", 0.1f, null, 0.1f, null, 0.1f, null, 0.0f, null, 0f, null, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new System.Collections.Generic.List<RuneFoxMods.DynamicSkins.DynamicBoneColliderData> { new RuneFoxMods.DynamicSkins.DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y, new Vector3(0f, 0.07f, 0f),DynamicBoneCollider.Bound.Outside, 0.13f, 0f) }, new System.Collections.Generic.List<string> { });
                return;
            }
            /// <summary>
            /// Registers each modification with the manager under the skin's name token and the
            /// same number given to its constructor.
            /// </summary>
            private void AddModificationsToList()
            {
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 37, BocchiSkinDefsidehairModification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 32, BocchiSkinDef髪_前aModification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 33, BocchiSkinDef髪_前bModification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 34, BocchiSkinDef髪_前cModification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 36, BocchiSkinDef髪_前dModification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 35, BocchiSkinDef髪_前eModification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 62, BocchiSkinDef髪後a1Modification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 82, BocchiSkinDef髪後bL1Modification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 102, BocchiSkinDef髪後bR1Modification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 42, BocchiSkinDef髪後cL1Modification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 122, BocchiSkinDef髪後cR1Modification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 38, BocchiSkinDef髪横L1Modification);
                _DynamicSkinManager.AddModification("TORVIRIX_SKIN_BOCCHISKINDEF_NAME", 40, BocchiSkinDef髪横R1Modification);
                return;
            }

            /// <summary>
            /// Static because it only touches the static manager; it hands the SkinDef carried by
            /// the event args to that manager.
            /// </summary>
            private static void onSkinAdded(object sender, SkinAddedArgs e)
            {
                _DynamicSkinManager.AddSkinDef(e.skinDef);
            }
        }
    }
}
