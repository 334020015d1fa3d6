/*
 * Turns the first touch into begin, slide, tap and end events and passes them to every registered
 * ISlideListener. A new touch starts a gesture. While it moves, a slide is reported on each move
 * that is farther than minDistSlide from the start, until maxTimeSlide seconds have passed, which
 * ends the gesture. Any phase other than moved or stationary sends a tap and then a slide end.
 */
using UnityEngine;
using System.Collections.Generic;

public class SliderController : MonoBehaviour, ISlideSender
{
	public float maxTimeSlide;            //Max time slide
	public float minDistSlide;            //Min dist to slide
	
	private Vector3 m_startSlidePos;      //Start slide position
	private Vector3 m_currSlidePos;       //Current slide position
	
	private bool m_isDown;                //Is touch down?
	private bool m_isSliding;             //Is sliding touch?
	
	private float m_startTimeSlide;       //Start time slide
	
	private bool []m_isDownArr = new bool[12];
	private bool []m_isSlidingArr = new bool[12];
	
	private List<ISlideListener> m_listeners = new List<ISlideListener>(); //Notify Listeners list
	
	public void AddListener(ISlideListener listener)
	{
		m_listeners.Add(listener);
	}
	
	public void RemoveListener(ISlideListener listener)
	{
		m_listeners.Remove(listener);
	}
	
	
	public void NotifySlideBegin(Vector3 pos)
	{
		m_listeners.ForEach(p => p.OnSlideBegin(pos));
	}
	
	public void NotifySlide(Vector3 startPos, Vector3 currPos, SliderTouch touch)
	{
		m_listeners.ForEach(p => p.OnSlide(startPos, currPos, touch));
	}
	
	public void NotifySlideEnd(Vector3 pos)
	{
		m_listeners.ForEach(p => p.OnSlideEnd(pos));
	}
	
	public void NotifyTap(Vector3 pos)
	{
		m_listeners.ForEach(p => p.OnTap(pos));
	}
	
	void Update()
	{
		if (Input.touchCount > 0)
		{
			TouchProcessing(Input.touches[0]);
		}
	}
	
	void TouchProcessing(Touch touch)
	{
		if (touch.phase == TouchPhase.Began)
		{
			m_startSlidePos = touch.position;
			m_startTimeSlide = Time.realtimeSinceStartup;
			
			m_isDown = true;
			m_isSliding = false;
			
			NotifySlideBegin(m_startSlidePos);
		}
		else if (m_isDown)
		{
			if (touch.phase == TouchPhase.Moved)
			{
				float dt = Time.realtimeSinceStartup - m_startTimeSlide;
				
				// Example: with maxTimeSlide 0.5, a move 0.6 s after the touch began ends the
				// gesture, and later moves are ignored until a new touch begins.
				if (dt > maxTimeSlide)
				{
					m_isDown = false;
					
					NotifySlideEnd(touch.position);
					return;
				}
				
				m_currSlidePos = touch.position;
				float dist = Vector3.Distance(m_startSlidePos, m_currSlidePos);
				
				if (dist > minDistSlide)
				{
					// Each qualifying move sends a new SliderTouch, so listeners can get many
					// slides per gesture; beginPos here is the current screen position of the
					// touch.
					SliderTouch slideTouch = new SliderTouch();
					slideTouch.idTouch = touch.fingerId;
					slideTouch.beginTime = Time.time;
					slideTouch.beginPos = touch.position;
					NotifySlide(m_startSlidePos, m_currSlidePos, slideTouch);
					
					m_isSliding = true;
				}			
			}
			else if (touch.phase != TouchPhase.Stationary)
			{
				m_isDown = false;
				
				// A tap is sent before the end event on every release, whether or not the gesture
				// slid.
				NotifyTap(Input.mousePosition);
				NotifySlideEnd(Input.mousePosition);
				m_isSliding = false;
			}		
		}
	}
}
