/*
 * Eases a crosshair toward a stored point and draws a line from it back to its parent.
 */
using UnityEngine;

namespace RitualGame
{
    public class CrossHairBehaviour : MonoBehaviour {
        /// <summary>
        /// A copied position, so later movement of the aimed-at transform is not followed until
        /// targetTransform is called again.
        /// </summary>
        private Vector3 target;
        private float lineWidth = 1f;

        void Update () {
            Vector3 current = getCrossPosition();
            // Moves 20% of the remaining horizontal gap each frame; the vertical part is projected
            // away, so the crosshair keeps its height.
            setCrossPosition(current + Vector3.ProjectOnPlane(target - current, Vector3.up)*0.2f);
        }

        private Vector3 getCrossPosition () {
            return transform.position;
        }

        private void setCrossPosition (Vector3 pos) {
            transform.position = pos;
            transform.GetComponent<LineRenderer>().SetWidth(lineWidth, lineWidth);
            transform.GetComponent<LineRenderer>().SetPositions(new Vector3[]{transform.position, transform.parent.position});
        }

        public void targetTransform (Transform t) {
            target = t.position;
        }

        public void targetNoOne () {
            transform.GetComponent<LineRenderer>().SetWidth(0f, 0f);
        }
    }

}
