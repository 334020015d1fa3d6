/*
 * Drives a slappable ragdoll character through four states: scripted animation, free ragdoll,
 * dragged ragdoll and waking up. Slides reported by the slider controller pick a left or right hit
 * animation and deal damage after a short delay, while collisions reported by bones deal damage
 * and add decals. When strength reaches zero the character goes ragdoll, and a coroutine counts
 * down on the GUI timer before restoring full strength, which hides decals and drops stuck
 * weapons. While free with strength left, the ragdoll wakes back into animation once its bodies
 * stay slow long enough. CharacterAnimation plays random clips only in the animation state, and
 * SetAnimState always forces that state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Character : Singleton<Character>, ISlideListener 
{    
    /// <summary>
    /// CS_ANIM leaves the pose to the Animation component; both ragdoll states make the bodies
    /// non-kinematic; CS_WAKEUPING hands the pose back through RagdollToAnim.
    /// </summary>
    public enum CharState{
        CS_ANIM,
        CS_RAGDOLL_FREE,
        CS_RAGDOLL_DRAG,
        CS_WAKEUPING,
    }
	
	/// <summary>
	/// Which of the three clips was last cross-faded to; _UpdateAnim returns a finished hit to
	/// idle.
	/// </summary>
	public enum CharAnimState{
		CAS_IDLE,
		CAS_LEFT_HIT,
		CAS_RIGHT_HIT
	}
	
	public delegate void delegateCharacterAttacked();
	public delegate void delegateSlideOnChar();
	
	//references to ragdoll bodies and colliders
	public List<Rigidbody> ragdollRigidBodies;
	public List<Collider> ragdollColliders;
	/// <summary>
	/// When false, OnSlide ignores every slide.
	/// </summary>
	public bool isSlapped                 = true;
	public LayerMask charMask;
	
	//is set when the doll is hit
	private Vector3 m_pickPosition;
	
	/// <summary>
	/// When true, Start replaces each ragdoll body's constraints with FreezePositionZ alone.
	/// </summary>
	public System.Boolean allBodyFreezePositionZ;
	public AnimationClip idleAnim;    
	private Joint        m_jointDrag;
	public AnimationClip leftHitAnim;    
	public AnimationClip rightHitAnim;    
	public AnimationClip[] rndClips;
	public ParticleEmitter sparkEmitter;
	public GameObject model;
	public Transform pelvis;

	public bool isUseOtherParticleOnBulletHit = false;
	
	[HideInInspector]
	public bool isUpdatePicked;
	
	public delegateCharacterAttacked notyfiCharacterAttacked;
	public JointObject jointObject;
	
	public float strength;
	/// <summary>
	/// Seconds the free ragdoll must stay slow before it wakes up.
	/// </summary>
	public float m_maxTimeRagdollSleep = 4;
	private GameObject         m_pickedObject;
	private Hashtable          m_argMoveJointObject = new Hashtable();
	public float decalStrenth = 10;
	
	/// <summary>
	/// Current strength, from strength down to 0; clamped to exactly 0 when the restore countdown
	/// starts.
	/// </summary>
	private float              m_strength;
    private Vector4            m_limitPosLeftJointOjbect;
	private Vector3            m_limitPosRightJointOjbect;
	private Vector3            m_limitPosTopJointOjbect;
	private Vector3            m_limitPosBottomJointOjbect;
	
	/// <summary>
	/// Set when strength is restored from zero, so the next wake-up plays the wake-up sound.
	/// </summary>
	private bool               m_isReestablishedFromDie;
	/// <summary>
	/// Whether m_timeRagdollSleep holds the moment the free ragdoll settled; cleared whenever a
	/// body moves fast again.
	/// </summary>
	private bool               m_isSetTimeRagdollSleep;
	private float              m_timeRagdollSleep;
	
    private RagdollToAnim      m_ragdollToAnimComponent;
	private CharacterAnimation m_characterAnimation;
	
	public SliderController 	sliderController;
	
	private CharAnimState      m_charAnimState                  = CharAnimState.CAS_IDLE;
	private CharState          m_charState                      = CharState.CS_ANIM;
    public CharState           charState { get { return m_charState; } }
	public CharAnimState       charAnimStae { get { return m_charAnimState; } }
    public bool                isNotFullStrength { get { if (m_strength < strength) { return true; } return false; } }
	/// <summary>
	/// Returns 0 when strength is gone; e.g. strength 20 and m_strength 5 gives 25.
	/// </summary>
	public float               percentStrength { get { float strength = 0.0f; if (m_strength > 0.0f) { strength = (m_strength / this.strength * 100.0f); } return strength; } }
	public bool                IsZeroStrength { get { if (m_strength > 0.0f) { return false; } return true; } }
	public delegateSlideOnChar eventOnSlideOnChar;
	
	private float              m_lastStrenthWhenAddedDecal;
	/// <summary>
	/// Time of the last decal; decals are limited to one per 0.9 seconds.
	/// </summary>
	private float              m_lastTimeWhenAddedDecal = 0;
	
	private HingeJoint         pickJoint;
	/// <summary>
	/// True while the restore coroutine runs, so further zero-strength hits don't start another.
	/// </summary>
	private bool               m_startReestablishStrength = false;
	private GuiTimer m_guiTimer;
	/// <summary>
	/// Set when strength is restored during a ragdoll state; WakeUpFromNirvana then drops the stuck
	/// weapons.
	/// </summary>
	private bool m_isReestablished = false;
	
	/// <summary>
	/// Counts hits taken at zero strength; each one adds a second to the restore countdown.
	/// </summary>
	private int m_reestablishIndex = 0;
	
	[HideInInspector]
	public List<WeaponStuckBehavior> 		   stuckWeapons;
	
	
	private int numWeapon = 0;
	
	private CharacterAudio m_characterAudio;
	
	
	/// <summary>
	/// Starts with kinematic bodies so the animation drives the pose, full strength, hit clips at
	/// double speed and the timer hidden. Rigidbodies and colliders of every CharacterBone child
	/// are appended, without duplicates, to whatever the inspector lists already hold.
	/// </summary>
	private void Awake()
	{
		// Acts only on bodies already in the inspector list, because the bone bodies are added
		// further down.
		BodiesDeactivate();
		
		m_strength = strength;
		
		m_lastStrenthWhenAddedDecal = strength;
		animation[leftHitAnim.name].speed = 2.0f;
		animation[rightHitAnim.name].speed = 2.0f;
		isUpdatePicked = true;
		enabled        = true;
		isUpdatePicked = false;
		m_isReestablished = false;
		m_reestablishIndex = 0;
		
		m_characterAudio = GetComponent<CharacterAudio>();
		
		m_characterAnimation = GetComponent<CharacterAnimation>();
		
		// A GuiTimer must exist in the scene, since Hide is called on the result at once.
		m_guiTimer = (GuiTimer)FindObjectOfType(typeof(GuiTimer));
		
		m_guiTimer.Hide();
		
		//get references to ragdoll bodys and collider
		CharacterBone[] characterBones = gameObject.GetComponentsInChildren<CharacterBone>();
		
		foreach(CharacterBone currCharacterBone in characterBones)
		{
			if(currCharacterBone.rigidbody != null && !ragdollRigidBodies.Contains(currCharacterBone.rigidbody))
				ragdollRigidBodies.Add(currCharacterBone.rigidbody);
		
			if(currCharacterBone.collider != null && !ragdollColliders.Contains(currCharacterBone.collider))
				ragdollColliders.Add(currCharacterBone.collider);
					
		}
		
	}
	
	/// <summary>
	/// Puts the character in idle, swaps the jointObject prefab for a scene instance used by
	/// dragging, and registers for slides. InitTime(5) makes the first random clip wait 11 to 15
	/// whole seconds.
	/// </summary>
	private void Start()
	{
		SetAnimState(CharAnimState.CAS_IDLE);
		
		
		
        //If value Z position for all bodies froze - patch for physics engine
	    if(allBodyFreezePositionZ)
	    {
	        ragdollRigidBodies.ForEach(p=>
	        {
	            p.constraints = RigidbodyConstraints.FreezePositionZ;
	        });
	    }
        
        //Get component RagdollToAnim
	    m_ragdollToAnimComponent = GetComponent<RagdollToAnim>();
        
        //create instance JointObject
   		jointObject = ((GameObject)Instantiate(jointObject.gameObject)).GetComponent<JointObject>();
		
		GetComponent<CharacterGenerateDecals>().GenerageDecals();
		m_characterAnimation.InitTime(5);
		sliderController.AddListener(this);
	}

	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			GetComponent<CharacterGenerateDecals>().GenerageDecals();
		}



		switch (m_charState)
        {
		   case CharState.CS_ANIM:
				// Starts a random clip once no clip is active and the wait set by InitTime has
				// passed.
				if(m_characterAnimation.IsReachedTime())
					m_characterAnimation.PlayAnim();
		   break;
		   case CharState.CS_RAGDOLL_FREE:
				// At zero strength the free ragdoll never wakes itself; the restore coroutine
				// handles that.
				if(m_strength > 0.0f)
				{
					int numSleep = 0;
					foreach(Rigidbody currBody in ragdollRigidBodies)
					{
						if(currBody.velocity.magnitude < 1.5f)
							numSleep++;
					}
					
					// Needs exactly 11 bodies below 1.5 speed; the timer is stamped on the first
					// such frame and any faster body resets it. With m_maxTimeRagdollSleep 4, it
					// wakes about 4 s after settling.
					if(numSleep == 11)
				    {
						if(!m_isSetTimeRagdollSleep)
						{
							m_isSetTimeRagdollSleep = true;
							m_timeRagdollSleep = Time.time;
						}
						
						if(Time.time - m_timeRagdollSleep > m_maxTimeRagdollSleep)
							SetState(CharState.CS_WAKEUPING);						
					}
				    else
					{
						m_isSetTimeRagdollSleep = false;
					}
				}
		   break;
		   case CharState.CS_RAGDOLL_DRAG:
		   break;
		   case CharState.CS_WAKEUPING:
		   break;
        }
		
		_UpdateAnim();
	}
	
	/// <summary>
	/// Enables physics for all ragdoll bodies (isKinematic = false)
	/// </summary>
	public void BodiesActivate()
	{
	    ragdollRigidBodies.ForEach(p=>
	    {
	        p.isKinematic = false;
	    });
	    // Stopping the animation keeps it from overriding the bones that physics now moves.
	    animation.Stop();
	}
	
	/// <summary>
	/// Disables physics for all ragdoll bodies (isKinematic = true)
	/// </summary>
	public void BodiesDeactivate()
	{
		ragdollRigidBodies.ForEach(p=>
	    {
	        p.isKinematic = true;
	    });
	}
	
	/// <summary>
	/// Needs a body connected to the joint object by UpdatePickRagdoll beforehand.
	/// </summary>
	public void UpdateDragRagdoll(Vector3 screenDownPosition)
	{
		jointObject.Drag(screenDownPosition);
	}
	
	/// <summary>
	/// Skipped while the input controller has focus. Sphere-casts a 0.04 radius up to 1000 units
	/// against charMask; on a hit it moves the joint object there and connects its drag joint to
	/// the hit body.
	/// </summary>
	public bool UpdatePickRagdoll(Vector3 screenDownPosition)
	{
		if(!Singleton<InputController>.Instance.isFocus)
	    {
	        Ray ray        = Camera.main.ScreenPointToRay(screenDownPosition);
	        var hit        = new RaycastHit();
	        bool isHitBody = Physics.SphereCast(ray, 0.04f, out hit, 1000, charMask);

	        if(isHitBody)
	        {
				m_pickPosition = hit.point;
	            jointObject.transform.position    = hit.point; 
	            jointObject.jointDrag.connectedBody = hit.rigidbody;
                // Colliders on charMask are expected to carry a rigidbody, or this dereference
                // throws.
                m_pickedObject                      = hit.rigidbody.gameObject;
	            return true;
	        }
	    }
	    return false;
	    
	}
	
	/// <summary>
	/// Same cast as UpdatePickRagdoll, but it only tests for a hit and leaves the joint untouched.
	/// </summary>
	public bool PickRagdoll(Vector3 screenDownPosition)
	{
        Ray ray        = Camera.main.ScreenPointToRay(screenDownPosition);
        bool isHitBody = Physics.SphereCast(ray, 0.04f, 1000, charMask);
	    
	    return isHitBody;
	}
	
	/// <summary>
	/// Starts the blend from ragdoll back to animation and resets the random clip wait to 6 to 10
	/// seconds.
	/// </summary>
	public void WakeUpFromNirvana()
	{
		m_ragdollToAnimComponent.Play();
		
		if(m_isReestablishedFromDie)
		{
			m_characterAudio.PlayWakeUp();
			m_isReestablishedFromDie = false;
		}
		
		if(m_isReestablished)
		{
			// Invoked by name 0.1 s later, dropping weapons kept back by a restore that happened
			// during a ragdoll state.
			Invoke("DropStuckWeapons", 0.1f);
			m_isReestablished = false;
		}
		
		
		m_characterAnimation.InitTime(0);
	}
	
	/// <summary>
	/// Restores full strength, hides every decal, resets the extra countdown seconds, stops
	/// non-kinematic bodies and cancels the countdown.
	/// </summary>
	public void ReestablishAllStrength()
	{
		if(m_strength <= 0.0f)
		{
			m_isReestablishedFromDie = true;
			m_guiTimer.Hide();
		}
		
		m_strength                  = strength;
		m_lastStrenthWhenAddedDecal = strength;
		
		// Marked as started without restamping, so the free ragdoll can wake as soon as all bodies
		// are slow if the last stamp is older than m_maxTimeRagdollSleep.
		m_isSetTimeRagdollSleep = true;
		
		
		Singleton<DecalSystem>.Instance.HideAllDecals();
		
		m_reestablishIndex = 0;
		foreach(Rigidbody rb in ragdollRigidBodies)
		{
			if(!rb.isKinematic)
				rb.velocity = Vector3.zero;
		}
		
		// Stopping by name works because the countdown was started by name in Damage.
		StopCoroutine("CoroutineReestablishStregth");
		m_startReestablishStrength = false;
		if(m_charState == CharState.CS_ANIM || m_charState == CharState.CS_WAKEUPING)
		{
			DropStuckWeapons();
		}
		else
		{
			m_isReestablished = true;
		}
	}
	
	/// <summary>
	/// Detaches each weapon, makes it physical on layer 15 and kicks it with a random acceleration,
	/// x in -25..25 and y in 100..150. An exception from one weapon is swallowed so the rest still
	/// drop, and the list is emptied afterwards.
	/// </summary>
	public void DropStuckWeapons()
	{
		foreach(WeaponStuckBehavior wpn in stuckWeapons)
		{
			try{
				wpn.rigidbody.isKinematic = false;
				wpn.gameObject.layer = 15;
				wpn.gameObject.transform.parent    = null;
				wpn.rigidbody.velocity = Vector3.zero;
				
				Vector3 f = Vector3.zero;
				f.x += Random.Range(-25f, 25f);
				f.y += Random.Range(100f, 150f);
				wpn.rigidbody.AddForce(f, ForceMode.Acceleration);
			}
			catch(System.Exception){
			}			
		}
		stuckWeapons.Clear();
		
	}
	
	
	/// <summary>
	/// With strength left, a hit resets the random clip wait, notifies listeners and subtracts
	/// power; at zero, a hit lengthens the countdown by a second. E.g. strength 3 and power 5 gives
	/// -2: death sound, a 15 s timer, ragdoll and a clamp to 0.
	/// </summary>
	public void Damage(float power)
	{
		float lasStrendh = m_strength;
		if(m_strength > 0.0f)
		{
			m_characterAnimation.InitTime(0);
            if(notyfiCharacterAttacked != null) { notyfiCharacterAttacked(); }
		    m_strength -= power;
		}
		else
		{
			m_reestablishIndex++;
			m_guiTimer.AddLable(1);
		}
		
	    if(m_strength <= 0.0f)
	    {
			// Only the hit that takes strength across zero plays the death sound and shows the
			// timer.
			if(lasStrendh > 0.0f )
			{
				m_characterAudio.PlayDie();
				m_guiTimer.Show(15+m_reestablishIndex);
			}
			
			if(!m_startReestablishStrength)
			{
		
		        if(m_charState == CharState.CS_WAKEUPING)
		            m_ragdollToAnimComponent.Stop();
		
		        // A dragged ragdoll stays dragged when knocked out.
		        if(charState != CharState.CS_RAGDOLL_DRAG)
		            SetState(CharState.CS_RAGDOLL_FREE);

			
				m_startReestablishStrength = true;
				StartCoroutine("CoroutineReestablishStregth");
	    	    m_strength = 0.0f;
			}
	    }else{		
			// Reached only while strength stays above zero.
			m_characterAudio.PlayHit();
		}
	}
	
	/// <summary>
	/// Damage is applied before the decal so the throttle and the recorded strength see the new
	/// value; GetSide returns true in every shown branch, so a decal is added whenever the throttle
	/// allows.
	/// </summary>
	public void Damage(CharacterBone bone, float power, Vector3 point, Vector3 direction)
	{
		Damage(power);
		if(Time.time - m_lastTimeWhenAddedDecal > 0.9f)
		{
			m_lastTimeWhenAddedDecal    = Time.time;
			m_lastStrenthWhenAddedDecal = m_strength;
			DecalSystem.SideDecal sideDecal;
			if(bone.GetSide(point,out sideDecal))
				Singleton<DecalSystem>.Instance.AddDecal(bone.transform, sideDecal);
		}
	}
	
	public void OnSlideBegin(Vector3 pos)
	{
	}

	/// <summary>
	/// Acts only in CS_ANIM with slapping enabled, a slide longer than 100, no input focus and no
	/// random clip playing, and only when a 0.1 sphere-cast at the current point hits the
	/// character.
	/// </summary>
	public void OnSlide(Vector3 startPos, Vector3 currPos, SliderTouch touch)
	{
		if(isSlapped && 
			Vector3.Distance(startPos, currPos) > 100 && 
			m_charState != CharState.CS_RAGDOLL_DRAG && 
			m_charState == CharState.CS_ANIM &&
			!Singleton<InputController>.Instance.isFocus &&
			!m_characterAnimation.IsPlayAnim())
		{
	        Ray ray = Camera.main.ScreenPointToRay(currPos);
	        if (Physics.SphereCast(ray, 0.1f, 1000, charMask))
	        {

				Vector3 forceVector = (currPos - startPos).normalized;
				// A positive x slide plays the right hit, anything else the left; repeating the
				// current side is ignored, switching sides fades over 0.6 s and leaving idle fades
				// over 0.
				if(forceVector.x > 0){

					if(m_charAnimState != CharAnimState.CAS_RIGHT_HIT)
					{
						float fadeLength = 0;
						if(m_charAnimState == CharAnimState.CAS_LEFT_HIT)
							fadeLength = 0.6f;

						SetAnimState(CharAnimState.CAS_RIGHT_HIT, fadeLength);
						// Damage 1 and money arrive 0.1 s after the hit animation starts.
						StartCoroutine(CoroutineDelayDamage(0.1f));
					}
				}
				else{
					if(m_charAnimState != CharAnimState.CAS_LEFT_HIT)
					{
						float fadeLength = 0;
						if(m_charAnimState == CharAnimState.CAS_RIGHT_HIT)
							fadeLength = 0.6f;

						SetAnimState(CharAnimState.CAS_LEFT_HIT, fadeLength);
						StartCoroutine(CoroutineDelayDamage(0.1f));
					}
				}
				// Fires for every slide that hits the character, even when the hit animation isn't
				// restarted.
				if(eventOnSlideOnChar != null)
		            eventOnSlideOnChar();
	        }			
		}
	}

	public void OnSlideEnd(Vector3 pos)
	{
	}

	public void OnTap(Vector3 pos)
	{
	}
	
	/// <summary>
	/// Entry actions run before m_charState is overwritten, so the checks inside still see the
	/// previous state. CS_ANIM has no entry action, so bodies are not made kinematic here.
	/// </summary>
	public void SetState(CharState state)
	{
		switch (state)
        {
            case CharState.CS_ANIM:

            break;

            case CharState.CS_RAGDOLL_FREE:
				m_isSetTimeRagdollSleep = false;

				if(m_charState == CharState.CS_ANIM)
				{
					m_characterAnimation.Stop();
					// The ragdoll starts from the first idle frame rather than a random clip's
					// pose.
					gameObject.SampleAnimation(idleAnim, 0);
				}
				BodiesActivate();
				m_ragdollToAnimComponent.Stop();
				
				// Only the free state disconnects the drag joint; the drag state keeps the picked
				// body attached.
				jointObject.jointDrag.connectedBody = null;
            break;

            case CharState.CS_RAGDOLL_DRAG:
				if(m_charState == CharState.CS_ANIM)
				{
					m_characterAnimation.Stop();
					gameObject.SampleAnimation(idleAnim, 0);
				}

				BodiesActivate();
				m_ragdollToAnimComponent.Stop();
            break;

            case CharState.CS_WAKEUPING:
				
				WakeUpFromNirvana();
            break;
        }
		m_charState = state;
	}
	
	/// <summary>
	/// A running random clip is stopped and the fade forced to 0.5 s, overriding the caller's
	/// value.
	/// </summary>
	public void SetAnimState(CharAnimState state, float fadeLength = 0.0f)
	{
		if(m_characterAnimation.IsPlayAnim())
		{
			m_characterAnimation.Stop();
			fadeLength = 0.5f;
		}
		switch (state)
        {
            case CharAnimState.CAS_IDLE:
       			animation.CrossFade(idleAnim.name, fadeLength);
            break;
            case CharAnimState.CAS_LEFT_HIT:
				animation.CrossFade(leftHitAnim.name, fadeLength);
            break;
            case CharAnimState.CAS_RIGHT_HIT:
       			animation.CrossFade(rightHitAnim.name, fadeLength);
            break;
        }
		SetState(CharState.CS_ANIM);
		
		m_charAnimState = state;
	}
	
	private void _UpdateAnim()
	{
		if(m_charState == CharState.CS_ANIM)
		switch (m_charAnimState)
        {
			case CharAnimState.CAS_LEFT_HIT:
			case CharAnimState.CAS_RIGHT_HIT:
				// Once a hit clip has finished, the character returns to idle.
				if(!animation.isPlaying)
					SetAnimState(CharAnimState.CAS_IDLE);
					
			break;
		}
	}
	
	/// <summary>
	/// Measured in real time, so time scale does not affect it. The deadline 15 +
	/// m_reestablishIndex is reread each step, so hits during the countdown extend it. E.g. index 2
	/// and 4.3 s elapsed gives |4.3 - 17| = 12.7, shown as 13.
	/// </summary>
	public IEnumerator CoroutineReestablishStregth()
	{
		float delay = 15;
		float beginTime = Time.realtimeSinceStartup;
		
		while(true){
			
			if(Time.realtimeSinceStartup - beginTime > (delay + m_reestablishIndex)){
				
				m_startReestablishStrength = false;
				m_guiTimer.Hide();
				ReestablishAllStrength();
				yield break;	
			}
			
			int second = Mathf.Abs(System.Convert.ToInt32((Time.realtimeSinceStartup - beginTime) - (delay + m_reestablishIndex)));
			m_guiTimer.SetLable(second);
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Started from the enumerator rather than by name, so the name-based StopCoroutine can't
	/// cancel it.
	/// </summary>
	public IEnumerator CoroutineDelayDamage(float delay)
	{
		yield return new WaitForSeconds(delay);	
		Damage(1.0f);
		Singleton<MoneyBar>.Instance.AddMoney(5);
	}
	
	public Vector3 GetPosition()
	{
		Vector3 pos = transform.position;
		pos.y += 0.5f;
		
		return pos;
	}
	
	/// <summary>
	/// Only impacts above 6 knock weapons off. Strength is the pelvis squared speed capped at 5
	/// plus 0..1, and direction is the pelvis velocity direction plus 0..5 on x and y. E.g. impact
	/// 8 and pelvis speed 3 gives 9, capped to 5, plus 0.4, so the acceleration is direction ×
	/// 43.2.
	/// </summary>
	public void HitOnGround(float impat)
	{
		if(impat > 6)
		{
			
			foreach(WeaponStuckBehavior wpn in stuckWeapons)
			{
				try
				{
					wpn.rigidbody.isKinematic = false;
					wpn.gameObject.layer = 15;
					wpn.weapon.CharCollisionDelay(0.7f);
					wpn.gameObject.transform.parent    = null;
					wpn.rigidbody.velocity = Vector3.zero;
					
					float forceMagnitude = pelvis.rigidbody.velocity.sqrMagnitude;
					if(forceMagnitude > 5)
						forceMagnitude = 5;
					forceMagnitude += Random.Range(0f, 1f);
					
					Vector3 direction = pelvis.rigidbody.velocity.normalized;
					direction.x += Random.Range(0f, 5f);
					direction.y += Random.Range(0f, 5f);
					Vector3 forceVector = direction*impat*forceMagnitude;
					wpn.rigidbody.AddForce(forceVector, ForceMode.Acceleration);
				}
				catch(System.Exception){
				}			
			}
			stuckWeapons.Clear();
		}
	}
	
	/// <summary>
	/// Does nothing when already free; by default it also leaves a drag alone, while passing false
	/// forces the free state even from a drag.
	/// </summary>
	public void RagdollFreeEnabled(bool isNotWhenDrag = true)
	{
		if(charState != CharState.CS_RAGDOLL_FREE)
            if(isNotWhenDrag)
            {
				if(charState != CharState.CS_RAGDOLL_DRAG)
					SetState(CharState.CS_RAGDOLL_FREE);
			}
			else
			{
				SetState(CharState.CS_RAGDOLL_FREE);
			}
	}
}
