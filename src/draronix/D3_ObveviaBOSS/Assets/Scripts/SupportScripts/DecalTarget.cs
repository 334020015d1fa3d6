/*
 * Holds a decal side and a target transform set in the inspector.
 */
using UnityEngine;

public class DecalTarget : MonoBehaviour {

	public DecalSystem.SideDecal sideDecal;	
	public Transform target;
	
	void Start () {
	
	}
}
