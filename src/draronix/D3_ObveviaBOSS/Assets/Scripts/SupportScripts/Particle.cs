/*
 * Plays the attached particle system on Start and destroys the GameObject once it has stopped,
 * checking at each physics step.
 */
using UnityEngine;

public class Particle : MonoBehaviour {

	private	ParticleSystem	 m_particleSystem;

	void 	Start () {
		m_particleSystem = GetComponent<ParticleSystem>();
		m_particleSystem.Play();
	}
	
	void 	FixedUpdate () {
		if (m_particleSystem.isStopped){
			Destroy(gameObject);
		}
	}
}
