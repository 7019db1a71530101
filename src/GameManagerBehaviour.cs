/*
 * Runs the turn-based round loop. Each fixed step counts a timer down and reads every living
 * player's buttons and stick, and when the timer runs out, RoundState advances through 0, 1 and 2,
 * then wraps and increments Round. At round start a random key sequence is rolled, and the demon
 * shows it key by key during state 2, the only state with key entry unlocked. When state 2 ends,
 * RoundUpdate compares each player's collected keys with the sequence to choose damage or heal on
 * their target, then the demon hits its chosen player. Players and wizards are parallel arrays
 * linked in StartGame, and targets are passed as 0 for the demon or k for Players[k - 1].
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GameManagerBehaviour : MonoBehaviour {

    public int Round = 1;
    public int RoundState; // 0 is Demon/Target selection, 1 is hotkey, 2 is update
    /// <summary>
    /// StartGame replaces this with 3, so each round state lasts 3 seconds.
    /// </summary>
    public float roundLength= 0.03f ;
    /// <summary>
    /// Counts down in FixedUpdate; at 0 or below the current state ends and the timer is reset to
    /// roundLength.
    /// </summary>
    public float currentRoundStateTimer;

    protected bool gameStarted = true;
    /// <summary>
    /// Set once this round's sequence is rolled, so SetupRound does not re-roll it on every tick of
    /// state 0; RoundUpdate clears it.
    /// </summary>
    protected bool haveSetKeyTarget;

    public RitualGame.WizardBehaviour[] wizards;

    public RitualGame.DemonBehaviour demon;

    /// <summary>
    /// Pool for the demon's sequence and the AI's random guesses; Range(0, 4) picks index 0 to 3.
    /// </summary>
    protected string[] keys  = {"X", "Y", "A", "B"};

    /// <summary>
    /// Index in the sequence of the key now on the demon's billboard; -1 means none, so index 0
    /// still counts as new.
    /// </summary>
    private int currentKeyDemonShown;

    /// <summary>
    /// Must line up with wizards by index: Players[i] is driven by wizards[i].
    /// </summary>
    public PlayerStateBehaviour[] Players;

    public DemonStateBehaviour Enemy;

    private PlayerAIBehaviour ai;

    public AudioClip wizardThrowFireball;
    public AudioClip demonThrowFireball;

    public AudioClip wizardGrunt1;
    public AudioClip monsterGrunt;

    public AudioClip wizardHeal;
    public AudioClip monsterHeal;

    public AudioClip wizardScream;
    public AudioClip demonDies;
    public AudioClip wizardDies;
    // Use this for initialization
    private void Start()
    {
        StartGame();
    }
	
	// Update is called once per frame
	private void FixedUpdate () {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer drops by one
        // step per call.
        currentRoundStateTimer -= Time.deltaTime;
        if (gameStarted)
        {
            MapInput();
            HandleRound();
        }

    }
    
    /// <summary>
    /// Maps each player's pressed button and stick aim, unless locked out for this step
    /// </summary>
    private void MapInput()
    {
        for (var i = 0; i < wizards.Length; i++)
        {
            var wizard = wizards[i];
            var player = Players[i];
            if (player.Health <= 0)
                continue;
            // emptyKey makes a press count once: it is cleared when a letter is appended and set
            // again only after an unlocked tick with no button, so holding a key adds one letter.
            if (!player.lockKey && player.emptyKey && !string.IsNullOrEmpty(wizard.ButtonPressed))
            {
                var keySegments = Enemy.KeyToPressToDamage.ToCharArray();
                // Example: roundLength 3 and a two-key sequence show the echoed key for 3 / 2 *
                // 0.3 = 0.45 seconds.
                var timeIteration = roundLength / keySegments.Length * 0.3f;
                player.currentKeyPressed += wizard.ButtonPressed;                
                wizard.ShowButton(wizard.ButtonPressed, timeIteration);
                player.emptyKey = false;
            }
                
            if (!player.lockKey && string.IsNullOrEmpty(wizard.ButtonPressed))
                player.emptyKey = true;
            
            if (player.lockTarget)
                continue;

            // Stick 0 (centred or diagonal) aims at the demon; 1 to 4 aim at Players[0] to
            // Players[3].
            if (wizard.StickPosition == 0)
            {                
                player.SetTargetDemon();
                wizard.PointAtTarget(0);
            }
            else
            {
                player.SetTargetPlayer(Players[wizard.StickPosition - 1]);
                wizard.PointAtTarget(wizard.StickPosition);
            }            
        }
    }

    private void HandleRound()
    {
        // SetupRound goes first so the sequence exists before step logic on the same tick.
        SetupRound();
        HandleRoundSteps();        
    }

    private void HandleRoundSteps()
    {
        // Each block below runs as its state ends, and RoundStateHouseKeeping then moves on, so
        // the state 0 block prepares state 1, and so on.
        if (currentRoundStateTimer <= 0f)
        {
            if (RoundState == 0)
            {
                foreach (var player in Players)
                {
                    // Keys stay locked through state 1, so nothing typed before the demon's
                    // sequence appears counts.
                    player.lockKey = true;
                    player.lockTarget = false;
                }

                // Only living players can be the demon's target; when none are alive, it has none.
                var living = Players.Where(p => p.Health > 0).ToArray();
                // Int Range excludes its upper bound, so with 3 living players r is 0, 1 or 2.
                var r = UnityEngine.Random.Range(0, living.Count());
                Enemy.Targets = living.Skip(r).Take(1).ToList();
            }

            if (RoundState == 1)
            {
                for (var i = 0; i < wizards.Length; i++)
                {
                    // GetPlayerTarget picks the weakest player when at 2 health or less, otherwise
                    // the demon.
                    if (Players[i].isAI)
                    {
                        // GetPlayerTarget returns 0 for the demon, or k for Players[k - 1].
                        var target = GetPlayerTarget(Players[i], Enemy, Players);
                        // Choosing the demon only sets the flag; Target keeps its old value, which
                        // RoundUpdate ignores while isTargetingDemon is true.
                        if (target == 0)
                            Players[i].isTargetingDemon = true;
                        else                            
                            Players[i].SetTargetPlayer(Players[target - 1]);
                        
                    }
                    else
                    {
                        Players[i].lockTarget = false;
                        if (Players[i].isTargetingDemon)
                            wizards[i].PointAtTarget(0);
                        else                            
                            Players[i].wizard.PointAtTarget(IndexOfPlayer(Players[i].Target));
                        
                    }
                }
            }

            // A second block for state 1 runs after the first and unlocks input, but for the AI
            // players' aim, which holds until the round resolves, then fills in their answers.
            if (RoundState == 1)
            {
                foreach (var player in Players)
                {
                    // AI aim stays locked through state 2, so MapInput cannot replace the target
                    // chosen above with the stick's.
                    player.lockTarget = player.isAI;
                    player.lockKey = false;

                    if (!player.isAI)
                        continue;
                    // The AI's whole answer is written in one step, replacing any keys collected
                    // for it.
                    player.currentKeyPressed = GetPlayerKeyInput(Enemy.KeyToPressToDamage);
                }
            }

            if (RoundState == 2)
            {
                foreach (var player in Players)
                {
                    // Locking keys before RoundUpdate freezes each collected string for the
                    // comparison.
                    player.lockKey = true;
                    player.lockTarget = false;
                }

                RoundUpdate();
            }


            RoundStateHouseKeeping();
        }

        // Runs every tick of state 2, including the tick that enters it, when the timer was just
        // reset, so segment is 0 and the first key appears at once.
        if (RoundState == 2)
        {            
            var segments = Enemy.KeyToPressToDamage.ToCharArray();
            var timeSegment = roundLength / segments.Length;

            // The timer counts down from roundLength, so the absolute difference is elapsed time.
            // Example: roundLength 3, two keys, timer 1.2: 2 * 1.8 / 3 = 1.2 truncates to 1, the
            // second key, shown for 1.5 * 0.95 seconds.
            var segment = (int) (segments.Length * Math.Abs(currentRoundStateTimer - roundLength) / roundLength);


            // currentKeyDemonShown stops the same key from being redrawn each tick; segment <
            // segments.Length guards against passing the end once time runs out.
            if (currentKeyDemonShown != segment && segment < segments.Length)
            {
                Enemy.Demon.ClearButton();
                Enemy.Demon.ShowButton(segments[segment].ToString(), (float) (timeSegment * 0.95));
                currentKeyDemonShown = segment;
            }
        }
    }

    private void SetupRound()
    {
        if (RoundState == 0 && !haveSetKeyTarget)
        {
            Enemy.KeyToPressToDamage = string.Empty;
            // Integer division gives Round / 3 + 1 keys, capped at 5 by i < 5: rounds 1 and 2 give
            // one key, 3 to 5 two, 12 onward five.
            for (var i = 0; i <= Math.Abs(Round/3); i++)
            {
                if (i < 5)
                    Enemy.KeyToPressToDamage += keys[UnityEngine.Random.Range(0, 4)];
            }
            haveSetKeyTarget = true;

            // The billboard was cleared when the round wrapped; with a one-key sequence the last
            // index shown was 0, so without this reset the new key would not be drawn.
            currentKeyDemonShown = -1;
        }
    }
    
    /// <summary>
    /// Applies the round's side effects
    /// </summary>
    private void RoundUpdate()
    {
        // Players resolve in array order and Health is read as each is reached, so one brought to
        // 0 earlier in this loop does nothing this round.
        foreach (var player in Players)
        {
            if (player.Health > 0)
            {
                // if targeting demon and have correct sequence
                if (player.isTargetingDemon)
                {
                    // Exact string match: keys in order with none extra; an empty entry fails.
                    if (player.currentKeyPressed == Enemy.KeyToPressToDamage)
                    {
                        // Damage
                        player.wizard.ShootAtTarget(0);
                        player.wizard.gameObject.GetComponent<AudioSource>().PlayOneShot(wizardThrowFireball);

                        Enemy.TakeDamage(player.Damage);
                        Enemy.Demon.TakeDamage();
                    }
                    else
                    {
                        // heal the demon
                        player.wizard.HealAtTarget(0);
                        // A wrong or missing entry against the demon heals it by twice the
                        // player's Damage, 2 with the default of 1.
                        Enemy.Heal(player.Damage*2);
                        Enemy.Demon.TakeHeal();
                        int r = UnityEngine.Random.Range(0, 10);
                        // Range(0, 10) tops out at 9, so this heal sound plays on one heal in ten.
                        if (r > 8)
                        {
                            Enemy.Demon.gameObject.GetComponent<AudioSource>().PlayOneShot(monsterHeal);
                        }
                    }
                }                
                else // player.isTargetingDemon == false
                {
                    // Against a player the rule flips: the right sequence heals the target, a
                    // wrong one damages it.
                    if (player.currentKeyPressed == Enemy.KeyToPressToDamage)
                    {
                        // heal player
                        player.wizard.HealAtTarget(IndexOfPlayer(player.Target));
                        player.Target.Heal(player.Damage);
                        player.Target.wizard.gameObject.GetComponent<AudioSource>().PlayOneShot(wizardHeal);
                    }
                    else
                    {
                        // damage player
                        player.wizard.ShootAtTarget(IndexOfPlayer(player.Target));
                        player.Target.TakeDamage(player.Damage);
                        player.Target.wizard.gameObject.GetComponent<AudioSource>().PlayOneShot(wizardScream);
                    }
                }
            }
            else
            {
                // hasDied limits the death sound to the first round the player is found at 0 or
                // below.
                if (!player.hasDied)
                {
                    player.wizard.gameObject.GetComponent<AudioSource>().PlayOneShot(wizardDies);
                }
                player.hasDied = true;
            }
        }

        // Every player starts the next round with no keys and aimed at the demon.
        foreach (var player in Players)
        {
            player.currentKeyPressed = string.Empty;
            player.SetTargetDemon();
        }

        haveSetKeyTarget = false;

        // Demon health is read after all player hits, so a demon killed this round does not strike
        // back.
        if (Enemy.Health > 0)
        {
            foreach (var target in Enemy.Targets)
            {
                Enemy.Demon.ShootAtTarget(IndexOfPlayer(target));
                Enemy.Demon.PointAtTarget(IndexOfPlayer(Enemy.Targets[0]));
                target.TakeDamage(Enemy.Damage);
            }
        }
        else
        {
            if (!Enemy.hasDied)
            {
                Enemy.Demon.gameObject.GetComponent<AudioSource>().PlayOneShot(demonDies);
            }
            Enemy.hasDied = true;

        }
    }

    /// <summary>
    /// Gives the 1-based index the aim and shoot methods use; a player not found, including null,
    /// gives -1 + 1 = 0, the demon's index.
    /// </summary>
    private int IndexOfPlayer(PlayerStateBehaviour player)
    {
        return Array.IndexOf(Players, player) + 1;
    }

    void RoundStateHouseKeeping()
    {
        RoundState++;
        currentRoundStateTimer = roundLength;
        // Leaving state 2 starts the next round and clears every wizard's billboard and the
        // demon's.
        if (RoundState >= 3)
        {
            Round++;
            RoundState = 0;
            currentRoundStateTimer = roundLength;
            foreach (var player in Players)
            {
                player.wizard.ClearBilboard();
            }
            Enemy.Demon.ClearButton();
        }
    }

    public void StartGame()
    {
        roundLength = 3f;
        ai = gameObject.GetComponent<PlayerAIBehaviour>();
        // Players needs at least as many entries as wizards; each player gets its wizard here,
        // before round logic uses player.wizard.
        for (var i = 0; i < wizards.Length; i++)
        {
            Players[i].wizard = wizards[i];
            Players[i].wizard.HealthBar.SetValue(Players[i].Health);
        }
        Enemy.Demon = demon;
        Enemy.Demon.HealthBar.SetValue(Enemy.Health);
        
        gameStarted = true;
        Round = 1;

        currentRoundStateTimer = roundLength;

        currentKeyDemonShown = -1;
    }
    
    /// <summary>
    /// Returns k for the lowest-health player, players[k - 1], when it is at or below 2, otherwise 0
    /// for the demon. Ties keep the earliest player.
    /// </summary>
    public int GetPlayerTarget(PlayerStateBehaviour player, DemonStateBehaviour demon, PlayerStateBehaviour[] players)
    {
        // Only a strictly lower health replaces the start. Example: healths 3, 2, 2 give target 2,
        // Players[1]; 2 is at or below 2, so it is returned, and an AI that types correctly heals
        // that player.
        var target = 1;
        float lowestHealth = players[0].Health;

        for (var i = 0; i < players.Length; i++)
        {
            if (players[i].Health < lowestHealth)
            {
                target = i + 1;
                lowestHealth = players[i].Health;
            }
        }

        if (lowestHealth <= 2)
            return target;
        return 0; //demon hp is 20
    }

    /// <summary>
    /// Range(0, 100) gives 0 to 99, so values 0 to 80 return the exact sequence 81 times in 100;
    /// otherwise one random key, which can match only a one-key sequence.
    /// </summary>
    public string GetPlayerKeyInput(string target)
    {
        //to make a little less random and more informed
        if (UnityEngine.Random.Range(0, 100) <= 80) 
            return target;
        return keys[UnityEngine.Random.Range(0, 4)];
    }
}
