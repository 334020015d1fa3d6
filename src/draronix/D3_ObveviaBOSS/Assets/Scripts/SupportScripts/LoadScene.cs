/*
 * Loads sceneName 0.2 seconds after Start, through Invoke.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {

	public string		sceneName;

	void Start () {
		Invoke("Load", 0.2f);
	}
	
	void Load(){
		Application.LoadLevel(sceneName);	
	}
}
