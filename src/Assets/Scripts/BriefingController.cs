/*
 * Runs a one-time guided sequence of panels (brifings) that locks most controls and unlocks them
 * as the player taps, opens the store, buys, is attacked and presses the heart. Awake reads the
 * "WasBriefing" PlayerPrefs flag. Init must be called after that: if the flag is set it re-enables
 * every control and destroys the panels, otherwise it starts at step 0 with controls locked.
 * Update polls taps or the shop flag for steps 0, 1 and 5, while outside callbacks advance steps
 * 2, 3 and 4. EndBriefing restores the controls and stores the flag.
 */
using UnityEngine;

public class BriefingController : Singleton<BriefingController> 
{
	public GameObject[] brifings;

	/// <summary>
	/// -1 means no step is running; otherwise it indexes brifings, and only that panel is shown.
	/// </summary>
	private int briefIndex = -1;

	private bool pressedShopButton;

	/// <summary>
	/// Time.time of the last step change, used to ignore input that arrives too soon after a step
	/// begins (0.1 s for the shop press, 0.2 s for the final tap).
	/// </summary>
	private float timeBriefingChanged;

	private bool m_wasBriefing;

	public Collider[] storeColliderDisabled;

	public UIDraggablePanel stuckWeaponDraggablePanel;

	public UIImageButton shopButton;

	public UILabel attackCountLabel;

	public GuiWeaponButton buttonForBuyInBrief;

	public UILabel labelTimer;

	public bool wasBriefing
	{
		get
		{
			return m_wasBriefing;
		}
	}

	private SliderController[] m_sliderControllers;

	/// <summary>
	/// Counts attack notifications since Init subscribed OnCharAttacked; the third one advances the
	/// sequence.
	/// </summary>
	private int charAttackCount;

	void Awake()
	{
		pressedShopButton = false;

		briefIndex = -1;
		// Update stays off until Init schedules BriefEnable, so no tap is read before a step is
		// set.
		enabled = false;	
		
		// Only a stored 1 counts as completed; a missing key reads as 0 and starts the sequence.
		int wasBriefing = PlayerPrefs.GetInt("WasBriefing", 0);
		if(wasBriefing == 1)
		{
			m_wasBriefing = true;
		}
		else
		{
			m_wasBriefing = false;
		}
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Steps 2, 3 and 4 do nothing here; they advance through BuyedKnife, OnCharAttacked and
		// PressedHeart.
		switch(briefIndex)
		{
			case 0:
				if(Input.touchCount > 0 && Input.touches[0].tapCount > 0)
				{
					NextBriefing();
				}
				break;
			case 1:
				if(pressedShopButton)
				{	
					NextBriefing();
					// The store opens on the "StuckButton" tab. Its listed colliders and the
					// StoreController are then switched off, so the player stays in the store
					// until BuyedKnife hides it.
					Singleton<StoreController>.Instance.ShowStore(string.Empty, "StuckButton");
					foreach (var coll in storeColliderDisabled)
					{
						coll.enabled = false;
					}
					Singleton<StoreController>.Instance.enabled = false;				
				}
				break;
			case 2:					
				break;
			case 3:
				break;
			case 4:
				break;
			case 5:
				// A tap within 0.2 s of reaching this step is ignored, and only a later tap ends
				// the sequence.
				if(Time.time - timeBriefingChanged > 0.2f && Input.touchCount > 0 && Input.touches[0].tapCount > 0)
				{
					EndBriefing();
				}
				break;
		}
	}

	public void Init()
	{
		// The sliders found here are reused by EndBriefing to turn them back on.
		m_sliderControllers = FindObjectsOfType(typeof(SliderController)) as SliderController[];
		if(m_wasBriefing)
		{
			enabled = false;
			foreach (var sliderController in m_sliderControllers) 
			{
				sliderController.enabled = true;
			}
			Singleton<WeaponController>.Instance.enabled = true;
			Singleton<Character>.Instance.isUpdatePicked = true;
			stuckWeaponDraggablePanel.enabled = true;
			Singleton<ChartboostController>.Instance.enabled = true;
			// MoceanController.Init is invoked by name after 0.2 s, and EndBriefing does the same.
			Singleton<MoceanController>.Instance.Invoke("Init",0.2f);
			labelTimer.enabled = true;
			Singleton<InputController>.Instance.enabled = true;
			Singleton<InputController>.Instance.isWeaponControlEnabled = true;
			Singleton<InputController>.Instance.isRagdollControlEnabled = true;
			FreeBriefing();
		}
		else
		{
			// On a first run, money and heart clicks, picking, the weapon panel, the timer and the
			// sliders are all off. InputController runs with both weapon and ragdoll control off.
			briefIndex = 0;
			Singleton<MoneyBar>.Instance.clickEnabled = false;
			Singleton<HeartButton>.Instance.clickEnabled = false;
			Singleton<Character>.Instance.isUpdatePicked = false;
			stuckWeaponDraggablePanel.enabled = false;
			Singleton<InputController>.Instance.enabled = true;
			Singleton<InputController>.Instance.isWeaponControlEnabled = false;
			Singleton<InputController>.Instance.isRagdollControlEnabled = false;
			labelTimer.enabled = false;
			foreach (var sliderController in m_sliderControllers) 
			{
				sliderController.enabled = false;
			}
			
			brifings[briefIndex].SetActive(true);
			// This subscription is removed inside OnCharAttacked on the third attack.
			Singleton<Character>.Instance.notyfiCharacterAttacked += OnCharAttacked;
			charAttackCount = 0;
			Singleton<StoreController>.Instance.weaponTabController.SelectTab("StuckButton");
			buttonForBuyInBrief.isBought = false;
			// Update starts 0.2 s later through BriefEnable.
			Invoke("BriefEnable", 0.2f);
		}
	}

	/// <summary>
	/// Called on both completion paths, after which the panels are destroyed objects.
	/// </summary>
	public void FreeBriefing()
	{
		foreach (var go in brifings) 
		{
			Destroy(go);
		}
	}

	/// <summary>
	/// Hides the current panel and shows the next one, so briefIndex must be between 0 and the
	/// second-to-last index. For example, going from 2 to 3 turns on weapon control and heart
	/// clicks, and going from 3 to 4 turns weapon control off again.
	/// </summary>
	public void NextBriefing()
	{
		timeBriefingChanged = Time.time;

		brifings[briefIndex].SetActive(false);
		briefIndex++;
		brifings[briefIndex].SetActive(true);

		switch(briefIndex)
		{
			case 2:
				break;
			case 3:
				Singleton<InputController>.Instance.isWeaponControlEnabled = true;
				Singleton<HeartButton>.Instance.clickEnabled = true;
				break;
			case 4:
				Singleton<InputController>.Instance.isWeaponControlEnabled = false;
				break;
		}
	}

	public void PressedShop()
	{
		// Only sets a flag, which Update acts on at step 1 in the next frame.
		if(briefIndex == 1 && Time.time - timeBriefingChanged > 0.1f)
		{
			pressedShopButton = true;
		}
	}

	public void PressedHeart()
	{
		if(briefIndex == 4)
		{
			NextBriefing();
		}
	}

	public void BuyedKnife()
	{
		// Going from step 2 to 3 also closes the store that step 1 opened.
		if(briefIndex == 2)
		{
			NextBriefing();
			Singleton<StoreController>.Instance.HideStore(true);
		}
	}

	public void OnCharAttacked()
	{
		charAttackCount ++;
		// On the third attack the character takes 100 damage, WeaponController is switched off and
		// the handler unsubscribes, so the count stops at 3. The sequence then advances one step
		// from whatever step is current.
		if(charAttackCount == 3)
		{
			Singleton<Character>.Instance.Damage(100f);
			Singleton<WeaponController>.Instance.enabled = false;
			Singleton<Character>.Instance.notyfiCharacterAttacked -= OnCharAttacked;
			NextBriefing();
		}

		// The label shows the count out of 3 and is updated after any step change.
		switch(charAttackCount)
		{
			case 1:
				attackCountLabel.text = "attack 1 / 3";
				break;
			case 2:
				attackCountLabel.text = "attack 2 / 3";
				break;
			case 3:
				attackCountLabel.text = "attack 3 / 3";
				break;
		};
	}

	public void EndBriefing()
	{
		briefIndex = -1;
		Singleton<MoneyBar>.Instance.clickEnabled = true;
		Singleton<HeartButton>.Instance.clickEnabled = true;
		Singleton<Character>.Instance.isUpdatePicked = true;
		Singleton<WeaponController>.Instance.enabled = true;
		stuckWeaponDraggablePanel.enabled = true;
		Singleton<ChartboostController>.Instance.enabled = true;
		Singleton<InputController>.Instance.isWeaponControlEnabled = true;
		Singleton<InputController>.Instance.isRagdollControlEnabled = true;
		labelTimer.enabled = true;
		
		enabled = false;
		// Storing 1 makes every later Awake take the completed path in Init.
		PlayerPrefs.SetInt("WasBriefing", 1);
		m_wasBriefing = true;
		Singleton<MoceanController>.Instance.Invoke("Init",0.2f);
		
		foreach (var sliderController in m_sliderControllers) 
		{
			sliderController.enabled = true;
		}
		
		// These are the store colliders that were disabled at step 1.
		foreach (var coll in storeColliderDisabled)
		{
			coll.enabled = true;
		}

		foreach (var sliderController in m_sliderControllers) 
		{
			sliderController.enabled = true;
		}

		FreeBriefing();
	}

	/// <summary>
	/// Invoked by name from Init, so renaming this method breaks the delayed start.
	/// </summary>
	public void BriefEnable()
	{
		enabled = true;
	}

	public void CreateMocean()
	{
	}
}
