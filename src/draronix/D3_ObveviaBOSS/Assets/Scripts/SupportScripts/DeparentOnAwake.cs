using UnityEngine;

public class DeparentOnAwake : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Moves the object to the scene root, then removes only this component. The object itself
		// stays.
		transform.parent = null;
		Destroy(this);
	}
}
