/*
 * Stamps decals onto the character model by projecting marker transforms through a temporarily
 * orthographic main camera, then hands the camera back to the scene. GenerageDecals caches the
 * Character, sets its yaw, and walks the DecalTarget children of each decalTargetParents entry,
 * turning the camera to face a marker's side whenever that side changes. Each marker's viewport
 * position, with a small random jitter, goes to DecalSystem. GenerageDecals must run before
 * GenerateDecal or GenerateDecalFromTransforms, because it sets m_character and the jitter size.
 */
using UnityEngine;

public class CharacterGenerateDecals : MonoBehaviour 
{
	public Transform head;
	public Transform pelvis;
	
	public Transform spinne;
	public Transform leftArm;
	public Transform leftForearm;
	public Transform rightArm;
	public Transform rightForearm;
	public Transform leftThigh;
	public Transform leftCalf;
	public Transform rightThigh;
	public Transform rightCalf;

	public Transform[] decalTargetParents;

	private Character m_character;

	/// <summary>
	/// Half-width of the viewport jitter, set to 0.012 in GenerageDecals; until then it is 0 and
	/// there is no jitter.
	/// </summary>
	private float m_sizeRandom;

	public float characterYawOffset;
	public void GenerageDecals()
	{
		m_sizeRandom = 0.012f;

		m_character = GetComponent<Character>();

		Vector3 targetPos = m_character.transform.position;
		// The camera starts 10 units along z and 0.42 up from the character. Because tempSide
		// starts as SD_FRONT and the camera only moves on a side change, leading front markers use
		// this placement.
		targetPos.z += 10;
		targetPos.y += 0.42f;

		Camera.main.orthographic = true;
		// An orthographic size of 0.5 gives a view one unit tall, so viewport coordinates map to
		// the model without perspective.
		Camera.main.orthographicSize = 0.5f;

		Camera.main.transform.position = targetPos;

		DecalSystem.SideDecal tempSide = DecalSystem.SideDecal.SD_FRONT;

		CharacterSetYaw(characterYawOffset);
		
		foreach (var decalTargetParent in decalTargetParents) 
		{
			for (int i = 0; i < decalTargetParent.childCount; i++) 
			{
				var t = decalTargetParent.GetChild (i);
				var decalTarget = t.GetComponent<DecalTarget>();
				if(decalTarget)
				{
					// The camera is re-posed only when a marker's side differs from the previous
					// one; for example, markers ordered front, front, left cause one move.
					if(decalTarget.sideDecal != tempSide)
					{
						switch(decalTarget.sideDecal)
						{
						case DecalSystem.SideDecal.SD_FRONT:
							Camera.main.transform.forward = new Vector3(0.0f, 0.0f, -1.0f);
							Camera.main.transform.position = new Vector3(0, 0, 5);
							break;
						case DecalSystem.SideDecal.SD_LEFT:
							Camera.main.transform.forward = new Vector3(1.0f, 0.0f, 0.0f);
							Camera.main.transform.position = new Vector3(-5.0f, 0, 0);
							break;
						case DecalSystem.SideDecal.SD_RIGHT:
							Camera.main.transform.forward = new Vector3(-1.0f, 0.0f, 0.0f);
							Camera.main.transform.position = new Vector3(5.0f, 0, 0);
							break;
						case DecalSystem.SideDecal.SD_BACK:
							Camera.main.transform.forward = new Vector3(0.0f, 0.0f, 1.0f);
							Camera.main.transform.position = new Vector3(0, 0, -5);	
							break;
						}	
					}					
					
					GenerateDecal(decalTarget.transform, decalTarget.target, decalTarget.sideDecal);
					tempSide = decalTarget.sideDecal;
				}		
			}
			// Each marker parent is destroyed once all of its children have been projected.
			Destroy(decalTargetParent.gameObject);
		}

		// Restores the camera: it faces -z, sits at the CameraTarget-tagged object, becomes
		// perspective, and takes CameraInit's field of view if that component exists. The target
		// object is then destroyed.
		Camera.main.transform.forward = new Vector3(0.0f, 0.0f, -1.0f);

		GameObject cameraTarget = GameObject.FindGameObjectWithTag("CameraTarget");
		CameraInit cameraInit = cameraTarget.GetComponent<CameraInit>();

		Camera.main.transform.position = cameraTarget.transform.position;
		Camera.main.orthographic = false;

		if (cameraInit)
		{
			Camera.main.fieldOfView = cameraInit.fieldOfView;
		}

		Destroy (cameraTarget);
	}
	
	public void GenerateDecalFromTransforms(Transform[] targets, Transform boneTarget, DecalSystem.SideDecal typeSide)
	{
		foreach (Transform t in targets) 
		{
			GenerateDecal(t, boneTarget, typeSide);
			Destroy(t.gameObject);
		}
	}
	
	/// <summary>
	/// The viewport x and y are jittered independently, and the bone target and side are passed to
	/// DecalSystem unchanged.
	/// </summary>
	public void GenerateDecal(Transform target, Transform boneTarget, DecalSystem.SideDecal typeSide)
	{
		Vector3 v = Camera.main.WorldToViewportPoint(target.position);
		v.x += RandomFromCenter(0);
		v.y -= RandomFromCenter(0);
	

		Singleton<DecalSystem>.Instance.GenerateDecal(m_character.model, boneTarget, v, typeSide);
	}

	/// <summary>
	/// With val 0 and m_sizeRandom 0.012, the result is uniform in [-0.012, 0.012].
	/// </summary>
	public float RandomFromCenter(float val)
	{
		return Random.Range(val -  m_sizeRandom, val + m_sizeRandom);
	}

	public void CharacterSetYaw(float yaw)
	{
		// Only the y angle is replaced; pitch and roll are kept.
		Vector3 eulerAngle = m_character.transform.eulerAngles;
		eulerAngle.y = yaw;
		m_character.transform.eulerAngles = eulerAngle;
	}
}
