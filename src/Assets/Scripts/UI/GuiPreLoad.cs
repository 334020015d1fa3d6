using UnityEngine;


//PreLoads objects
public class GuiPreLoad : MonoBehaviour 
{
	#region PROPERTIES
	//Set speed
	public float speed = 0.2f;
	
	//Location prefab
	public GameObject prefabLocation;
	
	//Character prefab
	public GameObject prefabCharacter;
	
	public GameObject prefabCoreGui;
	
	#endregion
	
	#region PRIVATE PROPERTIES
	//Progress bar
	private UISlider m_progressBar;
	
	//Set some color
	private TweenColor []m_tweenColors;
	
	//The current progress
	private float m_progress;
	
	//Can we load location
	private bool m_isLocationLoaded;
	
	//Can we load character
	private bool m_isCharacterLoaded;
	
	private bool m_isCoreGUILoaded;
	
	//Core GUI
	private GameObject m_coreGUI;
	
	#endregion
	
	
	// Use this for initialization
	void Start () 
	{
		m_progressBar = GetComponentInChildren<UISlider>();
		m_tweenColors = GetComponentsInChildren<TweenColor>();
		m_progress = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_progress > 1)
		{
			return;
		}
		
		// With the default speed of 0.2 the bar fills in 5 s: core GUI at 1.5 s, character at 2.5
		// s, location at 4 s.
		m_progress += Time.deltaTime * speed;
		
		//Preload core GUI
		if (m_progress > 0.3f)
		{
			// Each Load method sets its own flag, so calling it on every later frame instantiates
			// the prefab only once.
			LoadCoreGUI();
		}
		
		//Preload character
		if (m_progress > 0.5f)
		{
			LoadCharacter();
		}
		
		//Preload location
		if (m_progress > 0.8f)
		{
			LoadLocation();			
		}
		
		//Hold progress bar
		if (m_progress > 1)
		{
			// Clamped so the slider never gets a value above 1; disabling stops further Update
			// calls.
			m_progress = 1;
			
			foreach(TweenColor tw in m_tweenColors)
			{
				tw.Play(true);
			}
			
			enabled = false;
		}
		
		//Set progress bar
		m_progressBar.sliderValue = m_progress;
	}
	
	//On preload finished
	void OnPreLoadFinished()
	{
		gameObject.SetActive(false);
		
		BriefingController.Instance.Init();
	}

	//Preload location
	public void LoadLocation()
	{
		if (m_isLocationLoaded == false)
		{
			Instantiate(prefabLocation);
			m_isLocationLoaded = true;
		}
	}
	
	public void LoadCoreGUI()
	{
		if (m_isCoreGUILoaded == false)
		{
			// A missing core GUI prefab is allowed; the flag is still set so the check is not
			// repeated.
			if (prefabCoreGui != null)
			{
				Instantiate(prefabCoreGui);
			}
			m_isCoreGUILoaded = true;
		}
	}
	
	//Preload character
	public void LoadCharacter()
	{
		if (m_isCharacterLoaded == false)
		{
			Instantiate(prefabCharacter);
			m_isCharacterLoaded = true;
		}
	}
}
