/*
 * Drives one wizard. It reads that player's buttons and stick from input axes named after
 * playerName, turns toward a target and aims a crosshair at it, launches heal and attack
 * projectiles, shows the key billboard, and plays hit, heal and death effects. Every target index
 * uses one scheme: 0 is the monster, k is wizards[k - 1].
 */
using UnityEngine;

namespace RitualGame
{
    public class WizardBehaviour : MonoBehaviour
    {
        public string playerName = "P1";

        public Texture NoTexture;
        public Texture XTexture;
        public Texture YTexture;
        public Texture ATexture;
        public Texture BTexture;

        public Transform[] wizards;
        public Transform monster;

        public HealthBarBehaviour HealthBar;

        public Transform HealPrefab;
        public Transform AttackPrefab;


        public Transform HealExplo;
        public Transform HitExplo;
        public Transform DeathExplo;


        private Quaternion targetRotation;

        // Use this for initialization
        private void Start()
        {
            // Starts aimed at the monster, matching a player's initial isTargetingDemon.
            PointAtTarget(0);
        }

        /// <summary>
        /// Polls axes "&lt;playerName&gt; A", then B, X and Y, and returns the first at exactly 1,
        /// so A wins when several are held; empty when none is.
        /// </summary>
        public string ButtonPressed
        {
            get
            {
                var buttons = new[] {"A", "B", "X", "Y"};

                foreach (var button in buttons)
                {
                    if (Input.GetAxis(playerName + " " + button) == 1)
                    {
                        return button;
                    }
                }
                return string.Empty;
            }
        }

        public int StickPosition
        {
            get
            {
                float h = Input.GetAxis(playerName + " H");
                float v = Input.GetAxis(playerName + " V");

                // A direction needs one axis past 0.5 and the other within 0.5: up 1, right 2,
                // down 3, left 4. A diagonal such as h 0.7, v 0.6, or a centred stick, gives 0.
                if (Mathf.Abs(h) < 0.5f && v > 0.5f)
                    return 1;
                if (Mathf.Abs(h) < 0.5f && v < -0.5f)
                    return 3;
                if (Mathf.Abs(v) < 0.5f && h < -0.5f)
                    return 4;
                if (Mathf.Abs(v) < 0.5f && h > 0.5f)
                    return 2;

                return 0;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // Closes 20% of the gap to the aim rotation each frame.
            transform.Find("Wizard Body").localRotation = Quaternion.Lerp(
                transform.Find("Wizard Body").localRotation,
                targetRotation, 0.2f);
        }

        public void PointAtTarget(int target)
        {
            var targetTransform = targetFromIndex(target);
            // Uses 95% of the target's position vector, flattened so the body turns only about the
            // vertical axis.
            targetRotation = Quaternion.LookRotation(
                Vector3.ProjectOnPlane(targetTransform.position*0.95f - transform.position, Vector3.up), Vector3.up);
            transform.Find("CrossHair").GetComponent<CrossHairBehaviour>().targetTransform(targetTransform);
        }

        public void ShootAtTarget(int target)
        {
            shootPrefab(AttackPrefab, targetFromIndex(target));
        }

        public void HealAtTarget(int target)
        {
            shootPrefab(HealPrefab, targetFromIndex(target));
        }

        private void shootPrefab(Transform prefab, Transform target)
        {
            var model = transform.Find("Wizard Body").Find("Model").gameObject;
            // The model plays Attack for heals and attacks alike; the projectile spawns at
            // MagicSpawn and is given the target's transform.
            model.GetComponent<Animator>().CrossFade("Attack", 0.1f);
            var projectile = (Transform)
                Instantiate(prefab, transform.Find("Wizard Body").Find("MagicSpawn").position, Quaternion.identity);
            projectile.gameObject.GetComponent<ProjectileBehaviour>().target = target;
        }


        public void TakeHeal()
        {

            Instantiate(HealExplo, transform.position, Quaternion.identity);
        }

        public void TakeDamage()
        {

            Instantiate(HitExplo, transform.position, Quaternion.identity);
        }

        public void Die()
        {
            Instantiate(DeathExplo, transform.position, Quaternion.identity);
            // Deactivating the object stops its Update, so the body no longer turns.
            gameObject.SetActive(false);
        }

        public void ShowButton(string button, float time)
        {
            // Keys other than X, Y, A and B leave the billboard unchanged.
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

        public void ClearBilboard()
        {
            showButtonTexture(NoTexture, 1f);
        }

        private Transform targetFromIndex(int i)
        {
            return i == 0 ? monster : wizards[i - 1];
        }

        private void showButtonTexture(Texture t, float time)
        {
            var billboard = transform.Find("Billboard").Find("ButtonBillboard");
            billboard.gameObject.GetComponent<MeshRenderer>().material.mainTexture = t;
        }
    }
}
