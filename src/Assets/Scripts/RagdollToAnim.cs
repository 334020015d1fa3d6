/*
 * Eases the ragdoll bodies back to an animation pose with Tweener components, then returns the
 * character to idle. Start samples animClip, computes each tweener against relativeTransform and
 * disables the script. Play clamps the start x away from two screen colliders, then shifts each
 * tweener's source x and plays firstTweener. When it finishes, every other tweener plays, and
 * after all of them complete, the parents are restored, the character is moved and its idle state
 * is set. Stop halts all tweeners and restores their parents.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RagdollToAnim : MonoBehaviour 
{
	private struct Orientation
	{
		public Vector3 position;
		public Quaternion rotation;

	}

	/// <summary>
	/// Gap kept between the start x and the screen body colliders in Play.
	/// </summary>
	public float borderMarginToRelTrans = 0.6f;

	public Vector3 offset = Vector3.zero;

	public AnimationClip animClip;

	public Tweener firstTweener;
	
	public Transform relativeTransform;

	private Dictionary<string, Orientation> m_transformBones = new Dictionary<string, Orientation>(); 

	private Character m_character;

	private List<Tweener> m_tweeners = new List<Tweener>();

	/// <summary>
	/// Completions of the m_tweeners entries during the current play.
	/// </summary>
	private int completeTweenerCount;

	// Use this for initialization
	void Start () 
	{
		m_character = GetComponent<Character>();

		// Sampling at 0.5 s poses the bones so that Calculate records this pose as the target.
		gameObject.SampleAnimation(animClip, 0.5f);

		foreach (var rigidBody in m_character.ragdollRigidBodies) 
		{
			var tweener = rigidBody.GetComponent<Tweener>();
			if(tweener)
			{
				tweener.Calculate(rigidBody.transform, relativeTransform);
				// firstTweener is kept out of the list and gets its own callback, which starts the
				// others.
				if(tweener != firstTweener)
				{
					m_tweeners.Add(tweener);
					tweener.OnComplete = OnCompleteTweener;
				}
			}
		}

		if(firstTweener)
		{
			firstTweener.Calculate(firstTweener.transform, relativeTransform);
			firstTweener.OnComplete = OnCompleteFirstTweener;
		}
	
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void Play()
	{
		enabled = true;
		
		completeTweenerCount = 0;

		Vector3 tempPosition = relativeTransform.position;

		// Example: with bodyLeft min.x 5, bodyRight max.x -5 and a margin of 0.6, x is limited to
		// between -5.6 and 4.4, so 7 becomes 4.4. This local offset is separate from the field of
		// the same name.
		float offset = Singleton<ScreenColliders>.Instance.bodyLeft.collider.bounds.min.x - borderMarginToRelTrans;
		if(tempPosition.x > offset)
		{
			tempPosition.x = offset;
		}

		offset = Singleton<ScreenColliders>.Instance.bodyRight.collider.bounds.max.x + borderMarginToRelTrans;
		if(tempPosition.x < offset)
		{
			tempPosition.x = offset;
		}

		Vector3 tempSourcePosition = firstTweener.sourcePosition;
		tempSourcePosition.x = tempPosition.x;
		firstTweener.sourcePosition = tempSourcePosition;

		foreach (var tweener in m_tweeners) 
		{
			tempSourcePosition = tweener.sourcePosition;
			// Each tweener keeps its local x distance from the first one.
			tempSourcePosition.x = tempPosition.x + tweener.localPosition.x;
			tweener.sourcePosition = tempSourcePosition;
		}
				
		if(firstTweener)
		{
			firstTweener.Play();	
		}
	}

	public void OnCompleteFirstTweener()
	{
		foreach (var tweener in m_tweeners) 
		{
			tweener.Play();		
		}
	}

	public void OnCompleteTweener()
	{
		completeTweenerCount++;

		// When the last tweener finishes, the count is reset so that Play can run again.
		if(completeTweenerCount >= m_tweeners.Count)
		{
			foreach (var tweener in m_tweeners) 
			{
				tweener.RetrieveParent();
			}
			
			firstTweener.RetrieveParent();

			completeTweenerCount = 0;

			Vector3 tempPos = m_character.transform.position;
			tempPos.x = firstTweener.transform.position.x;
			// This is the offset field, added after the character takes firstTweener's x.
			tempPos += offset;

			m_character.transform.position = tempPos;

			m_character.SetAnimState(Character.CharAnimState.CAS_IDLE, 0f);
		}
	}

	public void Stop()
	{
		firstTweener.Stop();
		firstTweener.RetrieveParent();
		
		foreach (var tweener in m_tweeners) 
		{
			tweener.Stop();
			tweener.RetrieveParent();
		}
	}
}
