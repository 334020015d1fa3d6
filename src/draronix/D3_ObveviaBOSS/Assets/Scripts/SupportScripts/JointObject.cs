/*
 * Moves this object toward a screen point each drag call, clamped to a box taken from the screen
 * border colliders, through iTween. InitFromScreenColliders must run before Drag, because the
 * limits start at zero; ScreenColliders calls it from its Awake.
 */
using UnityEngine;
using System.Collections;

public class JointObject : MonoBehaviour {

	[HideInInspector]
	public 	Joint 		jointDrag;	//нужно для драга головы

	private Vector4		m_limitPosLeftJointOjbect;
	private Vector3		m_limitPosRightJointOjbect;
	private Vector3		m_limitPosTopJointOjbect;
	private Vector3		m_limitPosBottomJointOjbect;
	
	private Hashtable	m_argMoveJointObject = new Hashtable();

	void Start () {
		m_argMoveJointObject["easytype"] = iTween.EaseType.linear;
		jointDrag = GetComponent<Joint>();	//используется для драга головы
	}
	
	public	void	Drag (Vector3 screenPosition){

		// The depth passed is the camera-to-object z distance, so the point lands on the object's
		// plane; z is then set exactly.
		Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Camera.main.transform.position.z - transform.position.z));
		p.z = transform.position.z;
	
		//ограничиваем позиции оперной точки
		if (p.x > m_limitPosLeftJointOjbect.x){
			p.x = m_limitPosLeftJointOjbect.x;
		}
		else if (p.x < m_limitPosRightJointOjbect.x){
			p.x = m_limitPosRightJointOjbect.x;
		}
		
		if (p.y > m_limitPosTopJointOjbect.y){
			p.y = m_limitPosTopJointOjbect.y;
		}
		else if (p.y < m_limitPosBottomJointOjbect.y){
			p.y = m_limitPosBottomJointOjbect.y;
		}

				
		m_argMoveJointObject["position"] = p;
		// Move time scales with frame time: 100 × 0.016 gives 1.6 seconds at 60 frames per second.
		m_argMoveJointObject["time"] = 100f * Time.deltaTime;
		iTween.MoveUpdate(gameObject, m_argMoveJointObject);
	}
	
	public	void	InitFromScreenColliders(){
		ScreenColliders sc = ScreenColliders.Instance;

		// Left and top use their collider's minimum bound moved 0.1 lower, and right and bottom
		// use their maximum moved 0.1 higher, each on the axis it limits.
		float	factor = 0.1f;

		m_limitPosLeftJointOjbect 	= sc.bodyLeft.collider.bounds.min;
		m_limitPosLeftJointOjbect.x -= factor;
		
		m_limitPosRightJointOjbect				= sc.bodyRight.collider.bounds.max;
		m_limitPosRightJointOjbect.x		   += factor;
		
		m_limitPosTopJointOjbect 	= sc.bodyTop.collider.bounds.min;
		m_limitPosTopJointOjbect.y -= factor;
		
		m_limitPosBottomJointOjbect				  = sc.bodyBottom.collider.bounds.max;
		m_limitPosBottomJointOjbect.y		     += factor;
	}
}
