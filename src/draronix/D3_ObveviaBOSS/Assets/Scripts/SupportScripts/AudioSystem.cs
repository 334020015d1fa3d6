/*
 * Plays audio sources only while sound is enabled, optionally with a slightly random pitch, and
 * can track sources until they finish. Tracking a source turns Update on. Update drops stopped
 * sources and switches itself off once the list is empty, so it runs only while tracked sounds
 * play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class AudioSystem : Singleton<AudioSystem> {

	private List<AudioSource>	playSources = new List<AudioSource>();
	
	private bool 	m_isEnabled = false;
	
	public bool	IsEnabled{
		get{
			return m_isEnabled;
		}
		
		set{
			m_isEnabled = value;
			// Enabling sets the NGUI sound volume to 0.5 and disabling sets it to 0.
			if (!m_isEnabled){
				NGUITools.soundVolume = 0f;
			}
			else{
				NGUITools.soundVolume = 0.5f;
			}
		}
	}
	
	void Start () {
	
	}
	
	void Update () {
		if (playSources.Count > 0){
			for (int i = playSources.Count - 1; i >= 0; i--){
				AudioSource source = playSources[i];
				if (!source.isPlaying){
					playSources.Remove(source);
				}
			}
		}
		else{
			enabled = false;	//отключаем апдейт если нечего проигрывать
		}
	}
	
	
	public void	Play(AudioSource source, bool isRandomPich = true, bool isAdd = false){
		if (m_isEnabled){
			if (isRandomPich){
				// Pitch is drawn from 0.97 to 1.03, at most 3 percent either way.
				source.pitch = UnityEngine.Random.Range(0.97f, 1.03f);
			}
			else{
				source.pitch = 1f;
			}
			source.Play();
			
			if (isAdd){
				playSources.Add(source);	//уникальные аудиоисточники(не будут играть одновременно)
				enabled = true;				//врубаем апдейт так как нам нужно отслеживать играющие звуки
			}
		}
	}
}
