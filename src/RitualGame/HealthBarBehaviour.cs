/*
 * Lays out count crystals on an ellipse around the bar, and shows a value by tinting the first
 * value crystals bright and the rest faint.
 */
using UnityEngine;

namespace RitualGame
{
    public class HealthBarBehaviour : MonoBehaviour {
        public int count;
        public float xRad;
        public float zRad;
        
        public Transform CrystalPrefab;
        
        public Vector3 color;

        private Transform[] crystals;

        private float live = 0.2f;
        private float dead = 0.03f;

        // Use this for initialization
        void Start () {
            crystals = new Transform[count];
            for (int i=0;i<count;i++) {
                // Crystal i sits at angle 2π·i/count from the -z side: count 4 with both radii 1
                // gives (0,0,-1), (1,0,0), (0,0,1) and (-1,0,0), each turned to face outward.
                Vector3 position = transform.position + new Vector3(Mathf.Sin(2 * Mathf.PI/count*i)*xRad, 0, -Mathf.Cos(2 * Mathf.PI/count*i)*zRad);
                crystals[i] = (Transform) Instantiate(CrystalPrefab, position, Quaternion.LookRotation(position - transform.position, Vector3.up));
                crystals[i].parent = transform;
            }
        }

        public void SetValue(int value) {

            for (int i=0;i<count;i++) {
                // Alpha 0.2 below value and 0.03 from it on: value 3 of 20 lights crystals 0 to 2;
                // 0 or less lights none, above count lights all.
                crystals[i].Find("Model").gameObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(color.x, color.y, color.z, i < value ? live : dead));
            }
        }
    }

}
