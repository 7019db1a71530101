/*
 * Drives the demon's visuals: tentacle animation and turning, the key billboard, hit, heal and
 * death effects, and dark projectiles sent at wizards. The game manager calls it with 1-based
 * wizard indices; index k selects wizards[k - 1], so 0 is not a valid target here, unlike in
 * WizardBehaviour.
 */
using UnityEngine;

namespace RitualGame
{
    public class DemonBehaviour : MonoBehaviour {
        public Texture NoTexture;
        public Texture XTexture;
        public Texture YTexture;
        public Texture ATexture;
        public Texture BTexture;

        public Transform[] wizards;

        public HealthBarBehaviour HealthBar;

        public Transform DarkPrefab;


        public Transform HealExplo;
        public Transform HitExplo;
        public Transform DeathExplo;

        private Quaternion targetRotation;

        // Use this for initialization
        void Start () {
            // Each direct child of MonsterBody named Tentacle gets its animator StartTime set from
            // Random.value, between 0 and 1.
            foreach (Transform t in transform.Find("MonsterBody")) {
                if (t.gameObject.name == "Tentacle") {
                    t.gameObject.GetComponent<Animator>().SetFloat("StartTime", Random.value);
                }
            }
        }
        
        public void ShowButton (string button, float time) {
            // Only "X", "Y", "A" and "B" change the billboard; any other string, empty included,
            // leaves it as it is.
            switch (button)
            {
                case "X":
                    showButtonTexture(XTexture, time);
                    break;
                case "Y":
                    showButtonTexture(YTexture, time);
                    break;
                case "A":
                    showButtonTexture(ATexture, time);
                    break;
                case "B":
                    showButtonTexture(BTexture, time);
                    break;
            }
        }

        public void Update () {

            foreach (Transform t in transform.Find("MonsterBody")) {
                if (t.gameObject.name == "Tentacle") {
                    // Each frame closes 20% of the remaining rotation, so the tentacles ease
                    // toward the last aim set by PointAtTarget.
                    t.localRotation = Quaternion.Lerp(t.localRotation, targetRotation, 0.2f);
                }
            }
        
        }

        public void ClearButton () {
            showButtonTexture(NoTexture, 1f);
        }


        public void TakeHeal() {
            Instantiate(HealExplo, transform.position, Quaternion.identity);
        }

        public void TakeDamage() {
            Instantiate(HitExplo, transform.position, Quaternion.identity);
        }

        public void Die() {
            Instantiate(DeathExplo, transform.position, Quaternion.identity);
        }

        public void PointAtTarget (int target) {
            // Aims at 95% of the wizard's position vector, flattened onto the horizontal plane so
            // only the heading changes.
            targetRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(wizards[target - 1].position * 0.95f - transform.position, Vector3.up), Vector3.up);
        }

        public void ShootAtTarget (int target) {

            foreach (Transform t in transform.Find("MonsterBody")) {
                if (t.gameObject.name == "Tentacle") {
                    // Each tentacle enters Attack at its own random normalized time below 0.13, so
                    // the swings are staggered.
                    t.gameObject.GetComponent<Animator>().CrossFade("Attack", 0.1f, -1, Random.value * 0.13f);
                }
            }

            shootPrefab(DarkPrefab, wizards[target - 1]);
        }

        private void shootPrefab (Transform prefab, Transform target) {
            // Spawns at the DarkSpawn child and hands the projectile the wizard's transform as its
            // target.
            Transform t = (Transform) Instantiate(prefab, transform.Find("DarkSpawn").position, Quaternion.identity);
            t.gameObject.GetComponent<ProjectileBehaviour>().target = target;
        }

        private void showButtonTexture (Texture t, float time) {
            Transform o = transform.Find("Billboard").Find("ButtonBillboard");
            o.gameObject.GetComponent<MeshRenderer>().material.mainTexture = t;
        }

    }

}
