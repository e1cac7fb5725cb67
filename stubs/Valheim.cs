// Stand-in for Valheim's game assembly: a plain replacement holding the members that Offliner calls and
// patches (characters, skills, equipment visuals, the network view, the console) and what the start needs
// to play the game's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Gives Valheim's characters, skills, equipment visuals, networking and console just enough
/// behaviour to run on one machine. Character, Humanoid and Player chain their Awake calls: the
/// object must have a child named Visual, and its VisEquipment and Skills are read from the same
/// object. Skills builds a Skill record the first time a type listed in m_skills is raised, and it
/// ignores types that have no definition. ZNet, ZNetScene and Console each publish themselves as
/// the static instance when they wake. ZNetView reads ZNet.instance in its own Awake, so a ZNet
/// must wake first.
/// </summary>
public class Character : MonoBehaviour
{
    protected Transform m_head;
    protected GameObject m_visual;
    protected Animator m_animator;
    private float m_health = 100f;

    protected virtual void Awake()
    {
        m_visual = transform.Find("Visual").gameObject;
        m_animator = m_visual.GetComponent<Animator>();
        m_head = m_visual.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "Head");
    }

    public void SetHealth(float health) => m_health = health;

    public bool IsDead() => m_health <= 0f;
}

public class Humanoid : Character
{
    protected VisEquipment m_visEquipment;

    protected override void Awake()
    {
        base.Awake();
        m_visEquipment = GetComponent<VisEquipment>();
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private Skills m_skills;

    protected override void Awake()
    {
        base.Awake();
        m_skills = GetComponent<Skills>();
    }

    public Skills GetSkills() => m_skills;
}

public class Skills : MonoBehaviour
{
    public enum SkillType { None, Swords, Run = 102 }

    public class SkillDef
    {
        public SkillType m_skill;
        public string m_description;
        public float m_increaseStep = 1f;
        public Sprite m_icon;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;
        public float m_accumulator;

        public Skill(SkillDef info)
        {
            m_info = info;
        }

        // Adds the skill's step times the factor; at the requirement the level rises and the XP empties.
        public bool Raise(float factor)
        {
            if (m_level >= 100f)
            {
                return false;
            }
            m_accumulator += m_info.m_increaseStep * factor;
            if (m_accumulator < GetNextLevelRequirement())
            {
                return false;
            }
            m_level = Mathf.Clamp(m_level + 1f, 0f, 100f);
            m_accumulator = 0f;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetNextLevelRequirement() => (float)Math.Pow(Math.Floor(m_level + 1f), 1.5) * 0.5f + 0.5f;
    }

    public List<SkillDef> m_skills = new List<SkillDef>();
    private Dictionary<SkillType, Skill> m_skillData;

    private void Awake()
    {
        m_skillData = new Dictionary<SkillType, Skill>();
    }

    public void RaiseSkill(SkillType skillType, float factor = 1f)
    {
        GetSkill(skillType)?.Raise(factor);
    }

    public List<Skill> GetSkillList() => m_skillData.Values.ToList();

    private Skill GetSkill(SkillType skillType)
    {
        if (!m_skillData.TryGetValue(skillType, out var skill))
        {
            var def = GetSkillDef(skillType);
            if (def == null)
            {
                return null;
            }
            m_skillData[skillType] = skill = new Skill(def);
        }
        return skill;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SkillDef GetSkillDef(SkillType type) => m_skills.FirstOrDefault(def => def.m_skill == type);
}

public class VisEquipment : MonoBehaviour
{
    private static readonly int s_skinColorID = Shader.PropertyToID("_SkinColor");
    public bool m_isPlayer;
    public SkinnedMeshRenderer m_bodyModel;
    public Color m_skinColor = new Color(1f, 1f, 1f);
    internal GameObject m_rightItemInstance;
    internal GameObject m_leftItemInstance;
    internal GameObject m_rightBackItemInstance;
    internal GameObject m_leftBackItemInstance;

    private void Update()
    {
        UpdateColors();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateColors()
    {
        if (m_bodyModel != null)
        {
            m_bodyModel.materials[0].SetColor(s_skinColorID, m_skinColor);
        }
    }
}

public class BaseAI : MonoBehaviour
{
    public EffectList m_idleSound = new EffectList();
}

public class EffectList
{
    public GameObject[] m_effectPrefabs = new GameObject[0];

    // Copies each effect prefab to the position, under the parent; `extra` is handed on by the game and unused here.
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1, object extra = null)
    {
        return m_effectPrefabs.Where(prefab => prefab != null).Select(prefab =>
        {
            var effect = UnityEngine.Object.Instantiate(prefab, baseParent, false);
            effect.transform.position = basePos;
            effect.transform.rotation = baseRot;
            effect.transform.localScale = effect.transform.localScale * scale;
            return effect;
        }).ToArray();
    }
}

public class ZNet : MonoBehaviour
{
    public struct PlayerInfo
    {
        public string m_name;
    }

    public static ZNet instance;
    public bool m_isServer;
    public bool m_isAdmin;
    public List<PlayerInfo> m_players = new List<PlayerInfo>();
    private readonly long m_uid = new System.Random().NextInt64(1, long.MaxValue);

    private void Awake()
    {
        instance = this;
    }

    public long GetUID() => m_uid;
    public bool IsServer() => m_isServer;
    public List<PlayerInfo> GetPlayerList() => m_players;
    public bool LocalPlayerIsAdminOrHost() => m_isServer || m_isAdmin;
}

public class ZDO
{
    public long m_owner;
    private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

    public float GetFloat(string name, float defaultValue = 0f) => m_floats.TryGetValue(name, out var value) ? value : defaultValue;

    public void Set(string name, float value) => m_floats[name] = value;
}

public class ZNetView : MonoBehaviour
{
    public const long Everybody = 0L;
    private ZDO m_zdo;
    private Dictionary<string, Action<long>> m_functions;

    // A view spawned here gets a new ZDO owned by this machine.
    private void Awake()
    {
        m_zdo = new ZDO { m_owner = ZNet.instance.GetUID() };
        m_functions = new Dictionary<string, Action<long>>();
    }

    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => IsValid() && m_zdo.m_owner == ZNet.instance.GetUID();
    public ZDO GetZDO() => m_zdo;

    public void Register(string name, Action<long> function) => m_functions[name] = function;

    // This machine is the only peer: a call to everybody or to this machine runs its handler here.
    public void InvokeRPC(long targetID, string method, params object[] parameters)
    {
        long self = ZNet.instance.GetUID();
        // The parameters are never passed on, so a handler learns only the sender, which is this
        // machine's own ID; in Valheim, registered handlers also receive the RPC's arguments.
        if ((targetID == Everybody || targetID == self) && m_functions.TryGetValue(method, out var function))
        {
            function(self);
        }
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPrefab(string name) => m_prefabs.FirstOrDefault(prefab => prefab.name == name);
}

public class Console : MonoBehaviour
{
    public static Console instance;
    private static readonly Dictionary<string, (bool isCheat, Action<string[]> run)> s_commands = new Dictionary<string, (bool, Action<string[]>)>();
    private bool m_cheat;

    private void Awake()
    {
        instance = this;
        AddCommand("devcommands", false, args =>
        {
            m_cheat = !m_cheat;
            Print("Dev commands: " + m_cheat);
        });
    }

    public static void AddCommand(string name, bool isCheat, Action<string[]> run) => s_commands[name] = (isCheat, run);

    public void Print(string text) => System.Console.WriteLine(text);

    // Runs a typed line: the registered command named by its first word, with the other words as arguments.
    public void TryRunCommand(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        if (!s_commands.TryGetValue(words[0], out var command))
        {
            Print("Unknown command: " + words[0]);
        }
        else if (command.isCheat && !m_cheat)
        {
            Print("'" + words[0] + "' is a cheat: type devcommands first");
        }
        else
        {
            command.run(words.Skip(1).ToArray());
        }
    }
}
