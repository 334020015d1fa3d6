/*
 * Holds a single field-of-view value, 29 by default, set in the inspector.
 */
using UnityEngine;

public class CameraInit : MonoBehaviour {

	public float fieldOfView = 29f;
}
