using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RitualGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, each on the scene from example/ with the
/// stand-in's frames stepped and the controller axes set where a player would press.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartJoinsEachPlayerToItsWizardAndLightsTheHealthBars()
    {
        var game = Start();

        Assert.Equal(game.wizards, game.Players.Select(p => p.wizard));
        Assert.All(game.wizards, w => Assert.Equal(3, Scene.Lit(w.HealthBar)));
        Assert.Equal(20, Scene.Lit(game.demon.HealthBar));
        Assert.Equal(1, game.Round);
    }

    // Also checks the sequence length per round and its cap of 5
    [Fact]
    public void EachStateLastsRoundLengthAndTheSequenceGrowsWithTheRounds()
    {
        var game = Start();
        Assert.Single(game.Enemy.KeyToPressToDamage);

        // 3 s of 0.02 s frames, give or take the last frame to float rounding
        Assert.InRange(StepUntil(() => game.RoundState == 1), 150, 151);
        Assert.True(Assert.Single(game.Enemy.Targets).Health > 0);
        Assert.All(game.Players, p => Assert.True(p.lockKey));
        Assert.InRange(StepUntil(() => game.RoundState == 2), 150, 151);
        Assert.All(game.Players, p => Assert.False(p.lockKey));
        Assert.InRange(StepUntil(() => game.RoundState == 0), 150, 151);
        Assert.Equal(2, game.Round);
        Assert.Equal("none", Scene.Shown(game.demon.transform));

        var lengths = new List<int>();
        for (var round = 2; round <= 15; round++)
        {
            StepUntil(() => game.Round == round && game.RoundState == 1);
            lengths.Add(game.Enemy.KeyToPressToDamage.Length);
        }
        Assert.Equal(new[] {1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5, 5, 5}, lengths);
    }

    [Fact]
    public void TheDemonShowsEachKeyOfItsSequenceForAnEqualShareOfTheState()
    {
        UnityEngine.Random.InitState(3);
        var game = Start();
        StepUntil(() => game.Round == 3 && game.RoundState == 2);
        var keys = game.Enemy.KeyToPressToDamage.Select(key => key.ToString()).ToArray();
        Assert.NotEqual(keys[0], keys[1]);

        var shown = new List<string>();
        for (; game.RoundState == 2; Engine.Step())
            shown.Add(Scene.Shown(game.demon.transform));
        Assert.Equal(keys, shown.Distinct());
        Assert.InRange(shown.Count(key => key == keys[0]), 74, 76);
    }

    // Also checks a press held for many frames counting once
    [Fact]
    public void ButtonsAreTakenOnceAPressInTheInputWindowOnly()
    {
        var game = Start();
        StepUntil(() => game.RoundState == 1);
        Press("P1 A", 5);
        StepUntil(() => game.RoundState == 2);
        game.Players[1].Health = 0;
        Press("P1 A", 50);
        Press("P1 B", 2);
        Press("P2 X", 2);

        Assert.Equal("AB", game.Players[0].currentKeyPressed);
        Assert.Equal("B", Scene.Shown(game.wizards[0].transform));
        Assert.True(string.IsNullOrEmpty(game.Players[1].currentKeyPressed));
    }

    // Also checks a diagonal stick aiming at the demon
    [Fact]
    public void TheStickAimsAtAnAllyAndTheWizardTurnsToIt()
    {
        var game = Start();
        var p2 = game.wizards[1].transform;
        var p3 = game.wizards[2].transform;
        Input.SetAxis("P3 H", 1f);
        Step(40);

        Assert.Same(game.Players[1], game.Players[2].Target);
        AssertTurned(Quaternion.LookRotation(Vector3.ProjectOnPlane(p2.position * 0.95f - p3.position, Vector3.up), Vector3.up),
            p3.Find("Wizard Body").localRotation);
        Assert.Equal(p2.position.x, p3.Find("CrossHair").position.x, 2);
        Assert.Equal(p2.position.z, p3.Find("CrossHair").position.z, 2);

        Input.SetAxis("P3 V", 1f);
        Engine.Step();
        Assert.True(game.Players[2].isTargetingDemon);
    }

    // Also checks a wrong sequence at the demon healing it by twice the damage
    [Fact]
    public void RightAndWrongSequencesHitOrHealTheirTargets()
    {
        var game = Start();
        Input.SetAxis("P3 H", 1f);
        Input.SetAxis("P4 V", 1f);
        // P1 at the demon and P3 at P2 enter the sequence; P2 at the demon and P4 at P1 enter nothing.
        var heard = Heard(() => PlayRound(game, "P1", "P3"));

        var health = new[] {2, 4, 3, 3};
        health[Array.IndexOf(game.Players, game.Enemy.Targets[0])]--;
        Assert.Equal(health, game.Players.Select(p => p.Health));
        Assert.Equal(21, game.Enemy.Health);
        Assert.Equal(new[] {"Attack Demon", "Attack P1", "Dark " + game.Enemy.Targets[0].PlayerName, "Heal Demon", "Heal P2"},
            UnityEngine.Object.FindObjectsOfType<ProjectileBehaviour>().Select(p => p.name + " " + p.target.name).OrderBy(p => p));
        Assert.Contains("sound wizardThrowFireball from P1", heard);
        Assert.Contains("sound wizardHeal from P2", heard);
        Assert.Contains("sound wizardScream from P1", heard);
        Assert.Contains(game.wizards[1].transform.position, Named("HealExplo").Select(e => e.position));
    }

    // Also checks each death sound played once, the demon's heal sound now and then, and rounds that
    // go on when nobody is alive
    [Fact]
    public void TheDemonShootsItsTargetUntilAllFallAndTheRoundsGoOn()
    {
        UnityEngine.Random.InitState(7);
        var game = Start();
        StepUntil(() => game.Round == 2);
        var target = Assert.Single(game.Enemy.Targets);
        Assert.Equal(2, target.Health);
        Assert.Same(target.wizard.transform, Assert.Single(Named("Dark")).GetComponent<ProjectileBehaviour>().target);

        var heard = Heard(() =>
        {
            while (game.Players.Any(p => p.Health > 0))
                NextRound(game);
            NextRound(game);
            NextRound(game);
        });

        Assert.All(game.Players, p =>
        {
            Assert.False(p.wizard.gameObject.activeSelf);
            Assert.Contains(p.wizard.transform.position, Named("DeathExplo").Select(e => e.position));
            Assert.Equal(1, heard.Split('\n').Count(line => line == "sound wizardDies from " + p.PlayerName));
        });
        Assert.Contains("sound monsterHeal from Demon", heard);
    }

    // Also checks that its death sound plays once
    [Fact]
    public void ADeadDemonStopsAttacking()
    {
        var game = Start();
        game.Enemy.Health = 1;
        var heard = Heard(() =>
        {
            PlayRound(game, "P1", "P2", "P3", "P4");
            PlayRound(game, "P1", "P2", "P3", "P4");
        });

        Assert.All(game.Players, p => Assert.Equal(3, p.Health));
        Assert.Equal(1, heard.Split('\n').Count(line => line == "sound demonDies from Demon"));
        Assert.Contains(game.demon.transform.position, Named("DeathExplo").Select(e => e.position));
    }

    // Also checks PlayerAIBehaviour's copy of the rule
    [Fact]
    public void AiPlayersHealTheWeakestPlayerAndHoldThatAim()
    {
        UnityEngine.Random.InitState(1);
        var game = Start("P1", "P2", "P3", "P4");
        var weakest = game.Players[0];
        weakest.Health = 2;
        Assert.Equal(1, game.GetComponent<PlayerAIBehaviour>().GetPlayerTarget(weakest, game.Enemy, game.Players));

        StepUntil(() => game.RoundState == 2);
        Step(140);
        Assert.All(game.Players, p => Assert.Same(weakest, p.Target));
        StepUntil(() => game.RoundState == 0);
        Assert.True(weakest.Health > 2);
    }

    [Fact]
    public void HealthBarsPlaceTheirCrystalsOnAnEllipseAndLightTheFirstValue()
    {
        var game = Start();
        StepUntil(() => game.Round == 2);
        var bar = game.Enemy.Targets[0].wizard.HealthBar;
        var crystals = bar.transform.Cast<Transform>().ToArray();

        Assert.Equal(3, crystals.Length);
        for (var i = 0; i < crystals.Length; i++)
        {
            var angle = 2 * Mathf.PI / 3 * i;
            var offset = crystals[i].position - bar.transform.position;
            Assert.Equal(Mathf.Sin(angle) * bar.xRad, offset.x, 3);
            Assert.Equal(-Mathf.Cos(angle) * bar.zRad, offset.z, 3);
            AssertTurned(Quaternion.LookRotation(offset, Vector3.up), crystals[i].localRotation);
            Assert.Equal(i < 2 ? 0.2f : 0.03f, crystals[i].Find("Model").GetComponent<MeshRenderer>().material.GetColor("_TintColor").a);
        }
    }

    [Fact]
    public void TheCrosshairEasesToItsTargetAndProjectilesFlyToTheirs()
    {
        var game = Start();
        // P1 stands at (0, 0, 6) and aims at the demon at the origin from its start.
        var wizard = game.wizards[0].transform;
        var crossHair = wizard.Find("CrossHair");
        Assert.Equal(4.8f, crossHair.position.z, 3);
        Engine.Step();
        Assert.Equal(3.84f, crossHair.position.z, 3);
        Assert.Equal(crossHair.position, crossHair.GetComponent<LineRenderer>().GetPosition(0));
        Assert.Equal(wizard.position, crossHair.GetComponent<LineRenderer>().GetPosition(1));

        PlayRound(game, "P1");
        var fireball = Assert.Single(Named("Attack"));
        var frames = 0;
        for (; Named("Attack").Length == 1 && frames < 20; frames++)
        {
            var from = fireball.position;
            Engine.Step();
            Assert.InRange((fireball.position - from).magnitude, 0f, 0.5001f);
            Assert.Equal(from.y, fireball.position.y);
        }
        Assert.InRange(frames, 12, 13);
    }

    [Fact]
    public void TentaclesAndExplosionsFollowTheRound()
    {
        // the demon's first target is P2, to the right: not straight ahead
        UnityEngine.Random.InitState(1);
        var game = Start();
        var demon = game.demon.transform;
        var tentacles = demon.Find("MonsterBody").Cast<Transform>().ToArray();
        Assert.Equal(4, tentacles.Select(t => t.GetComponent<Animator>().GetFloat("StartTime")).Distinct().Count());

        PlayRound(game, "P1");
        Step(40);
        var target = game.Enemy.Targets[0].wizard.transform;
        Assert.Equal("P2", target.name);
        var aim = Quaternion.LookRotation(Vector3.ProjectOnPlane(target.position * 0.95f - demon.position, Vector3.up), Vector3.up);
        Assert.All(tentacles, t =>
        {
            Assert.Equal("Attack", t.GetComponent<Animator>().state);
            AssertTurned(aim, t.localRotation);
        });
        var hits = Named("HitExplo").Select(e => e.position).ToArray();
        Assert.Contains(demon.position, hits);
        Assert.Contains(target.position, hits);
        Assert.Contains(demon.position, Named("HealExplo").Select(e => e.position));
    }

    /// <summary>
    /// Builds the scene on an empty stand-in and steps its first frame.
    /// </summary>
    private static GameManagerBehaviour Start(params string[] ai)
    {
        Engine.Reset();
        var game = Scene.Build(ai);
        Engine.Step();
        return game;
    }

    /// <summary>
    /// Plays a round from where the game stands: the players named enter the demon's sequence in the
    /// input window, and the round resolves.
    /// </summary>
    private static void PlayRound(GameManagerBehaviour game, params string[] players)
    {
        StepUntil(() => game.RoundState == 2);
        foreach (var key in game.Enemy.KeyToPressToDamage)
        {
            foreach (var player in players)
                Input.SetAxis(player + " " + key, 1f);
            Step(2);
            foreach (var player in players)
                Input.SetAxis(player + " " + key, 0f);
            Engine.Step();
        }
        StepUntil(() => game.RoundState == 0);
    }

    /// <summary>
    /// Holds a button for frames, then lets go for a frame.
    /// </summary>
    private static void Press(string axis, int frames)
    {
        Input.SetAxis(axis, 1f);
        Step(frames);
        Input.SetAxis(axis, 0f);
        Engine.Step();
    }

    private static void NextRound(GameManagerBehaviour game)
    {
        var round = game.Round;
        StepUntil(() => game.Round > round);
    }

    private static void Step(int frames)
    {
        for (var i = 0; i < frames; i++)
            Engine.Step();
    }

    /// <summary>
    /// Steps frames until done, and returns how many; fails when the game stalls.
    /// </summary>
    private static int StepUntil(Func<bool> done)
    {
        var frames = 0;
        for (; !done(); frames++)
        {
            Assert.True(frames < 2000, "no change in 2000 frames");
            Engine.Step();
        }
        return frames;
    }

    /// <summary>
    /// The objects of that name in the scene, as projectiles and explosions are named after their prefab.
    /// </summary>
    private static Transform[] Named(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).ToArray();
    }

    /// <summary>
    /// What the stand-in's speaker played while play ran.
    /// </summary>
    private static string Heard(Action play)
    {
        var speaker = new StringWriter();
        var console = Console.Out;
        Console.SetOut(speaker);
        try
        {
            play();
        }
        finally
        {
            Console.SetOut(console);
        }
        return speaker.ToString();
    }

    /// <summary>
    /// Passes when both rotations turn alike; q and -q are the same turn.
    /// </summary>
    private static void AssertTurned(Quaternion expected, Quaternion actual)
    {
        Assert.Equal(1f, Math.Abs(expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w), 3);
    }
}
