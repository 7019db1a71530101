using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game-rule state for the demon: health, damage dealt per round, the key sequence players must
/// enter, and which players it attacks.
/// </summary>
public class DemonStateBehaviour : MonoBehaviour {

    public int Health = 20;
    public int Damage = 1;
    public string KeyToPressToDamage = "X";
    
    public List<PlayerStateBehaviour> Targets;

    public RitualGame.DemonBehaviour Demon;

    public bool hasDied;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    public void TakeDamage(int damage) {
        // Health has no floor or cap, so it can go negative or rise above the number of crystals
        // in the health bar.
        Health -= damage;
        Demon.HealthBar.SetValue(Health);
        Demon.TakeDamage();

        if (Health <= 0 && Health + damage > 0) {
            // Die only plays the death effect, on the hit that takes health to 0 or below.
            Demon.Die();
        }
    }

    public void Heal(int heal) {
        Health += heal;
        Demon.HealthBar.SetValue(Health);
        Demon.TakeHeal();
    }

    private void SetTargets(List<PlayerStateBehaviour> targets)
    {
        Targets = targets;
    }

}
