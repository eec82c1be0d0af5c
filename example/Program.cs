/*
 * Builds a Railgunner body, boots the game with the plug-in, and prints each skin's name through a
 * fresh Language. It then applies the skins one by one and prints two things for each. The first
 * is every renderer whose material, shader or mesh changed from the state printed before. The
 * second is each piece under the "head" bone, with its DynamicBone settings and colliders. Look
 * turns a renderer's state into a string, and the looks array keeps the last printed string for
 * each renderer, so only differences are shown.
 */
using RoR2;
using System;
using UnityEngine;

GameObject body = Game.BuildRailgunnerBody();
Game.Boot(body);
GameObject model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
var skinController = model.GetComponent<ModelSkinController>();
var language = new Language();
// A token with no string set prints as the token itself.
language.LoadStrings();

Console.WriteLine("RailgunnerBody skins:");
foreach (SkinDef skin in skinController.skins)
{
    Console.WriteLine($"  {skin.name}: \"{language.GetLocalizedStringByToken(skin.nameToken)}\"");
}
SkinnedMeshRenderer[] renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
// Snapshot of the state left by the default skin's Apply in BuildRailgunnerBody. It is compared
// index by index, because GetComponentsInChildren returns the renderers in the same order every
// time.
string[] looks = Array.ConvertAll(renderers, Look);
Transform head = Game.FindBone(model, "head");
// Counts down to index 0, so the default skin (first in the array Game builds) is applied last,
// and its output shows what the earlier skins changed being set back.
for (int skinIndex = skinController.skins.Length - 1; skinIndex >= 0; skinIndex--)
{
    skinController.ApplySkin(skinIndex);
    Console.WriteLine($"\nApplied {skinController.skins[skinIndex].name}:");
    for (int i = 0; i < renderers.Length; i++)
    {
        string look = Look(renderers[i]);
        if (look != looks[i])
        {
            Console.WriteLine($"  {renderers[i].name}: {looks[i]} -> {look}");
            looks[i] = look;
        }
    }
    // The collider count covers every DynamicBoneCollider anywhere under the model, not only those
    // listed for the pieces below.
    Console.WriteLine($"  under \"head\": {head.childCount} pieces; colliders on the model: {model.GetComponentsInChildren<DynamicBoneCollider>(true).Length}");
    foreach (Transform piece in head)
    {
        var dynamicBone = piece.GetComponent<DynamicBone>();
        Console.WriteLine($"    {piece.name}: root {dynamicBone.m_Root.name}, damping {dynamicBone.m_Damping}, elasticity {dynamicBone.m_Elasticity}, stiffness {dynamicBone.m_Stiffness}, inert {dynamicBone.m_Inert}, force {dynamicBone.m_Force}");
        foreach (DynamicBoneCollider collider in dynamicBone.m_Colliders)
        {
            Console.WriteLine($"      collider on {collider.name}: {collider.m_Direction}, center {collider.m_Center}, {collider.m_Bound}, radius {collider.m_Radius}");
        }
    }
}

// A null shader prints as "no shader" and a null mesh as "hidden".
static string Look(SkinnedMeshRenderer renderer) =>
    $"material {renderer.material.name} ({renderer.material.shader?.name ?? "no shader"}), mesh {renderer.sharedMesh?.name ?? "hidden"}";
