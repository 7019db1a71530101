// Starts the game on the engine stand-in and plays it from a controller script on standard input:
//   dotnet run --project example -- [--seed N] [--ai P2,P4] < example/round.txt
// Each script line is "TICKS [Pn:KEY ...]": those buttons (A, B, X, Y) and stick directions (up,
// right, down, left) are held for TICKS frames, then let go. After each frame what changed is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using RitualGame;
using UnityEngine;

var ai = new string[0];
for (var i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--seed")
        UnityEngine.Random.InitState(int.Parse(args[i + 1]));
    if (args[i] == "--ai")
        ai = args[i + 1].Split(',');
}

var game = Scene.Build(ai);
var printed = new Dictionary<string, string>();
var flying = new ProjectileBehaviour[0];
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#"))
        continue;
    var held = words.Skip(1).Select(word => word.Split(':')).ToArray();
    foreach (var key in held)
        Hold(key[0], key[1], 1f);
    for (var tick = int.Parse(words[0]); tick > 0; tick--)
    {
        Engine.Step();
        Report();
    }
    foreach (var key in held)
        Hold(key[0], key[1], 0f);
}

// Buttons are axes of their own ("P1 A"); the stick is "P1 V" up and down, "P1 H" right and left.
void Hold(string player, string key, float value)
{
    switch (key)
    {
        case "up":
        case "down":
            Input.SetAxis(player + " V", key == "up" ? value : -value);
            break;
        case "right":
        case "left":
            Input.SetAxis(player + " H", key == "right" ? value : -value);
            break;
        default:
            Input.SetAxis(player + " " + key, value);
            break;
    }
}

void Report()
{
    Print("round", $"round {game.Round} state {game.RoundState}");
    Print("demon shows", "demon shows " + Scene.Shown(game.demon.transform));
    Print("demon health", $"demon health {game.Enemy.Health} (crystals lit {Scene.Lit(game.demon.HealthBar)}/{game.demon.HealthBar.count})");
    foreach (var player in game.Players)
    {
        var name = player.PlayerName;
        var bar = player.wizard.HealthBar;
        Print(name + " shows", $"{name} shows {Scene.Shown(player.wizard.transform)}");
        Print(name + " aims", $"{name} aims at {(player.isTargetingDemon ? "demon" : player.Target.PlayerName)}");
        Print(name + " health", $"{name} health {player.Health} (crystals lit {Scene.Lit(bar)}/{bar.count})");
        if (!player.wizard.gameObject.activeSelf)
            Print(name + " falls", name + " falls");
    }
    var now = UnityEngine.Object.FindObjectsOfType<ProjectileBehaviour>();
    foreach (var projectile in now.Except(flying))
        Print(null, $"{projectile.name} leaves for {projectile.target.name}");
    foreach (var projectile in flying.Except(now))
        Print(null, $"{projectile.name} arrives at {projectile.target.name}");
    flying = now;
}

// Prints text with the game time when it differs from what was last printed under key.
void Print(string key, string text)
{
    if (key != null && printed.TryGetValue(key, out var last) && last == text)
        return;
    if (key != null)
        printed[key] = text;
    Console.WriteLine($"{Time.time:0.00} {text}");
}
