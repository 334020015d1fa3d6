/*
 * Each frame stores the angle in degrees and the dot product between the target's right axis and
 * the unit direction toward the target. The gizmo draws that axis.
 */
using UnityEngine;

public class Angle : MonoBehaviour {
	
	public GameObject target;
	public float agnle;
	public float dot;	//скалярное произведение
	
	void Start () {
	
	}
	
	void Update () {
		Vector3 dir = (target.transform.position - transform.position).normalized;
		agnle = Vector3.Angle(dir, target.transform.right);
		dot = Vector3.Dot(target.transform.right, dir);
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawLine(target.transform.position, target.transform.position + target.transform.right);
	}
}
