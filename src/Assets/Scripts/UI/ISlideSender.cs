//Sender of the slider's touches
public interface ISlideSender
{
	void AddListener(ISlideListener listener);
	void RemoveListener(ISlideListener listener);
}
