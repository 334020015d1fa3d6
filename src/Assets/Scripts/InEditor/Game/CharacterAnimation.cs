/*
 * Plays random clips on the character after waits. Character.Update calls PlayAnim once
 * IsReachedTime reports no active clip and an elapsed wait; this component then enables itself and
 * watches the clip each frame. An index with an entry in rndLoopClips runs intro, loop for 4 to 10
 * s, then its end clip. When the clip or its talk phrase ends, InitDefault returns Character to
 * idle and disables this component.
 */
using UnityEngine;

public class CharacterAnimation : Singleton<CharacterAnimation>
{
    
	public AnimationClip[] rndClips;
	public AnimationClip[] rndLoopClips;
	public AnimationClip[] rndEndClips;
	
	public int talkIndex;
	
	private AnimationClip m_currentClip = null;
	private int m_currentIndexClip;
	
	private float m_startTime = 0;
	private float m_minTime   = 0;
	
	private bool m_isThreePhaseClip  = false;
	private int m_clipPhase          = 0;
	
	private float m_startTimeLoopClip = 0;
	private float m_timeLoopClip       = 0;
	
	private Character m_character;
	
	private CharacterAudio m_characterAudio;
	
	private bool m_isPlayPhrase = false;	
	
	private void Start()
	{
		InitTime();
		m_character = GetComponent<Character>();
		m_characterAudio = GetComponent<CharacterAudio>();
		// A negative talkIndex turns talking off; otherwise the talk clip plays at 1.6 speed.
		if(talkIndex >= 0) animation[rndClips[talkIndex].name].speed = 1.6f;
	}
			
	private void Update()
	{
		if(m_currentClip != null)
		{
			if(!animation.IsPlaying(m_currentClip.name))
			{
				if(!m_isThreePhaseClip || m_clipPhase == 2)
				{
					InitDefault();	
				}
				else
				if(m_clipPhase == 0)
				{
					m_clipPhase = 1;
					
					m_currentClip = rndLoopClips[m_currentIndexClip];
					animation.Play(m_currentClip.name);
					m_startTimeLoopClip = Time.time;
					m_timeLoopClip = Random.Range(4f, 10f);
				}
				
			}else{
				// A talk clip ends as soon as its phrase audio stops, even if the animation is
				// still running.
				if(m_isPlayPhrase)
		        {
		            if(!m_characterAudio.source.isPlaying)
		            {
						
		                InitDefault();
						
		            }
		        }
				if(m_isThreePhaseClip && m_clipPhase == 1)
				{
					if((Time.time - m_startTimeLoopClip) >= m_timeLoopClip)
					{
						m_clipPhase = 2;
						
						m_currentClip = rndEndClips[m_currentIndexClip];
						animation.Play(m_currentClip.name);
					}
				}
			}
		}
		else{
			enabled = false;
		}
		
	}
	
	/// <summary>
	/// m_currentClip is cleared before SetAnimState, so that call doesn't stop a clip and override
	/// the 0.2 s fade with 0.5.
	/// </summary>
	public void InitDefault()
	{
		InitTime();
		m_currentClip    = null;
		enabled          = false;
		m_character.SetAnimState(Character.CharAnimState.CAS_IDLE, 0.2f);
		m_clipPhase      = 0;
		m_isThreePhaseClip = false;
		m_isPlayPhrase   = false;
	}
	
	public void PlayAnim()
	{
		// Each index is equally likely, then a one-in-three draw (0, 1 or 2 equal to 1) forces the
		// talk clip.
		int rndIndexClip = Random.Range(0, rndClips.Length);
		
		if(talkIndex >= 0 && Random.Range(0, 3) == 1)
		{
			rndIndexClip = talkIndex;
		}
		
		m_currentClip = rndClips[rndIndexClip];
		animation.CrossFade(m_currentClip.name, 0.2f);
		m_currentIndexClip = rndIndexClip;
		if(m_currentIndexClip == talkIndex)
        {
            m_characterAudio.PlayPhrases();
            m_isPlayPhrase        = true;
        }
		// rndLoopClips and rndEndClips must cover every rndClips index; a null loop entry marks a
		// single clip.
		if(rndLoopClips[m_currentIndexClip] != null)
			m_isThreePhaseClip = true;
		else 
			m_isThreePhaseClip = false;
		m_clipPhase       = 0;
		enabled           = true;
		InitTime();
	}
	
	public void Stop()
	{
		if(m_currentClip != null)
		{
			animation.Stop(m_currentClip.name);
			m_characterAudio.source.Stop();
			m_isPlayPhrase = false;
			m_currentClip = null;
			enabled = false;
		}
		
	}
	
	public bool IsPlayAnim()
	{
		if(m_currentClip != null)
			return true;
		return false;
	}
	
	/// <summary>
	/// True only while no clip is active and the wait has passed.
	/// </summary>
	public bool IsReachedTime()
	{
		if(m_currentClip == null)
		{
			if((Time.time - m_startTime) > m_minTime)
			{
				return true;
			}
			return false;
		}
		return false;
	}
	
	
	
	/// <summary>
	/// The int Random.Range excludes its upper bound, so the wait is 6 to 10 whole seconds plus
	/// increase.
	/// </summary>
	public void InitTime(int increase = 0)
	{
		m_startTime = Time.time;
		m_minTime = Random.Range(6 + increase, 11 + increase);
		
	}
	
}
