using UnityEngine;


public class Utils : MonoBehaviour {

	//рекурсивно.
	//если в children <name> ->	то возвращается этот children
	//NOTE: если задан isInChildren = false,  то поиск производится только в children root
	public	static	GameObject	GetChildByName(GameObject root, string name, bool isCheckInChildren = true){
		GameObject go = null;
		
		for (int i = 0; i < root.transform.childCount; i++){
			GameObject child = root.transform.GetChild(i).gameObject;
			if (child.name == name){
				go = child;
				break;
			}
			else{
				if (isCheckInChildren){
					go = GetChildByName(child, name, isCheckInChildren);
					if (go != null){
						break;
					}
				}
			}
		}
		return go;
	}
	
	
	//В зависимости от платформы, возвращает путь к папке StreamingAssets
	public 	static	string	GetStreamingAssets(){
    	switch (Application.platform) {
        //Редакторы и десктопные плееры
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.WindowsEditor:
        case RuntimePlatform.WindowsPlayer:
        case RuntimePlatform.OSXPlayer:
            return Application.dataPath + "/StreamingAssets/";
        case RuntimePlatform.IPhonePlayer:
            return Application.dataPath + "/Raw/";
        case RuntimePlatform.Android:
            // On Android this is a jar URL inside the package, not a plain file path.
            return "jar:file://" + Application.dataPath + "!/assets/";
        default:
            return Application.dataPath + "/StreamingAssets/";
		}
	}
	
	//поворачиваем вектор на угол angle
	public	static Vector3	RotateVector(Vector3 vec, float angle){
		Vector3 d = vec;
		d.x = vec.x * Mathf.Cos(angle) - vec.y * Mathf.Sin(angle);
		d.y = vec.x * Mathf.Sin(angle) + vec.y * Mathf.Cos(angle);

		return d;
	}
	
	//приращение в процентах -> возвращает процент (max - min) / min * 100
	public 	static	float	RelPrecent(float min, float max){
		float result = (max - min) / min * 100f;
		return result;
	}
	
	// значение, уменьшенное на precent процентов
	public 	static	float	ValuePrecent(float val, float precent){
		float result = val - val / 100f * precent;
		return result;
	}
}
