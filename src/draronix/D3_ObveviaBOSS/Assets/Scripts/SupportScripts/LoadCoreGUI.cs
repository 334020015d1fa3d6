/*
 * Reparents each listed object under the UICamera-tagged object when it is on guiLayer, otherwise
 * to the scene root, then destroys its own GameObject.
 */
using UnityEngine;

public class LoadCoreGUI : MonoBehaviour {

	public GameObject[] 	objects;	
	public int 				guiLayer;
	
	void Awake () {
		GameObject obj = GameObject.FindGameObjectWithTag("UICamera");
	
		foreach (GameObject go in objects){
			if (go.layer == guiLayer){
				go.transform.parent = obj.transform;
			}
			else{
				go.transform.parent = null;
			}
		}
	
		Destroy(gameObject);
	}
}
