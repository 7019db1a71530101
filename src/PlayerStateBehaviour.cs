/*
 * Holds one player's round state, which the game manager reads and writes: aim (Target, or the
 * demon while isTargetingDemon is set), collected keys, input locks, and health mirrored onto its
 * wizard.
 */
using UnityEngine;
using RitualGame;

public class PlayerStateBehaviour : MonoBehaviour {

    /// <summary>
    /// Null while aiming at the demon; SetTargetDemon clears it.
    /// </summary>
    public PlayerStateBehaviour Target;
    public string KeyToPressForHeal = "X";
    public bool isTargetingDemon = true;
    public string currentKeyPressed;

    public bool lockTarget;
    public bool lockKey;

    public bool emptyKey = true;


    public WizardBehaviour wizard;

    public int Health = 3;
    public int Damage = 1;
    public string PlayerName = string.Empty;
    public bool isAI;
    public bool AIDecidedStepAction;

    public bool hasDied;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
    
    public void TakeDamage(int damage) {
        Health -= damage;
        wizard.HealthBar.SetValue(Health);
        wizard.TakeDamage();
        
        // Die runs on every hit that leaves Health at 0 or below, not only the first.
        if (Health <= 0) {
            wizard.Die();
        }
    }

    public void Heal(int heal) {
        Health += heal;
        wizard.HealthBar.SetValue(Health);
        wizard.TakeHeal();
    }
    
    public void SetTargetPlayer(PlayerStateBehaviour target) {
        Target = target;
        isTargetingDemon = false;
    }
    
    public void SetTargetDemon() {
        Target = null;
        isTargetingDemon = true;
    }

}
