using UnityEngine;

//Listener of the slider's touches (character, weapon controller)
public interface ISlideListener
{
	void OnSlideBegin(Vector3 pos);
	void OnSlide(Vector3 startPos, Vector3 currPos, SliderTouch touch);
	void OnSlideEnd(Vector3 pos);
	void OnTap(Vector3 pos);
}
