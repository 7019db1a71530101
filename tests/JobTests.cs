using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RitualGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game (../shared/JOBS.md), each on the scene from example/ with the
/// stand-in's frames stepped and the controller axes set where a player would press.
/// </summary>
public class JobTests
{
    // J1
    [Fact]
    public void StartJoinsEachPlayerToItsWizardAndLightsTheHealthBars()
    {
        var game = Start();

        Assert.Equal(game.wizards, game.Players.Select(p => p.wizard));
        Assert.All(game.wizards, w => Assert.Equal(3, Scene.Lit(w.HealthBar)));
        Assert.Equal(20, Scene.Lit(game.demon.HealthBar));
        Assert.Equal(1, game.Round);
    }

    // J2, with the sequence length per round and its cap of 5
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

    // J7, with each death sound played once, the demon's heal sound now and then, and rounds that
    // go on when nobody is alive
    [Fact]
    public void TheDemonShootsItsTargetUntilAllFallAndTheRoundsGoOn()
    {
        UnityEngine.Random.InitState(7);
        var game = Start();
        StepUntil(() => game.Round == 2);
        var target = Assert.Single(game.Enemy.Targets);
        Assert.Equal(2, target.Health);
        Assert.Same(target.wizard.transform, Assert.Single(Projectiles("Dark")).target);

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
            Assert.Contains(p.wizard.transform.position, Explosions("DeathExplo").Select(e => e.position));
            Assert.Equal(1, heard.Split('\n').Count(line => line == "sound wizardDies from " + p.PlayerName));
        });
        Assert.Contains("sound monsterHeal from Demon", heard);
    }

    // J8, with PlayerAIBehaviour's copy of the rule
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
            Assert.True(frames < 1000, "no change in 1000 frames");
            Engine.Step();
        }
        return frames;
    }

    private static ProjectileBehaviour[] Projectiles(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<ProjectileBehaviour>().Where(p => p.name == name).ToArray();
    }

    private static Transform[] Explosions(string name)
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
}
