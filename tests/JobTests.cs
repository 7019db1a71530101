using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, each on the scene from example/ with the stand-in's frames stepped.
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
}
