/*
 * Builds in memory the object trees Unity would load from scene and prefab files, and registers
 * them with Engine as the scenes "Start" and "Game". Small helpers each create one GameObject or
 * add one configured component, and Build wires them together. The CoreGUI, Character and Location
 * prefabs are not scene roots: they hang off GuiPreLoad's fields. Engine's scene copy remaps only
 * objects inside the cloned trees, so the cloned GuiPreLoad points at these same built templates.
 * Weapons() runs once, and its array is shared by the store buttons and the character's
 * WeaponController. Engine.Reset clears registered scenes, so Build must run again after a reset
 * before any scene loads.
 */
using UnityEngine;

//Builds, as inert objects, the scenes and prefabs that Unity would load: "Start" and "Game"
public static class Scenes
{
	/// <summary>
	/// Layer numbers serve both as object layers and, shifted as 1 &lt;&lt; layer, as bit masks.
	/// Layer 5 gives 32, the UI camera's only culled layer.
	/// </summary>
	public const int LayerGui = 5;
	public const int LayerChar = 8;
	public const int LayerLocation = 9;
	public const int LayerWeaponNoChar = 10;
	public const int LayerWeapon = 11;
	public const int LayerBullet = 12;
	public const int LayerStuckPhysics = 15;

	/// <summary>
	/// SetParent with worldPositionStays false makes x, y, z local to the parent. A null parent
	/// leaves a root. Children do not take the parent's layer, so each caller passes its own.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x, float y, float z, int layer = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Sizes are the full box extents, not half-extents.
	/// </summary>
	static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return box;
	}

	static Rigidbody Body(GameObject go, bool kinematic, bool gravity = true)
	{
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.isKinematic = kinematic;
		rb.useGravity = gravity;
		return rb;
	}

	static UILabel Label(string name, GameObject parent, float x, float y, string text)
	{
		UILabel label = Obj(name, parent, x, y, 0f, LayerGui).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static UISprite Sprite(string name, GameObject parent, float x, float y, string sprite)
	{
		UISprite s = Obj(name, parent, x, y, 0f, LayerGui).AddComponent<UISprite>();
		s.spriteName = sprite;
		return s;
	}

	//a clickable GUI object: a collider on the GUI layer that also keeps the focus off the game
	static GameObject Button(string name, GameObject parent, float x, float y, float w, float h, float z = 0f)
	{
		GameObject go = Obj(name, parent, x, y, z, LayerGui);
		Box(go, w, h, 1f);
		go.AddComponent<GuiUpdateFocus>();
		return go;
	}

	static void Message(GameObject button, GameObject target, string function)
	{
		// Each call adds a separate UIButtonMessage, so one button can notify several targets with
		// one click.
		UIButtonMessage msg = button.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = function;
	}

	static AudioSource Audio(GameObject go, string clip, float length)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip(clip, length);
		return source;
	}

	static GameObject Particle(string name, float duration, bool destroy)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<ParticleSystem>().duration = duration;
		if (destroy)
		{
			go.AddComponent<Particle>();
		}
		return go;
	}

	public static void Build()
	{
		// The Start scene holds only this object, whose LoadScene component names "Game" as the
		// scene to go to.
		GameObject start = new GameObject("LoadScene");
		start.AddComponent<LoadScene>().sceneName = "Game";
		Engine.RegisterScene("Start", start);

		// These are global physics settings, not part of either scene: character bones never
		// collide with layer 10 weapons or layer 15 objects.
		Physics.IgnoreLayerCollision(LayerChar, LayerWeaponNoChar);
		Physics.IgnoreLayerCollision(LayerChar, LayerStuckPhysics);

		// Placed 4 units out on z and turned 180 degrees about y, so it faces back along -z toward
		// the character standing at the origin, at chest height 0.6.
		GameObject mainCamera = Obj("Main Camera", null, 0f, 0.6f, 4f);
		mainCamera.tag = "MainCamera";
		mainCamera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		mainCamera.AddComponent<Camera>().fieldOfView = 29f;

		//GUI camera: 1 unit a pixel, screen centre at its axis
		GameObject uiCamera = Obj("UI Camera", null, 0f, 0f, -1000f, LayerGui);
		uiCamera.tag = "UICamera";
		Camera guiCam = uiCamera.AddComponent<Camera>();
		guiCam.orthographic = true;
		// With the default 640 height this is 320, so the view spans y -320 to 320, one unit per
		// pixel. The integer division drops the half of an odd height.
		guiCam.orthographicSize = Engine.ScreenHeight / 2;
		guiCam.cullingMask = 1 << LayerGui;
		uiCamera.AddComponent<UICamera>();

		// Its local z of 20 puts it 20 units in front of the UI camera, which looks along +z from
		// -1000.
		GameObject preload = Obj("Preload", uiCamera, 0f, 0f, 20f, LayerGui);
		GuiPreLoad guiPreLoad = preload.AddComponent<GuiPreLoad>();
		Weapon[] weapons = Weapons();
		guiPreLoad.prefabCoreGui = CoreGui(weapons);
		guiPreLoad.prefabCharacter = Character(weapons);
		guiPreLoad.prefabLocation = Location();
		Obj("ProgressBar", preload, 0f, -200f, 0f, LayerGui).AddComponent<UISlider>().sliderValue = 0f;
		// The logo fades to clear over half a second, then calls OnPreLoadFinished on the Preload
		// object.
		TweenColor fade = Sprite("Logo", preload, 0f, 0f, "Logo").gameObject.AddComponent<TweenColor>();
		fade.to = Color.clear;
		fade.duration = 0.5f;
		fade.eventReceiver = preload;
		fade.callWhenFinished = "OnPreLoadFinished";

		GameObject controllers = new GameObject("GameControllers");
		controllers.AddComponent<ChartboostController>();
		controllers.AddComponent<MoceanController>().uiCamera = guiCam;
		controllers.AddComponent<SaveController>();
		controllers.AddComponent<AudioSystem>();
		controllers.AddComponent<WeaponAudio>();
		controllers.AddComponent<AudioSource>();
		// The spark emitter and the decals prefab are separate roots, not children of
		// GameControllers, so the cloned components keep pointing at these originals.
		EmitterManager emitters = controllers.AddComponent<EmitterManager>();
		emitters.emitter = new GameObject("Spark");
		emitters.emitter.AddComponent<ParticleEmitter>().maxEnergy = 0.5f;
		emitters.maxCountEmitters = 5;
		DecalSystem decals = controllers.AddComponent<DecalSystem>();
		decals.decalsPrefab = new GameObject("Decals");
		decals.decalsPrefab.AddComponent<Edelweiss.DecalSystem.DS_SkinnedDecals>();
		Obj("DecalsMesh", decals.decalsPrefab, 0f, 0f, 0f).AddComponent<SkinnedMeshRenderer>();
		// Bit 8 gives 256: decals go only onto colliders on the character layer.
		decals.characterMask = 1 << LayerChar;
		decals.maxDecals = 30;

		// The Preload object is a child of the UI camera, so it is cloned with it. It does not
		// need its own root here.
		Engine.RegisterScene("Game", mainCamera, uiCamera, controllers);
	}

	//Prefab "CoreGUI": GUI objects at their screen pixels in front of the GUI camera, the rest to the root
	static GameObject CoreGui(Weapon[] weapons)
	{
		GameObject core = new GameObject("CoreGUI");
		// Created with a null parent, so its layer stays 0 until the end of CoreGui. The labels
		// and buttons under it get layer 5 from the helpers.
		GameObject gui = Obj("Screen", null, 0f, 0f, -990f);

		GameObject input = new GameObject("InputController");
		InputController inputController = input.AddComponent<InputController>();
		inputController.enabled = false;
		GameObject flurry = new GameObject("FlurryController");
		flurry.AddComponent<FlurryController>();
		GameObject briefing = new GameObject("BriefingController");
		BriefingController brief = briefing.AddComponent<BriefingController>();

		// Six briefing labels, one per tutorial step in this order, all at the same spot and all
		// inactive, so only one is shown at a time.
		string[] texts = { "Tap to start", "Press the shop button", "Buy the knife", "Hit him 3 times", "Press the heart", "Tap to play" };
		brief.brifings = new GameObject[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			brief.brifings[i] = Label("Briefing" + i, gui, 0f, 100f, texts[i]).gameObject;
			brief.brifings[i].SetActive(false);
		}
		// Parented to briefing 3 ("Hit him 3 times"), so the counter is visible only while that
		// step is active.
		brief.attackCountLabel = Label("AttackCount", brief.brifings[3], 0f, -40f, "attack 0 / 3");

		GameObject moneyBar = Button("MoneyBar", gui, 340f, 290f, 200f, 40f);
		MoneyBar money = moneyBar.AddComponent<MoneyBar>();
		money.lable = Label("MoneyLabel", moneyBar, 0f, 0f, "");
		GameObject shop = Button("ShopButton", gui, 430f, 220f, 80f, 60f);
		// The same UIImageButton goes to both the money bar and the briefing.
		money.button = brief.shopButton = shop.AddComponent<UIImageButton>();
		// One click on the shop button reaches three receivers: the money bar, the briefing and
		// the Flurry controller.
		Message(shop, moneyBar, "OnClick");
		Message(shop, briefing, "PressedShop");
		Message(shop, flurry, "OpenStore");

		GameObject heart = Button("HeartButton", gui, 340f, 220f, 80f, 60f);
		heart.AddComponent<HeartButton>().lable = Label("HeartsLabel", heart, 0f, 0f, "");
		Message(heart, briefing, "PressedHeart");

		UILabel timer = Label("Timer", gui, 0f, 260f, "");
		timer.gameObject.AddComponent<GuiTimer>();
		brief.labelTimer = timer;

		GameObject sound = Button("SoundButton", gui, -430f, 280f, 60f, 60f);
		GuiSoundButton soundButton = sound.AddComponent<GuiSoundButton>();
		soundButton.background = Sprite("SoundBackground", sound, 0f, 0f, "SoundOn");
		soundButton.spriteNameOn = "SoundOn";
		soundButton.spriteNameOff = "SoundOff";
		Message(Button("MoreAppsButton", gui, -430f, 210f, 80f, 50f), input, "MoreApps");

		inputController.guiPopupWindow = Popup(gui);
		Store(gui, brief, weapons);

		core.AddComponent<LoadCoreGUI>().guiLayer = LayerGui;
		// The four roots are reparented under CoreGUI with their local positions kept. LoadCoreGUI
		// gets them in this order: input, flurry, briefing, screen.
		GameObject[] objects = { input, flurry, briefing, gui };
		foreach (GameObject go in objects)
		{
			go.transform.SetParent(core.transform, false);
		}
		gui.layer = LayerGui;
		core.GetComponent<LoadCoreGUI>().objects = objects;
		return core;
	}

	static GuiPopupWindow Popup(GameObject gui)
	{
		// A local z of -5 brings the popup closer to the UI camera than the screen's other buttons
		// at 0. Its own buttons at -1 lie closer still, so a touch hits them before the popup's
		// large collider.
		GameObject popup = Button("Popup", gui, 0f, 0f, 400f, 300f, -5f);
		popup.SetActive(false);
		GuiPopupWindow window = popup.AddComponent<GuiPopupWindow>();
		// The three arrays share one index per popup type. leftButtons[1], rightButtons[1] and
		// messageImages[1] all belong to "NeedMoney". Every type's buttons sit at the same place.
		string[] types = { "Quit", "NeedMoney", "Money" };
		window.leftButtons = new UIImageButton[types.Length];
		window.rightButtons = new UIImageButton[types.Length];
		window.messageImages = new UISprite[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			GameObject left = Button(types[i] + "LeftButton", popup, -80f, -80f, 120f, 50f, -1f);
			window.leftButtons[i] = left.AddComponent<UIImageButton>();
			Message(left, popup, "OnPushedLeftButton");
			GameObject right = Button(types[i] + "RightButton", popup, 80f, -80f, 120f, 50f, -1f);
			window.rightButtons[i] = right.AddComponent<UIImageButton>();
			Message(right, popup, "OnPushedRightButton");
			window.messageImages[i] = Sprite(types[i] + "Message", popup, 0f, 40f, types[i] + "Message");
		}
		Message(Button("CloseButton", popup, 170f, 120f, 40f, 40f, -1f), popup, "OnPushedClose");
		return window;
	}

	//the store: off screen to the left until it slides in by increaseStoreTarget
	static void Store(GameObject gui, BriefingController brief, Weapon[] weapons)
	{
		// The screen's left edge is x -480 at 960 pixels. Centre -630 with width 285 spans -772.5
		// to -487.5, fully off screen. Moving right by 285 gives centre -345, spanning -487.5 to
		// -202.5.
		GameObject storeObj = Button("Store", gui, -630f, 0f, 285f, 640f);
		StoreController store = storeObj.AddComponent<StoreController>();
		store.increaseStoreTarget = 285f;
		storeObj.AddComponent<TweenPosition>().duration = 0.3f;

		GameObject firstTabs = Obj("FirstTabs", storeObj, 0f, 280f, -1f, LayerGui);
		store.firstTabController = firstTabs.AddComponent<GuiTabController>();
		GameObject weaponTabs = Obj("WeaponTabs", storeObj, 0f, 220f, -1f, LayerGui);
		store.weaponTabController = weaponTabs.AddComponent<GuiTabController>();

		GameObject hearts = Obj("HeartsRoot", storeObj, 0f, 0f, -1f, LayerGui);
		// Pairs of heart count and price. With the step of 2, i=0 gives 5 hearts for 100 at y 100,
		// and i=2 gives 20 hearts for 300 at y 0, captioned "20 hearts 300$".
		int[] packs = { 5, 100, 20, 300 };
		for (int i = 0; i < packs.Length; i += 2)
		{
			GameObject pack = Button("Hearts" + packs[i] + "Button", hearts, 0f, 100f - i * 50f, 200f, 80f);
			GuiBayHeartButton bay = pack.AddComponent<GuiBayHeartButton>();
			bay.heartCount = packs[i];
			bay.price = packs[i + 1];
			Label("Caption", pack, 0f, 0f, packs[i] + " hearts " + packs[i + 1] + "$");
		}
		GameObject moneyRoot = Obj("MoneyRoot", storeObj, 0f, 0f, -1f, LayerGui);
		Label("MoneyInfo", moneyRoot, 0f, 100f, "more money");

		string[] firstNames = { "WeaponsButton", "HeartsButton", "MoneyButton" };
		GameObject[] firstRoots = { weaponTabs, hearts, moneyRoot };
		for (int i = 0; i < firstNames.Length; i++)
		{
			// Tabs go at x -90, 0 and 90. Each one gets its root object, and the first becomes the
			// current tab.
			GuiTab tab = Tab(firstNames[i], firstTabs, -90f + i * 90f, firstRoots[i]);
			if (i == 0)
			{
				store.firstTabController.currentTab = tab;
			}
			// Add starts from a null field and appends each tab's collider, so all three top tabs
			// end up in storeColliderDisabled.
			brief.storeColliderDisabled = Add(brief.storeColliderDisabled, tab.collider);
		}

		string[] kinds = { "HitButton", "StuckButton", "ExplodeButton", "ShootButton" };
		for (int k = 0; k < kinds.Length; k++)
		{
			// "HitButton" gives the root "HitRoot"; the weapon tabs sit at x -105, -35, 35 and
			// 105.
			GameObject root = Obj(kinds[k].Replace("Button", "Root"), storeObj, 0f, 0f, -1f, LayerGui);
			GuiTab tab = Tab(kinds[k], weaponTabs, -105f + k * 70f, root);
			if (k == 0)
			{
				store.weaponTabController.currentTab = tab;
			}
			// Only the stuck tab keeps its collider out of storeColliderDisabled, and only its
			// root gets a draggable panel.
			if (kinds[k] == "StuckButton")
			{
				brief.stuckWeaponDraggablePanel = root.AddComponent<UIDraggablePanel>();
			}
			else
			{
				brief.storeColliderDisabled = Add(brief.storeColliderDisabled, tab.collider);
			}
			float y = 100f;
			foreach (Weapon weapon in weapons)
			{
				// Maps tab index to the weapon type's numeric value: 0 to 0 and 1 to 1, but the
				// swap sends tab 2 (ExplodeButton) to type value 3 and tab 3 (ShootButton) to
				// value 2.
				if ((int)weapon.type == (k == 2 ? 3 : k == 3 ? 2 : k))
				{
					// Matching weapons stack 100 units apart from y 100 downward, in the order of
					// the weapons array.
					GameObject button = Button(weapon.name + "Button", root, 0f, y, 200f, 80f);
					GuiWeaponButton weaponButton = button.AddComponent<GuiWeaponButton>();
					weaponButton.weapon = weapon;
					// In Unity, setting a component's name renames its GameObject, so the button
					// object ends up named as the weapon rather than with "Button".
					weaponButton.name = weapon.name;
					Label("Caption", button, -20f, 15f, "");
					Label("Price", button, 60f, -15f, "");
					Sprite("View", button, -70f, 0f, "");
					// The knife button also serves as the briefing's buy target and tells the
					// briefing BuyedKnife when clicked.
					if (weapon.name == "Knife")
					{
						brief.buttonForBuyInBrief = weaponButton;
						Message(button, brief.gameObject, "BuyedKnife");
					}
					y -= 100f;
				}
			}
		}
	}

	static GuiTab Tab(string name, GameObject controller, float x, GameObject root)
	{
		GuiTab tab = Button(name, controller, x, 0f, 80f, 40f).AddComponent<GuiTab>();
		tab.root = root;
		// The caption is the name without "Button", lower-cased: "HitButton" shows "hit".
		Label("Caption", tab.gameObject, 0f, 0f, name.Replace("Button", "").ToLower());
		return tab;
	}

	static T[] Add<T>(T[] array, T item)
	{
		// A null array counts as empty: Add(null, a) gives [a], and Add([a], b) gives [a, b]. Each
		// call allocates a new array.
		T[] result = new T[array == null ? 1 : array.Length + 1];
		if (array != null)
		{
			array.CopyTo(result, 0);
		}
		result[result.Length - 1] = item;
		return result;
	}

	//one weapon prefab of each kind, named as the store buttons name them
	static Weapon[] Weapons()
	{
		// Bits 8, 10, 11 and 15 give 256 + 1024 + 2048 + 32768 = 36096. The bomb and both bullet
		// kinds use this one mask.
		int mask = (1 << LayerChar) | (1 << LayerWeaponNoChar) | (1 << LayerWeapon) | (1 << LayerStuckPhysics);
		// Both particle templates are shared: the gun's bullets use the hit particle for both hit
		// cases, and the bomb and the grenade share the explode particle.
		GameObject hitParticle = Particle("HitParticle", 0.5f, true);
		GameObject explodeParticle = Particle("ExplodeParticle", 1f, true);

		WeaponHitBehavior brick = NewWeapon<WeaponHitBehavior>("Brick", Weapon.WeaponType.WT_HIT, 3, 0, 5f);
		brick.shotForce = 400f;
		brick.turque = new Vector3(0f, 0f, 200f);
		WeaponHitBehavior anvil = NewWeapon<WeaponHitBehavior>("Anvil", Weapon.WeaponType.WT_HIT, 6, 200, 10f);
		anvil.shotForce = 400f;
		anvil.isCharToRagdoll = true;
		anvil.forceHit = 150f;

		WeaponStuckBehavior knife = NewWeapon<WeaponStuckBehavior>("Knife", Weapon.WeaponType.WT_STUCK, 5, 100, 5f);
		knife.shotForce = 400f;
		knife.isSetDir = true;
		// The trigger tip sits 0.06 forward on the weapon layer, a 0.14 cube.
		GameObject tip = Obj("Tip", knife.gameObject, 0f, 0f, 0.06f, LayerWeapon);
		Box(tip, 0.14f, 0.14f, 0.14f, true);
		tip.AddComponent<WeaponStuckTrigger>();

		WeaponExplodeBehavior bomb = NewWeapon<WeaponExplodeBehavior>("Bomb", Weapon.WeaponType.WT_EXPLODE, 10, 300, 30f);
		bomb.shotForce = 400f;
		bomb.explodeRadius = 0.8f;
		bomb.expPower = 300f;
		bomb.mask = mask;
		bomb.particle = explodeParticle;
		Audio(bomb.gameObject, "Explosion", 1f);

		WeaponShotBehavior gun = NewWeapon<WeaponShotBehavior>("Gun", Weapon.WeaponType.WT_SHOOT, 1, 400, 2f);
		gun.bulletTime = 0.1f;
		gun.bulletCount = 10;
		gun.reloadTime = 0.5f;
		gun.recoilFactor = 0.02f;
		gun.audioClip = new AudioClip("Shot", 0.1f);
		gun.shotParticlePrefab = Particle("ShotParticle", 0.1f, false);
		gun.bulletObject = Bullet("Bullet", false, 0.15f, hitParticle, mask);
		gun.bulletTargets = new Transform[4];
		// Four burst points across x: 0.03 * (i - 1.5) gives -0.045, -0.015, 0.015 and 0.045.
		for (int i = 0; i < 4; i++)
		{
			gun.bulletTargets[i] = Obj("Burst" + i, gun.gameObject, 0.03f * (i - 1.5f), 0.03f, 0.1f).transform;
		}

		WeaponShotBehavior launcher = NewWeapon<WeaponShotBehavior>("Launcher", Weapon.WeaponType.WT_SHOOT, 4, 500, 10f);
		launcher.bulletTime = 0.6f;
		launcher.bulletCount = 3;
		launcher.reloadTime = 1f;
		launcher.isCharToRagdoll = true;
		launcher.audioClip = new AudioClip("Launch", 0.3f);
		launcher.bulletObject = Bullet("Grenade", true, 0.1f, explodeParticle, mask);

		WeaponBehavior[] all = { brick, anvil, knife, bomb, gun, launcher };
		// Returns each behavior's Weapon component in this order, which is also the order used to
		// stack the store buttons.
		return System.Array.ConvertAll(all, b => b.GetComponent<Weapon>());
	}

	static T NewWeapon<T>(string name, Weapon.WeaponType type, int money, int price, float damage) where T : WeaponBehavior
	{
		GameObject go = new GameObject(name);
		go.layer = LayerWeapon;
		// Every weapon gets a Weapon component with its type, money and price, one MeshRenderer as
		// its only renderer, and the weapon layer.
		Weapon weapon = go.AddComponent<Weapon>();
		weapon.type = type;
		weapon.money = money;
		weapon.price = price;
		weapon.renderers = new Renderer[] { go.AddComponent<MeshRenderer>() };
		// Shooting weapons get a kinematic body, no collider and a muzzle 0.12 forward. For
		// WT_SHOOT, T must be WeaponShotBehavior or derived from it, or the as-cast gives null and
		// the assignment throws.
		if (type == Weapon.WeaponType.WT_SHOOT)
		{
			Body(go, true);
			GameObject muzzle = Obj("Muzzle", go, 0f, 0f, 0.12f);
			T shot = go.AddComponent<T>();
			(shot as WeaponShotBehavior).targetBullet = muzzle.transform;
			shot.damage = damage;
			return shot;
		}
		// The other weapons get a non-kinematic body with gravity and a 0.1 box, so they can be
		// thrown.
		Body(go, false);
		Box(go, 0.1f, 0.1f, 0.1f);
		T behavior = go.AddComponent<T>();
		behavior.damage = damage;
		return behavior;
	}

	static WeaponBullet Bullet(string name, bool granate, float speed, GameObject particle, int mask)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerBullet;
		// Non-kinematic but gravity-free. The grenade's drop comes only through speedY.
		Body(go, false, false);
		go.AddComponent<SphereCollider>().radius = 0.04f;
		WeaponBullet bullet = go.AddComponent<WeaponBullet>();
		bullet.speed = speed;
		bullet.charLayer = LayerChar;
		bullet.isGranate = granate;
		bullet.mask = mask;
		if (granate)
		{
			bullet.speedY = 0.003f;
			bullet.explodeRadius = 0.6f;
			bullet.expPower = 300f;
			bullet.granateParticlePrefab = particle;
			Audio(go, "Explosion", 1f);
		}
		else
		{
			bullet.hitParticle = particle;
			bullet.hitOnCharParticle = particle;
		}
		return bullet;
	}

	//Prefab "Character": 11 bones as direct children of the root, standing 1 unit tall at the origin
	static GameObject Character(Weapon[] prefabs)
	{
		GameObject root = new GameObject("Character");
		CharacterAnimation charAnim = root.AddComponent<CharacterAnimation>();
		Character character = root.AddComponent<Character>();
		Animation anim = root.AddComponent<Animation>();
		string[] clips = { "Idle", "HitLeft", "HitRight", "Scratch", "DanceStart", "DanceLoop", "DanceEnd", "Talk" };
		AnimationClip[] c = new AnimationClip[clips.Length];
		for (int i = 0; i < clips.Length; i++)
		{
			// HitLeft and HitRight (indexes 1 and 2) last 1 second like Idle, the rest 2. Only
			// Idle and DanceLoop loop.
			c[i] = new AnimationClip(clips[i], i < 3 ? 1f : 2f, i == 0 || i == 5 ? WrapMode.Loop : WrapMode.Once);
			anim.AddClip(c[i], clips[i]);
		}
		character.idleAnim = c[0];
		character.leftHitAnim = c[1];
		character.rightHitAnim = c[2];
		character.charMask = 1 << LayerChar;
		character.allBodyFreezePositionZ = true;
		character.strength = 100f;

		// These three arrays align by index. Entry 1 plays DanceStart, then DanceLoop, then
		// DanceEnd, while Scratch and Talk have no loop or end clip. talkIndex 2 picks Talk.
		charAnim.rndClips = new AnimationClip[] { c[3], c[4], c[7] };
		charAnim.rndLoopClips = new AnimationClip[] { null, c[5], null };
		charAnim.rndEndClips = new AnimationClip[] { null, c[6], null };
		charAnim.talkIndex = 2;

		CharacterAudio audio = root.AddComponent<CharacterAudio>();
		audio.wakeUpClip = new AudioClip("WakeUp", 1f);
		audio.screamClips = new AudioClip[] { new AudioClip("Scream0", 0.5f), new AudioClip("Scream1", 0.5f) };
		audio.screamDieClips = new AudioClip[] { new AudioClip("Die", 1.5f) };
		audio.phrasesClips = new AudioClip[] { new AudioClip("Phrase0", 2f), new AudioClip("Phrase1", 2f) };

		//name, position, size, powerDamage, cube sides
		object[][] bones = {
			new object[] { "Pelvis", 0f, 0.45f, 0.3f, 0.14f, 1f, true },
			new object[] { "Spine", 0f, 0.62f, 0.32f, 0.2f, 1f, true },
			new object[] { "Head", 0f, 0.86f, 0.2f, 0.2f, 2f, true },
			new object[] { "LeftArm", 0.26f, 0.68f, 0.18f, 0.08f, 0.5f, false },
			new object[] { "LeftForearm", 0.44f, 0.68f, 0.16f, 0.08f, 0.5f, false },
			new object[] { "RightArm", -0.26f, 0.68f, 0.18f, 0.08f, 0.5f, false },
			new object[] { "RightForearm", -0.44f, 0.68f, 0.16f, 0.08f, 0.5f, false },
			new object[] { "LeftThigh", 0.08f, 0.28f, 0.1f, 0.18f, 0.7f, false },
			new object[] { "LeftCalf", 0.08f, 0.09f, 0.1f, 0.18f, 0.7f, false },
			new object[] { "RightThigh", -0.08f, 0.28f, 0.1f, 0.18f, 0.7f, false },
			new object[] { "RightCalf", -0.08f, 0.09f, 0.1f, 0.18f, 0.7f, false },
		};
		// The columns are name, x, y, box width, box height, powerDamage, and whether the bone
		// takes decals on all four sides. Box depth is fixed at 0.16.
		Transform[] t = new Transform[bones.Length];
		GameObject[] sides = { new GameObject("DecalsFront"), new GameObject("DecalsBack"), new GameObject("DecalsLeft"), new GameObject("DecalsRight") };
		DecalSystem.SideDecal[] sideNames = { DecalSystem.SideDecal.SD_FRONT, DecalSystem.SideDecal.SD_BACK, DecalSystem.SideDecal.SD_LEFT, DecalSystem.SideDecal.SD_RIGHT };
		for (int i = 0; i < bones.Length; i++)
		{
			object[] b = bones[i];
			GameObject bone = Obj((string)b[0], root, (float)b[1], (float)b[2], 0f, LayerChar);
			t[i] = bone.transform;
			CharacterBone cb = bone.AddComponent<CharacterBone>();
			cb.character = character;
			cb.minImpactForce = 4f;
			cb.minImpactForcePlaySpark = 5f;
			cb.powerDamage = (float)b[5];
			cb.boneDecalSide = (bool)b[6] ? CharacterBone.BoneDecalSide.BDS_CUBE_SIDE : CharacterBone.BoneDecalSide.BDS_BACK_FRONT;
			//the rig's axes: up to the front, forward to the character's left
			bone.transform.localRotation = Quaternion.LookRotation(Vector3.left, Vector3.forward);
			Body(bone, true);
			Box(bone, (float)b[3], (float)b[4], 0.16f);
			bone.AddComponent<Tweener>();
			// Cube-side bones (pelvis, spine, head) get targets under all four side roots, the
			// others only under front and back. That gives 3*4 + 8*2 = 28 targets.
			for (int s = 0; s < ((bool)b[6] ? 4 : 2); s++)
			{
				// Each target copies its bone's x and y under a side root at the origin, so it
				// starts where its bone is.
				DecalTarget target = Obj(b[0] + "Decal", sides[s], (float)b[1], (float)b[2], 0f).AddComponent<DecalTarget>();
				target.sideDecal = sideNames[s];
				target.target = bone.transform;
			}
		}
		character.pelvis = t[0];

		GameObject model = Obj("Model", root, 0f, 0f, 0f);
		SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
		skin.sharedMesh = new Mesh();
		// Bone order is the table order, the same order CharacterGenerateDecals receives below by
		// index.
		skin.bones = t;
		character.model = model;

		CharacterGenerateDecals generate = root.AddComponent<CharacterGenerateDecals>();
		generate.pelvis = t[0];
		generate.spinne = t[1];
		generate.head = t[2];
		generate.leftArm = t[3];
		generate.leftForearm = t[4];
		generate.rightArm = t[5];
		generate.rightForearm = t[6];
		generate.leftThigh = t[7];
		generate.leftCalf = t[8];
		generate.rightThigh = t[9];
		generate.rightCalf = t[10];
		generate.decalTargetParents = new Transform[sides.Length];
		for (int s = 0; s < sides.Length; s++)
		{
			// The side roots join the character only after their targets exist, with local
			// positions kept.
			sides[s].transform.SetParent(root.transform, false);
			generate.decalTargetParents[s] = sides[s].transform;
		}

		RagdollToAnim toAnim = root.AddComponent<RagdollToAnim>();
		toAnim.animClip = c[0];
		toAnim.firstTweener = t[0].GetComponent<Tweener>();
		toAnim.relativeTransform = t[0];

		SliderController slider = root.AddComponent<SliderController>();
		slider.maxTimeSlide = 0.5f;
		slider.minDistSlide = 20f;
		character.sliderController = slider;

		// A separate root, not a child of Character, so copying the character keeps the clone's
		// jointObject pointing at this one object. The same holds for the weapon prefabs given to
		// WeaponController.
		GameObject jointObject = new GameObject("JointObject");
		character.jointObject = jointObject.AddComponent<JointObject>();
		jointObject.AddComponent<HingeJoint>();
		Body(jointObject, true);

		WeaponController weapons = root.AddComponent<WeaponController>();
		weapons.weapons = prefabs;
		weapons.setActiveWeaponNameOnStart = "Brick";
		weapons.character = character;
		weapons.minDistToCharacter = 0.8f;
		weapons.sliderController = slider;
		weapons.targetWeapon = Obj("WeaponTarget", root, 0f, 0.55f, 0f).transform;
		weapons.layerChar = LayerChar;
		weapons.layerWeaponNoCollideChar = LayerWeaponNoChar;
		weapons.layerLocation = LayerLocation;

		GameObject shadowObj = Obj("Shadow", root, 0f, 0.02f, 0f);
		Shadow shadow = shadowObj.AddComponent<Shadow>();
		// Indexes 8 and 10 are the two calves and 0 the pelvis.
		shadow.targetA = t[8];
		shadow.targetB = t[10];
		shadow.targetCenter = t[0];
		shadowObj.AddComponent<MeshRenderer>().sharedMaterial = new Material("_Color");

		// Matches the main camera's position (0, 0.6, 4) and its field of view of 29.
		GameObject cameraTarget = Obj("CameraTarget", root, 0f, 0.6f, 4f);
		cameraTarget.tag = "CameraTarget";
		cameraTarget.AddComponent<CameraInit>().fieldOfView = 29f;
		return root;
	}

	//Prefab "Location": the ground and the screen borders on the location layer
	static GameObject Location()
	{
		GameObject root = new GameObject("Location");
		ScreenColliders sc = root.AddComponent<ScreenColliders>();
		sc.numLocationLayer = LayerLocation;
		sc.leftFactor = sc.rigthFactor = sc.topFactor = -0.5f;
		// The ground's top face is at y 0, since a 1-high box is centred at -0.5.
		sc.bodyBottom = Obj("Ground", root, 0f, -0.5f, 0f, LayerLocation);
		Box(sc.bodyBottom, 20f, 1f, 4f);
		// Borders at x ±2.05 with width 1 leave inner faces at ±1.55. The top at 2.1 with height 1
		// has its lower face at 1.6.
		sc.bodyLeft = Obj("LeftBorder", root, 2.05f, 0.5f, 0f, LayerLocation);
		Box(sc.bodyLeft, 1f, 6f, 4f);
		sc.bodyRight = Obj("RightBorder", root, -2.05f, 0.5f, 0f, LayerLocation);
		Box(sc.bodyRight, 1f, 6f, 4f);
		sc.bodyTop = Obj("TopBorder", root, 0f, 2.1f, 0f, LayerLocation);
		Box(sc.bodyTop, 10f, 1f, 4f);
		return root;
	}
}
