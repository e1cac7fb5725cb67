// Stand-in for the game's world, shared by the start and the tests: a client alone on a server, the
// player prefab, and ZNetScene's prefabs outside any scene: the Draugr and its idle sound.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class World
{
    private static readonly int s_skinColorId = Shader.PropertyToID("_SkinColor");

    // The game itself: network, prefabs and console. The player comes with SpawnPlayer, after the mods load.
    public static void Start()
    {
        var main = new GameObject("_GameMain");
        var net = main.AddComponent<ZNet>();
        net.m_players.Add(new ZNet.PlayerInfo { m_name = "Offliner" });
        var scene = main.AddComponent<ZNetScene>();
        main.AddComponent<Console>();
        var idleSound = Prefab("sfx_draugr_idle");
        scene.m_prefabs.AddRange(new[] { PlayerPrefab(), DraugrPrefab(idleSound), idleSound });
    }

    public static Player SpawnPlayer()
    {
        var player = Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), null, false);
        player.transform.position = new Vector3(10f, 30f, -5f);
        return Player.m_localPlayer = player.GetComponent<Player>();
    }

    /// <summary>
    /// Unity's GameObject has no m_asset member; this stub uses it to mark the prefabs built here.
    /// </summary>
    private static GameObject Prefab(string name) => new GameObject(name) { m_asset = true };

    private static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    // Each chain, such as "Hips Spine Head", hangs every bone under the one before it; the first is already built.
    private static Dictionary<string, Transform> Skeleton(Transform root, params string[] chains)
    {
        var bones = new Dictionary<string, Transform> { [root.name] = root };
        foreach (var names in chains.Select(chain => chain.Split(' ')))
        {
            for (int i = 1; i < names.Length; i++)
            {
                float side = names[i].StartsWith("Left") ? -0.2f : names[i].StartsWith("Right") ? 0.2f : 0f;
                bones[names[i]] = Child(bones[names[i - 1]], names[i], new Vector3(side, 0.15f, 0f)).transform;
            }
        }
        return bones;
    }

    private static SkinnedMeshRenderer Body(Transform visual, string name, Transform rootBone, Transform[] bones, Color skin)
    {
        var body = Child(visual, name, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        body.sharedMesh = new Mesh { name = name };
        body.rootBone = rootBone;
        body.bones = bones;
        // Unity's Shader has no public constructor, since shaders come from Shader.Find, and Unity
        // builds a Material from a shader or another material; this stub creates both empty and
        // named.
        var material = new Material { name = name, shader = new Shader { name = "Custom/Creature" } };
        material.color = new Color(1f, 1f, 1f);
        material.SetColor(s_skinColorId, skin);
        body.sharedMaterial = material;
        return body;
    }

    private static GameObject PlayerPrefab()
    {
        var player = Prefab("Player");
        // Standing on a slope, so that the player's up is not the world's.
        player.transform.localRotation = Quaternion.AngleAxis(20f, new Vector3(0f, 0f, 1f));
        player.AddComponent<ZNetView>();
        player.AddComponent<Player>();
        var equipment = player.AddComponent<VisEquipment>();
        player.AddComponent<Skills>().m_skills.Add(new Skills.SkillDef { m_skill = Skills.SkillType.Run, m_increaseStep = 1f });

        var visual = Child(player.transform, "Visual", Vector3.zero).transform;
        visual.gameObject.AddComponent<Animator>().cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        var bones = Skeleton(visual, "Visual Armature Hips Spine Spine1 Neck Head", "Spine1 LeftArm LeftHand",
            "Spine1 RightArm RightHand", "Hips LeftUpLeg LeftLeg", "Hips RightUpLeg RightLeg");
        equipment.m_isPlayer = true;
        equipment.m_skinColor = new Color(0.8f, 0.6f, 0.5f);
        equipment.m_bodyModel = Body(visual, "body", bones["Hips"], bones.Values.Skip(2).ToArray(), equipment.m_skinColor);
        equipment.m_rightItemInstance = Child(bones["RightHand"], "Club", Vector3.zero);
        equipment.m_rightItemInstance.AddComponent<MeshRenderer>();
        return player;
    }

    private static GameObject DraugrPrefab(GameObject idleSound)
    {
        var draugr = Prefab("Draugr");
        draugr.AddComponent<BaseAI>().m_idleSound.m_effectPrefabs = new[] { idleSound };

        var visual = Child(draugr.transform, "Visual", new Vector3(0f, 0.1f, 0f)).transform;
        visual.localRotation = Quaternion.AngleAxis(90f, Vector3.up);
        var bones = Skeleton(visual, "Visual Armature Hips Spine0 Spine1 Neck Head", "Spine1 LeftArm LeftHand",
            "Spine1 RightArm RightHand", "Hips LeftHip LeftLeg", "Hips RightHip RightLeg");
        var body = Body(visual, "Body", bones["Hips"], bones.Values.Skip(1).ToArray(), new Color(0.4f, 0.5f, 0.5f));
        Body(visual, "Beard", bones["Hips"], new[] { bones["Neck"], bones["Head"] }, new Color(0.3f, 0.3f, 0.3f));

        // One system under a bone, one under the visual with a nested one, one emitting from the body.
        Child(bones["Head"], "eye_glow", new Vector3(0f, 0.05f, 0.1f)).AddComponent<ParticleSystem>().m_shapeType = ParticleSystemShapeType.Sphere;
        var mist = Child(visual, "mist", new Vector3(0f, 1f, 0.3f));
        // Unity keeps the simulation space in a particle system's main module and the shape type
        // and renderer in its shape module; this stub takes them as plain ParticleSystem fields.
        mist.AddComponent<ParticleSystem>().m_simulationSpace = ParticleSystemSimulationSpace.World;
        Child(mist.transform, "mist_puffs", Vector3.zero).AddComponent<ParticleSystem>();
        var smoke = Child(draugr.transform, "body_smoke", new Vector3(0.2f, 0.5f, 0f)).AddComponent<ParticleSystem>();
        smoke.m_shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
        smoke.m_shapeRenderer = body;
        return draugr;
    }
}
