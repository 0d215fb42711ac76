// La part de l'hôte : construit la scène "Main" comme le feraient le chargeur de scènes de Unity et
// l'importeur LDtk. Chaque objet naît inactif, reçoit ses composants, ses champs [SerializeField] (par
// réflexion) et ses champs LDtk, puis est activé. Le joueur part à gauche et rencontre tout en allant à droite.
using System.Collections.Generic;
using System.Reflection;
using LDtkUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

public static class MainScene
{
    public const int GroundLayer = 8;
    public static Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();
    static List<GameObject> roots = new List<GameObject>();

    public static void Load()
    {
        SceneManager.Register("Main", Build);
        SceneManager.LoadScene("Main");
    }

    static void Build()
    {
        Objects = new Dictionary<string, GameObject>();
        roots = new List<GameObject>();
        LayerMask ground = 1 << GroundLayer;

        var langues = Obj("EnemyLangues", 0f, 0f);
        langues.AddComponent<EnemyLangues>();
        var prefabs = Obj("PrefabManager", 0f, 0f);
        var explosion = Obj("ExplosionSang", 0f, 0f); // préfab vide, jamais activé
        Set(prefabs.AddComponent<PrefabManager>(), ("pref_ExplosionSang", explosion));
        langues.SetActive(true);
        prefabs.SetActive(true);

        // Le sol : de x=-5 à x=80, et un bloc de 3 cases de haut entre x=34 et x=37.
        var sol = Obj("Sol", 0f, 0f);
        sol.layer = GroundLayer;
        sol.AddComponent<Tilemap>();
        Box(sol, 37.5f, -0.5f, 85f, 1f);
        Box(sol, 35.5f, 1.5f, 3f, 3f);

        var texteMC = Obj("TexteMindControl", 0f, 0f);
        var texteMindControl = texteMC.AddComponent<TextMeshPro>();

        var joueur = Obj("Joueur", 0f, 0.81f);
        var rb = joueur.AddComponent<Rigidbody2D>();
        rb.gravityScale = 3f;
        var animator = joueur.AddComponent<Animator>();
        animator.clipLengths["Player_ledgeClimb"] = 0.5f;
        var corps = Child(joueur, "CorpsJoueur", 0f, 0f);
        corps.tag = "PlayerBody";
        Box(corps, 0f, 0f, 0.8f, 1.6f);
        var groundCheck = Box(Child(joueur, "GroundCheck", 0f, -0.85f), 0f, 0f, 0.7f, 0.1f, true);
        var fullTile = Box(Child(joueur, "FullTile", 0.5f, 0.5f), 0f, 0f, 0.2f, 0.2f, true);
        var emptyTile = Box(Child(joueur, "EmptyTile", 0.5f, 1f), 0f, 0f, 0.2f, 0.2f, true);
        Set(texteMC.AddComponent<TextMCFollow>(), ("textMCTransf", Child(joueur, "AncreTexteMC", 0f, 1.5f).transform));
        Set(joueur.AddComponent<PlayerMovement>(),
            ("movementSpeed", 6f), ("jumpForce", 12f), ("fallMultiplier", 2f), ("lowJumpMultiplier", 2f),
            ("groundMask", ground), ("groundCheckCollider2d", groundCheck),
            ("grabAudio", Child(joueur, "SonGrab", 0f, 0f).AddComponent<AudioSource>()),
            ("teleportPointAfterClimb", Child(joueur, "TeleportPoint", 0.8f, 1.65f).transform),
            ("ledgeGrabPoint", Child(joueur, "LedgeGrabPoint", 0.4f, 0.8f).transform),
            ("wormHeadPosition", Child(joueur, "WormHead", 0f, 0.5f).transform));
        Set(joueur.AddComponent<PlayerAbilities>(),
            ("dashAudio", Child(joueur, "SonDash", 0f, 0f).AddComponent<AudioSource>()), ("textMindControl", texteMindControl));
        Set(joueur.AddComponent<PlayerAnimator>(), ("animator", animator));
        Set(joueur.AddComponent<LedgeGrabBehaviour>(), ("emptyTileCol2D", emptyTile), ("fullTileCol2D", fullTile),
            ("tilePicker", Child(joueur, "TilePicker", 0.55f, 0.5f).transform), ("groundMask", ground));

        var panneau = Obj("Panneau", 6f, 1f);
        Box(panneau, 0f, 0f, 1f, 2f, true);
        Set(panneau.AddComponent<Panneau_Tips>(), ("goText", Child(panneau, "TexteTip", 0f, 2f).AddComponent<TextMeshPro>()));
        Fields(panneau, ("Tip", "Les langues te contrôlent!\nLa lumière te libère."));

        // Les langues hautes ne s'attrapent qu'en sautant : on peut passer dessous.
        Langue("Langue_PreventLeft", 10f, 3.2f, 0, "PreventLeft");
        Langue("Langue_Nothing", 14f, 1f, 0, "Nothing");
        Langue("Langue_ForceRight", 18f, 3.2f, 1, "ForceRight");
        Box(Obj("Lumiere", 22f, 1f), 0f, 0f, 1f, 2f, true).gameObject.AddComponent<Lumiere>();
        Langue("Langue_PreventRight", 26f, 3.2f, 1, "PreventRight");
        Langue("Langue_ForceLeft", 30f, 3.2f, 0, "ForceLeft");

        Box(Obj("Ronces", 42.5f, 0.25f), 0f, 0f, 1f, 0.5f, true).gameObject.AddComponent<Ronces>();
        var fleur = Obj("Fleur", 48f, 0.5f);
        Box(fleur, 0f, 0f, 1f, 1f, true);
        Set(fleur.AddComponent<Flower>(), ("anim", fleur.AddComponent<Animator>()));
        Obj("PorteSecrete", 50f, 1f).AddComponent<Deactivator>();

        foreach (var o in roots)
            if (o != explosion) o.SetActive(true);
    }

    /// <summary>Une langue : ses champs LDtk LangueGroup, EnumTypeLangue et radius.</summary>
    public static GameObject Langue(string name, float x, float y, int group, string type)
    {
        var langue = Obj(name, x, y);
        langue.AddComponent<CircleCollider2D>().isTrigger = true;
        langue.AddComponent<LineRenderer>();
        Set(langue.AddComponent<EnemyLangue>(), ("anim", langue.AddComponent<Animator>()),
            ("sr", Child(langue, name + "_Tete", 0f, 0f).AddComponent<SpriteRenderer>()));
        Fields(langue, ("LangueGroup", group), ("EnumTypeLangue", type), ("radius", 1));
        return langue;
    }

    static GameObject Obj(string name, float x, float y)
    {
        var o = new GameObject(name);
        o.SetActive(false);
        o.transform.position = new Vector3(x, y, 0f);
        roots.Add(o);
        return Objects[name] = o;
    }

    static GameObject Child(GameObject parent, string name, float x, float y)
    {
        var o = new GameObject(name);
        o.transform.parent = parent.transform;
        o.transform.localPosition = new Vector3(x, y, 0f);
        return Objects[name] = o;
    }

    static BoxCollider2D Box(GameObject o, float x, float y, float width, float height, bool trigger = false)
    {
        var box = o.AddComponent<BoxCollider2D>();
        box.offset = new Vector2(x, y);
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    // L'importeur LDtk : range les champs, puis prévient les composants qui les lisent à l'import.
    static void Fields(GameObject entity, params (string name, object value)[] values)
    {
        var fields = entity.AddComponent<LDtkFields>();
        foreach (var (name, value) in values) fields.values[name] = value;
        entity.GetComponent<ILDtkImportedFields>()?.OnLDtkImportFields(fields);
    }
}
