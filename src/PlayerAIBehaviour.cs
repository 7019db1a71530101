using UnityEngine;

/// <summary>
/// Same targeting and input rules as the copies in GameManagerBehaviour.
/// </summary>
public class PlayerAIBehaviour : MonoBehaviour {


    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// Returns 0 for the demon, or k for players[k - 1]; see the copy in GameManagerBehaviour.
    /// </summary>
    public int GetPlayerTarget(PlayerStateBehaviour player, DemonStateBehaviour demon, PlayerStateBehaviour[] players) {
        int target = 1;
        float lowestHealth = players[0].Health;

        for (int i=0;i<players.Length;i++) {
            if (players[i].Health < lowestHealth) {
                target = i + 1;
                lowestHealth = players[i].Health;
            }
        }

        if (lowestHealth <= 2)
            return target;
        else
            return 0; //demon hp is 20
    }

    public string GetPlayerKeyInput(string target) {
        string[] keys = new string[]{"X", "Y", "A", "B"};
        // Range(0, 100) with <= 80 gives an 81% chance of the full correct sequence.
        if (Random.Range(0, 100) <= 80) //to make a little less random and more informed
            return target;
        else
            return keys[Random.Range(0, 4)];
    }

}
