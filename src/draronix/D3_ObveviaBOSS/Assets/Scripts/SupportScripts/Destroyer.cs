using UnityEngine;

/// <summary>
/// Уничтожает объект, на котором висит: сразу или после плавного исчезновения по альфе
/// </summary>
public class Destroyer : MonoBehaviour{

	public	bool 	isDestroyImmediately = true;
	private float	m_cutoff = 0f;
	
	void Awake () {
		// Stays off until Destroy() starts the fade.
		enabled = false;
	}
	
	void Update () {	
		bool destroy = false;
		
		// _Cutoff rises by deltaTime, so from 0 the fade takes about one second. Without that
		// property, Update never destroys the object.
		if (renderer.material.HasProperty("_Cutoff")){
			m_cutoff += Time.deltaTime;

			if (m_cutoff > 1f){
				m_cutoff = 1f;
				destroy = true;
			}
		
			renderer.material.SetFloat("_Cutoff", m_cutoff);
		}
		
		if (destroy){
			Destroy(gameObject);
		}
	}
	
	public void Destroy(){
		if (isDestroyImmediately){
			Destroy(gameObject);
		}
		else{
			// Repeated calls during a fade do not restart it.
			if (!enabled){
				enabled = true;
				m_cutoff = 0f;		
			}
		}
	}
}
