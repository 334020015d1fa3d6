/*
 * Adds one AudioSource on Awake and plays wake-up, hit, death and phrase clips through it via the
 * AudioSystem singleton. Because every sound shares that source, a new sound replaces the last
 * one, except that a hit scream is skipped while any sound other than a phrase is playing.
 */
using UnityEngine;

public class CharacterAudio : MonoBehaviour {
    
    public AudioClip wakeUpClip;
    public AudioClip[] screamClips;
    public AudioClip[] screamDieClips;
    
    public AudioClip[] phrasesClips;
    
    private AudioSource m_audioSource;
    
    private bool isPhrasePlay = false;
    
    public AudioSource source { get { return m_audioSource; } }
    
    private void Awake()
    {
         m_audioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
	}
    
    public void PlayWakeUp()
    {
		if(isPhrasePlay)
		{
			isPhrasePlay=  false;	
		}
		
        m_audioSource.clip = wakeUpClip;
		m_audioSource.volume = 1.0f;
        Singleton<AudioSystem>.Instance.Play(m_audioSource, false, false);
    }
    
    public void PlayHit()
    {
		// A phrase counts as interruptible, so a hit stops it and screams instead.
		if(isPhrasePlay)
		{
			isPhrasePlay=  false;
			m_audioSource.Stop();
		}
		if(!m_audioSource.isPlaying)
		{
	        int indexClip = Random.Range(0, screamClips.Length);
	        m_audioSource.clip = screamClips[indexClip];
			m_audioSource.volume = 0.4f;
	        Singleton<AudioSystem>.Instance.Play(m_audioSource, false, false);
			// The pitch is set after playback starts and stays on the source, since wake-up and
			// phrase playback never reset it.
			m_audioSource.pitch = Random.Range(0.98f, 1.02f);
		}
    }
	
    public void PlayDie()
    {
		if(isPhrasePlay)
		{
			isPhrasePlay=  false;	
		}

        int indexClip = Random.Range(0, screamDieClips.Length);
        m_audioSource.clip = screamDieClips[indexClip];
		m_audioSource.volume = 1.0f;
        Singleton<AudioSystem>.Instance.Play(m_audioSource, false, false);
		m_audioSource.pitch = Random.Range(0.9f, 1.1f);
    }
    
    public void PlayPhrases()
    {
		int indexClip = Random.Range(0, phrasesClips.Length);
		m_audioSource.clip = phrasesClips[indexClip];
		m_audioSource.volume = 0.7f;
		Singleton<AudioSystem>.Instance.Play(m_audioSource, false, false);
        // Marks the phrase so a following hit may cut it off.
        isPhrasePlay     = true;
    }

}
