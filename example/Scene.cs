// Stands in for the game's scene: builds the objects that the scripts look up and sets the values
// a scene would hold. Textures and sound clips are blank placeholders that carry a name.
using System.Linq;
using RitualGame;
using UnityEngine;

public static class Scene
{
    private static readonly string[] PlayerNames = {"P1", "P2", "P3", "P4"};

    // up, right, down and left of the demon, as the stick points at Players[0..3]
    private static readonly Vector3[] PlayerPositions =
    {
        new Vector3(0f, 0f, 6f), new Vector3(6f, 0f, 0f), new Vector3(0f, 0f, -6f), new Vector3(-6f, 0f, 0f)
    };

    /// <summary>
    /// Builds the scene, each health bar before the game manager that reads it, and returns the game
    /// manager. The players named in ai are played by the computer.
    /// </summary>
    public static GameManagerBehaviour Build(params string[] ai)
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var crystal = Child(prefabs, "Crystal");
        Child(crystal, "Model").AddComponent<MeshRenderer>();
        foreach (var name in new[] {"Attack", "Heal", "Dark"})
            Child(prefabs, name).AddComponent<ProjectileBehaviour>();
        foreach (var name in new[] {"HealExplo", "HitExplo", "DeathExplo"})
            Child(prefabs, name);

        var demonObject = Figure("Demon", new Vector3(), crystal, 20);
        var body = Child(demonObject, "MonsterBody");
        for (var i = 0; i < 4; i++)
            Child(body, "Tentacle").AddComponent<Animator>();
        Child(demonObject, "DarkSpawn", new Vector3(0f, 2f, 0f));
        var demon = demonObject.AddComponent<DemonBehaviour>();

        var wizards = PlayerNames.Select((name, i) =>
        {
            var wizard = Figure(name, PlayerPositions[i], crystal, 3);
            var wizardBody = Child(wizard, "Wizard Body");
            Child(wizardBody, "Model").AddComponent<Animator>();
            Child(wizardBody, "MagicSpawn", new Vector3(0f, 1f, 0f));
            var crossHair = Child(wizard, "CrossHair");
            crossHair.AddComponent<LineRenderer>();
            crossHair.AddComponent<CrossHairBehaviour>();
            return wizard.AddComponent<WizardBehaviour>();
        }).ToArray();
        var wizardTransforms = wizards.Select(w => w.transform).ToArray();

        Dress(demon, prefabs);
        demon.wizards = wizardTransforms;
        foreach (var wizard in wizards)
        {
            Dress(wizard, prefabs);
            wizard.playerName = wizard.name;
            wizard.wizards = wizardTransforms;
            wizard.monster = demon.transform;
        }

        var manager = new GameObject("Game Manager");
        manager.AddComponent<PlayerAIBehaviour>();
        var game = manager.AddComponent<GameManagerBehaviour>();
        Dress(game, prefabs);
        game.wizards = wizards;
        game.demon = demon;
        game.Players = PlayerNames.Select(name =>
        {
            var player = Child(manager, name + " State").AddComponent<PlayerStateBehaviour>();
            player.PlayerName = name;
            player.isAI = ai.Contains(name);
            return player;
        }).ToArray();
        game.Enemy = Child(manager, "Demon State").AddComponent<DemonStateBehaviour>();
        return game;
    }

    /// <summary>
    /// The name of the texture on a wizard's or the demon's billboard.
    /// </summary>
    public static string Shown(Transform figure)
    {
        var texture = figure.Find("Billboard").Find("ButtonBillboard").GetComponent<MeshRenderer>().material.mainTexture;
        return texture == null ? "none" : texture.name;
    }

    /// <summary>
    /// How many of a health bar's crystals are lit, read from their tint.
    /// </summary>
    public static int Lit(HealthBarBehaviour bar)
    {
        var lit = 0;
        foreach (Transform crystal in bar.transform)
        {
            if (crystal.Find("Model").GetComponent<MeshRenderer>().material.GetColor("_TintColor").a > 0.1f)
                lit++;
        }
        return lit;
    }

    /// <summary>
    /// A wizard or the demon: a speaker, a billboard and a health bar of count crystals.
    /// </summary>
    private static GameObject Figure(string name, Vector3 position, GameObject crystal, int count)
    {
        var figure = new GameObject(name);
        figure.transform.position = position;
        figure.AddComponent<AudioSource>();
        var billboard = Child(figure, "Billboard", new Vector3(0f, 3f, 0f));
        Child(billboard, "ButtonBillboard").AddComponent<MeshRenderer>();
        var bar = Child(figure, "HealthBar").AddComponent<HealthBarBehaviour>();
        bar.count = count;
        bar.xRad = count / 5f + 1f;
        bar.zRad = count / 10f + 1f;
        bar.CrystalPrefab = crystal.transform;
        bar.color = new Vector3(0.2f, 0.6f, 1f);
        return figure;
    }

    /// <summary>
    /// Sets a behaviour's placeholders and prefabs by field name: textures (NoTexture is "none"),
    /// sound clips, the projectile and explosion prefabs, and its health bar.
    /// </summary>
    private static void Dress(MonoBehaviour behaviour, GameObject prefabs)
    {
        foreach (var field in behaviour.GetType().GetFields())
        {
            if (field.FieldType == typeof(Texture))
                field.SetValue(behaviour, new Texture {name = field.Name == "NoTexture" ? "none" : field.Name.Substring(0, 1)});
            else if (field.FieldType == typeof(AudioClip))
                field.SetValue(behaviour, new AudioClip {name = field.Name});
            else if (field.FieldType == typeof(Transform))
                field.SetValue(behaviour, prefabs.transform.Find(field.Name.Replace("Prefab", "")));
            else if (field.FieldType == typeof(HealthBarBehaviour))
                field.SetValue(behaviour, behaviour.transform.Find("HealthBar").GetComponent<HealthBarBehaviour>());
        }
    }

    private static GameObject Child(GameObject parent, string name, Vector3 offset = default)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = offset;
        return child;
    }
}
