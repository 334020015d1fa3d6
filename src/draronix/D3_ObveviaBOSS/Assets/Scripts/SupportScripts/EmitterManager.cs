/*
 * Creates maxCountEmitters copies of the emitter prefab in Awake. On Play, it moves the first copy
 * with no live particles to the position and emits from it; if every copy is busy, the call is
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;


public class EmitterManager : Singleton<EmitterManager> {

	public GameObject		emitter;
	public int				maxCountEmitters;
	
	private List<ParticleEmitter> m_emitters = new List<ParticleEmitter>();
	
	void	Awake () {
		if (emitter != null){
			for (int i = 0; i < maxCountEmitters; i++){
				ParticleEmitter pe = ((GameObject)Instantiate(emitter)).GetComponent<ParticleEmitter>();
				m_emitters.Add(pe);
			}
		}
	}
	
	public void Play (Vector3 position){
	   if (emitter != null){	
			foreach (ParticleEmitter pe in m_emitters){
				if (pe.particleCount == 0){
					pe.transform.position = position;
					pe.Emit();
					break;
				}
			}
		}
	}
}
