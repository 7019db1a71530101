/*
 * Each frame, moves the projectile horizontally toward the target by up to speed units, ignoring
 * height, and destroys it when close.
 */
using UnityEngine;

namespace RitualGame {
	public class ProjectileBehaviour : MonoBehaviour {

		public Transform target;
		public float speed = 0.50f;


	
		void Update () {
			// Destroy is deferred to the end of the frame, so the move below still runs once more.
			if (Vector3.ProjectOnPlane (target.position - this.transform.position, Vector3.up).magnitude < speed){
				Destroy(this.gameObject);
			}
			transform.position += Vector3.ClampMagnitude(Vector3.ProjectOnPlane (target.position - this.transform.position, Vector3.up), speed);

		}
	}
}
