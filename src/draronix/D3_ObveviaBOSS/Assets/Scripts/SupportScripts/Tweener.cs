using UnityEngine;
using System.Collections;

public class Tweener : MonoBehaviour {

	[HideInInspector]
	public 	Vector3				sourcePosition;		//позиция объекта для проигрывания
	[HideInInspector]
	public	Quaternion			sourceRotation;		//поворот объекта
	
	//Выполняется в найсолько завершения анимации всех твинов
	public 	delegate 			void			delegateOnComplete();
	public 					delegateOnComplete	OnComplete;
	
	
	public 	float				moveSpeed = 1f;		//в сек
	public 	float				rotateSpeed = 1f;	//в сек
	
	private	Transform			m_parent;
	
	private	Hashtable			m_argRotate = new Hashtable();
	private	Hashtable			m_argPosition = new Hashtable();
	
	[HideInInspector]
	public	Vector3				localPosition;
	
	void Start () {
		enabled = false;
		m_parent = transform.parent;
		
		// Built once here. Play updates only rotation and position, so later changes to moveSpeed
		// or rotateSpeed have no effect. Both values are tween durations in seconds.
		m_argRotate.Add("time", rotateSpeed);
		m_argRotate.Add("easetype", iTween.EaseType.linear);
		m_argRotate.Add("rotation",	sourceRotation.eulerAngles);
		
		
		m_argPosition.Add("position",	sourcePosition);
		m_argPosition.Add("time", moveSpeed);
		m_argPosition.Add("easetype", iTween.EaseType.linear);
	}
	

	void Update () {
		// iTween.tweens is global, so OnComplete waits for every running tween, not just this
		// object's.
		if (iTween.tweens.Count == 0){
			enabled = false;
			
			if (OnComplete != null){
				OnComplete();
			}
		}
	}
	
	//Рассчитываются параметры с которыми анимация будет воспроизводиться на протяжении всей игры
	public	void	Calculate (Transform _transform, Transform relativeTransform = null){
		sourcePosition 	= _transform.position;
		sourceRotation  = _transform.rotation;

		
		if (relativeTransform != null){
			localPosition   = sourcePosition - relativeTransform.position;
		}
	}
	
	
	//Воспроизведение анимации объекта по параметрам(метод Calculate(...))
	public	void	Play(){
		enabled = true;
		
		// Kinematic and detached while tweening. Stop restores physics, but only RetrieveParent
		// restores the parent.
		rigidbody.isKinematic = true;
		transform.parent	  = null;
		
		m_argRotate["rotation"] = sourceRotation.eulerAngles;
		iTween.RotateTo(gameObject, m_argRotate);
		
		m_argPosition["position"] = sourcePosition;
		iTween.MoveTo(gameObject, m_argPosition);
	}
	
	//Возвращаем объекту родителя
	public	void	RetrieveParent(){
		transform.parent = m_parent;
	}
	
	//Вызываем при выключении/смене объекта
	public	void	Stop(){
		iTween.Stop(gameObject);
		rigidbody.isKinematic = false;
		enabled	= false;
	}
}
