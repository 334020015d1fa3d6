/*
 * Places the left, right and top border objects at the screen edges on the character's depth
 * plane, shifted by their factors, then hands their bounds to the scene's JointObject as drag
 * limits. All of this happens in Awake, so Character, the main camera and a JointObject must
 * already exist. bodyBottom is not moved here but is still read by JointObject.
 */
using UnityEngine;

public class ScreenColliders : Singleton<ScreenColliders> {
		
	public 	Transform	character;
	
	//объекты границ окна
	public	GameObject 	bodyLeft;
	public 	GameObject 	bodyRight;
	public 	GameObject	bodyTop;
	public 	GameObject 	bodyBottom;
	
	public	int			numLocationLayer;			//слой уровней персонажа
	
	public	float		leftFactor = 0.5f;			//на сколько смещать тело (+left, -rigth)
	public	float		rigthFactor = 0.5f;			
	public	float		topFactor = 0.5f;			//на сколько смещать тело вверх(+top) / вниз(-top)
	
	void Awake () {
		character = Character.Instance.transform;
			
		// Screen point (0, half height) at the camera-to-character z distance gives the left
		// edge's midpoint on the character's plane, which leftFactor then shifts.
		Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(0, Camera.main.GetScreenHeight() * 0.5f, Camera.main.transform.position.z - character.transform.position.z));
		pos.x -= leftFactor;
		
		bodyLeft.transform.position = pos;
		
		
		
		pos = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.GetScreenWidth(), Camera.main.GetScreenHeight() * 0.5f, Camera.main.transform.position.z - character.transform.position.z));
		pos.x += rigthFactor;
		
		bodyRight.transform.position = pos;
		
		
		
		pos = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.GetScreenWidth() * 0.5f, Camera.main.GetScreenHeight(), Camera.main.transform.position.z - character.transform.position.z));
		pos.y -= topFactor;
		
		bodyTop.transform.position = pos;
		
		//Вызываем Init объекта перетягивания объектов на экране для ограничений
		JointObject jo = (JointObject)FindObjectOfType(typeof(JointObject));
		jo.InitFromScreenColliders();
	}
}
