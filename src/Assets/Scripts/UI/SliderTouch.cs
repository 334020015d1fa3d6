using UnityEngine;

//The touch that made a slide
public class SliderTouch
{
	public int idTouch;
	public float beginTime;
	public Vector3 beginPos;
}
