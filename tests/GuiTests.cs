/*
 * Tests that drive the running game through text commands passed to Game.Run and check the report
 * string it returns, or the saved preferences text from Game.Saved. Each test begins with
 * Game.Start, optionally seeded with saved keys such as WasBriefing or PlayerHearts, so that one
 * test's state doesn't leak into the next. Chartboost, Flurry and Mocean keep static call lists
 * that build up over a run, so tests clear them before checking exact sequences. Throw is the
 * shared helper, and it feeds the money and strength assertions.
 */
using UnityEngine;
using Xunit;

//Hearts, money, store, popup and back key, sound, ads and analytics, helpers
public class GuiTests
{
	//throws the selected weapon from (150, 300) n times, one each 1.5 s
	static string Throw(int n)
	{
		// Each throw is a tap followed by a 1.5 s wait, so the weapon has landed and its effects
		// have settled before the next tap.
		for (int i = 0; i < n; i++)
		{
			Game.Run("tap 150 300", "wait 1.5");
		}
		// A Run with no commands is used here only for the report after the last wait.
		return Game.Run();
	}

	[Fact]
	public void HeartRevivesOrOpensTheStore()
	{
		Game.Start("WasBriefing=1\nPlayerHearts=1");
		// Starting with a single heart, six throws lower strength to 70%, which gives the first
		// heart click something to restore.
		Assert.Contains("strength 70%", Throw(6));
		// The first click spends the only heart, taking the label to 0 and strength back to 100%.
		string show = Game.Run("click HeartButton", "wait 0.1");
		Assert.Contains("label HeartsLabel: 0", show);
		Assert.Contains("strength 100%", show);
		// With no hearts left, the same button opens the store on its hearts tab instead of
		// reviving.
		show = Game.Run("click HeartButton", "wait 0.5");
		Assert.Contains("store shown tabs HeartsButton", show);
		Assert.Contains("label Caption: 5 hearts 100$", show);
		Game.Run("quit");
		Assert.Contains("PlayerHearts=0", Game.Saved());
		// The error count is read from the store report, the last report taken in this test.
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void MoneyEarnedSavedAndReadAgain()
	{
		Game.Start();
		// Money starts at 600, and each throw adds 3: 603, 606, then 609 after three throws.
		Assert.Contains("label MoneyLabel: 600$", Game.Run());
		Assert.Contains("label MoneyLabel: 603$", Throw(1));
		Game.Run("pause");
		// The first pause saves no PlayerMoney key, while the second one does; the test pins both
		// outcomes.
		Assert.DoesNotContain("PlayerMoney", Game.Saved());
		Game.Run("resume");
		Assert.Contains("label MoneyLabel: 606$", Throw(1));
		Game.Run("pause");
		Assert.Contains("PlayerMoney=606", Game.Saved());
		Game.Run("resume");
		Throw(1);
		Game.Run("quit");
		Assert.Contains("PlayerMoney=609", Game.Saved());
		// Restart loads the 609 saved on quit, and the money bar then opens the store.
		Game.Restart();
		string show = Game.Run("click MoneyBar", "wait 0.5");
		Assert.Contains("label MoneyLabel: 609$", show);
		Assert.Contains("store shown", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void StoreTabsWeaponsHeartPacksAndTapOutside()
	{
		Game.Start();
		StoreController store = Game.Find<StoreController>();
		string show = Game.Run("click ShopButton", "wait 0.5");
		Assert.Contains("store shown tabs WeaponsButton HitButton", show);
		// The store slides from x = -630 by 285 to -345 when shown, and back to -630 when hidden.
		Assert.Equal(-630f + 285f, store.transform.localPosition.x, 1);
		Assert.DoesNotContain("ShopButton", show);
		// The latest Mocean call ends in 0, 125 while the store is open; after hiding, a call
		// ending in 0, 96 appears.
		Assert.EndsWith(", 0, 125)", Mocean.calls[Mocean.calls.Count - 1]);
		show = Game.Run("click StuckButton", "wait 0.1");
		Assert.Contains("label Caption: buy knife\nlabel Price: 100$", show);
		Assert.DoesNotContain("buy anvil", show);
		show = Game.Run("click KnifeButton", "wait 0.1");
		// The knife costs 100, so 600 becomes 500, its price label goes blank because it is owned,
		// and it becomes the selected weapon.
		Assert.Contains("label MoneyLabel: 500$", show);
		Assert.Contains("label Caption: knife\nlabel Price: \n", show);
		Assert.Contains("weapon Knife WT_STUCK", show);
		show = Game.Run("click ExplodeButton", "click BombButton", "wait 0.1");
		// The bomb costs 300, so 500 becomes 200; both purchases are saved as Knife=1 and Bomb=1.
		Assert.Contains("label MoneyLabel: 200$", show);
		Assert.Contains("weapon Bomb WT_EXPLODE", show);
		Assert.Contains("Knife=1\nBomb=1", Game.Saved());
		//too little money
		show = Game.Run("click ShootButton", "click GunButton", "wait 0.1");
		// The gun costs more than the 200 left, so a money popup shows and the money, the weapon
		// and the saved keys are unchanged.
		Assert.Contains("popup PWT_MONEY", show);
		Assert.Contains("label MoneyLabel: 200$", show);
		Assert.Contains("weapon Bomb", show);
		Assert.DoesNotContain("Gun=", Game.Saved());
		// Five hearts cost 100: hearts go from 2 to 7 and money from 200 to 100.
		show = Game.Run("click MoneyLeftButton", "wait 0.1", "click HeartsButton", "click Hearts5Button", "wait 0.1");
		Assert.Contains("label HeartsLabel: 7", show);
		Assert.Contains("label MoneyLabel: 100$", show);
		Assert.DoesNotContain("buy gun", show);
		Assert.DoesNotContain("ShootButton (", show);
		// Twenty hearts are more than 100 can buy, so the popup shows again and hearts stay at 7.
		show = Game.Run("click Hearts20Button", "wait 0.1");
		Assert.Contains("popup PWT_MONEY", show);
		Assert.Contains("label HeartsLabel: 7", show);
		//nested tabs come back with the weapons tab
		show = Game.Run("click CloseButton", "wait 0.1", "click WeaponsButton", "wait 0.1");
		Assert.DoesNotContain("popup", show);
		Assert.Contains("label Caption: buy gun", show);
		// A tap outside the store hides it and brings the shop button back at (910, 540).
		show = Game.Run("tap 800 300", "wait 0.5");
		Assert.Contains("store hidden", show);
		Assert.Contains("ShopButton (910, 540)", show);
		Assert.Equal(-630f, store.transform.localPosition.x, 1);
		Assert.Contains(Mocean.calls, c => c.EndsWith(", 0, 96)"));
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void BackKeyAndPopupButtons()
	{
		Game.Start();
		Chartboost.calls.Clear();
		// Escape first closes the open store.
		Assert.Contains("store hidden", Game.Run("click ShopButton", "wait 0.5", "key escape", "wait 0.5"));
		// With nothing open, escape shows exactly one interstitial.
		Game.Run("key escape", "wait 0.1");
		Assert.Equal(new[] { "Chartboost.ShowInterstitial" }, Chartboost.calls.ToArray());
		// The next escape opens the quit popup, and the escape after that closes it.
		string show = Game.Run("key escape", "wait 0.1");
		Assert.Contains("popup PWT_QUIT", show);
		Assert.Contains("QuitRightButton", show);
		Assert.DoesNotContain("popup", Game.Run("key escape", "wait 0.1"));
		//the need-money popup: nothing in the game shows it
		Game.Run("click ShopButton", "wait 0.5");
		// Opened directly on the input controller, because no game action leads to this popup.
		Game.Find<InputController>().guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_NEED_MONEY);
		show = Game.Run();
		Assert.Contains("popup PWT_NEED_MONEY", show);
		Assert.Contains("NeedMoneyRightButton (", show);
		Assert.DoesNotContain("QuitRightButton (", show);
		Assert.DoesNotContain("WeaponsButton (", show);
		Assert.DoesNotContain("BrickButton (", show);
		// The popup's right button opens the store on the money tab and closes the popup.
		show = Game.Run("click NeedMoneyRightButton", "wait 0.1");
		Assert.Contains("store shown tabs MoneyButton", show);
		Assert.DoesNotContain("popup", show);
		Assert.Contains("WeaponsButton (45, 600)", show);
		Game.Run("key escape", "wait 0.5", "key escape", "key escape", "wait 0.1", "click QuitRightButton", "wait 0.1");
		// Quitting completes only after a further 0.1 s wait, not within the Run that clicked the
		// button.
		Assert.False(Engine.HasQuit);
		Game.Run("wait 0.1");
		Assert.True(Engine.HasQuit);
		// Nothing was bought, so the defaults are saved: 600 money, 2 hearts and sound on.
		Assert.Contains("PlayerMoney=600\nPlayerHearts=2\nsound=1", Game.Saved());
		Assert.Equal(0, Engine.ErrorCount);
	}

	[Fact]
	public void SoundOffAndOn()
	{
		Game.Start();
		CharacterAudio audio = Game.Find<CharacterAudio>();
		bool played = false;
		// The tap throws a weapon, so a hit sound would play if sound were still on.
		string show = Game.Run("click SoundButton", "tap 150 300");
		Assert.Contains("sprite SoundBackground: SoundOff", show);
		Assert.Contains("sound off", show);
		Assert.Equal(0f, NGUITools.soundVolume);
		// The character's audio source is polled for 75 frames after the throw, to catch any sound
		// at all.
		for (int i = 0; i < 75; i++)
		{
			Game.Frames(1);
			played |= audio.source.isPlaying;
		}
		Assert.False(played);
		// A throw still earns its 3 with sound off.
		Assert.Contains("label MoneyLabel: 603$", Game.Run("pause"));
		Assert.Contains("sound=0", Game.Saved());
		show = Game.Run("resume", "click SoundButton", "tap 150 300");
		Assert.Contains("sprite SoundBackground: SoundOn", show);
		Assert.Equal(0.5f, NGUITools.soundVolume);
		for (int i = 0; i < 75; i++)
		{
			Game.Frames(1);
			played |= audio.source.isPlaying;
		}
		Assert.True(played);
		Game.Run("quit");
		Assert.Contains("sound=1", Game.Saved());
		Assert.Equal(0, Engine.ErrorCount);
		//started again with sound off: the button shows it
		Game.Start("WasBriefing=1\nsound=0");
		Assert.Contains("sprite SoundBackground: SoundOff", Game.Run());
	}

	[Fact]
	public void AdsAndAnalyticsCalls()
	{
		Game.Start();
		Chartboost.calls.Clear();
		// Twenty-nine taps show no interstitial, and the thirtieth shows one.
		for (int i = 0; i < 29; i++)
		{
			Game.Run("tap 480 600");
		}
		Assert.Empty(Chartboost.calls);
		Game.Run("tap 480 600");
		Assert.Equal(new[] { "Chartboost.ShowInterstitial" }, Chartboost.calls.ToArray());
		Game.Run("click MoreAppsButton");
		// The range skips index 0, which holds the interstitial from the thirtieth tap.
		Assert.Equal(new[] { "Chartboost.ShowMoreApps", "Chartboost.CacheMoreApps" }, Chartboost.calls.GetRange(1, 2).ToArray());
		Flurry.calls.Clear();
		Game.Run("click ShopButton");
		Assert.Equal(new[] { "Flurry.LogEvent(Open_Store, True)" }, Flurry.calls.ToArray());
		Chartboost.calls.Clear();
		Flurry.calls.Clear();
		Mocean.calls.Clear();
		// Pause stops both services, resume starts them, and quit stops them again; Mocean gets
		// only a Kill.
		Game.Run("pause", "resume", "quit");
		Assert.Equal(new[] { "Chartboost.StopCB", "Chartboost.StartCB", "Chartboost.StopCB" }, Chartboost.calls.ToArray());
		Assert.Equal(new[] { "Flurry.EndSession", "Flurry.StartSession(YOUR_FLURRY_API_KEY)", "Flurry.EndSession" }, Flurry.calls.ToArray());
		Assert.Single(Mocean.calls);
		Assert.StartsWith("Mocean.Kill(", Mocean.calls[0]);
		Assert.Equal(0, Engine.ErrorCount);
	}

	[Fact]
	public void Helpers()
	{
		Engine.Reset();
		GameObject root = new GameObject("Root");
		GameObject a = new GameObject("A");
		a.transform.SetParent(root.transform, false);
		new GameObject("Deep").transform.SetParent(a.transform, false);
		a.AddComponent<DeparentOnAwake>();
		new GameObject("B").transform.SetParent(root.transform, false);
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(1f, 1f, 0f);
		// With root at (0, 1, 0) and target at (1, 1, 0), the direction is straight along +x, so
		// the angle is 0.
		root.transform.position = new Vector3(0f, 1f, 0f);
		root.AddComponent<Angle>().target = target;
		Engine.RegisterScene("Helpers", root, target);
		Engine.LoadScene("Helpers");
		GameObject live = Engine.Live<Angle>()[0].gameObject;
		// A is already missing under the loaded root before the first frame.
		Assert.Null(Utils.GetChildByName(live, "A"));
		Game.Frames(1);
		Angle angle = live.GetComponent<Angle>();
		Assert.Equal(0f, angle.agnle, 2);
		//A has left the root, keeping Deep, and lost its DeparentOnAwake
		GameObject left = Engine.Live<Transform>().Find(t => t.name == "A").gameObject;
		Assert.Null(left.transform.parent);
		Assert.Null(left.GetComponent<DeparentOnAwake>());
		Assert.Equal("Deep", Utils.GetChildByName(left, "Deep", false).name);
		// A is put back under the live root to test the search depth.
		left.transform.SetParent(live.transform, false);
		Assert.Equal("Deep", Utils.GetChildByName(live, "Deep").name);
		// With false, the search covers direct children only, so the grandchild Deep is missed
		// while the child B is found.
		Assert.Null(Utils.GetChildByName(live, "Deep", false));
		Assert.Equal("B", Utils.GetChildByName(live, "B", false).name);
		//Angle to a target moved down-left of it
		angle.target.transform.position = new Vector3(-1f, 0f, 0f);
		Game.Frames(1);
		Assert.Equal(135f, angle.agnle, 1);
		Assert.Equal(-0.7071f, angle.dot, 3);
		// Rotating (1, 0, 5) by π/2 turns x into y and keeps z: (0, 1, 5).
		Vector3 r = Utils.RotateVector(new Vector3(1f, 0f, 5f), Mathf.PI / 2f);
		Assert.Equal(0f, r.x, 4);
		Assert.Equal(1f, r.y, 4);
		Assert.Equal(5f, r.z);
		Assert.Equal(50f, Utils.RelPrecent(50f, 75f), 3);
		Assert.Equal(150f, Utils.ValuePrecent(200f, 25f), 3);
		// Each platform maps to its streaming assets path, and the Linux player gets the same path
		// as the editor.
		string[] paths = { "/app/Data/StreamingAssets/", "/app/Data/Raw/", "jar:file:///app/Data!/assets/", "/app/Data/StreamingAssets/" };
		RuntimePlatform[] platforms = { RuntimePlatform.WindowsEditor, RuntimePlatform.IPhonePlayer, RuntimePlatform.Android, RuntimePlatform.LinuxPlayer };
		for (int i = 0; i < paths.Length; i++)
		{
			Engine.Platform = platforms[i];
			Assert.Equal(paths[i], Utils.GetStreamingAssets());
		}
		Assert.Equal(0, Engine.ErrorCount);
	}

	[Fact]
	public void TutorialKeepsBackKeyMoneyBarAndHeartOff()
	{
		// Empty prefs mean no WasBriefing, so the tutorial is running, and escape, the money bar
		// and the heart button all do nothing.
		Game.Start("");
		Chartboost.calls.Clear();
		string show = Game.Run("key escape", "wait 0.1", "key escape", "wait 0.1", "click MoneyBar", "wait 0.5", "click HeartButton", "wait 0.5");
		Assert.DoesNotContain("popup", show);
		Assert.Empty(Chartboost.calls);
		Assert.Contains("store hidden", show);
		Assert.Contains("label HeartsLabel: 2", show);
	}

	[Fact]
	public void HeartAndMoneyRules()
	{
		//a bought weapon is selected without paying; a heart at full strength does nothing
		Game.Start("WasBriefing=1\nPlayerMoney=50\nPlayerHearts=80\nAnvil=1");
		string show = Game.Run("click ShopButton", "wait 0.5");
		Assert.Contains("label Caption: anvil\nlabel Price: \n", show);
		show = Game.Run("click AnvilButton", "click HeartButton", "wait 0.1");
		Assert.Contains("weapon Anvil WT_HIT", show);
		Assert.Contains("label MoneyLabel: 50$", show);
		Assert.Contains("label HeartsLabel: 80", show);
		Assert.Contains("strength 100%", show);
		HeartButton heart = Game.Find<HeartButton>();
		// 80 + 20 = 100, which the label shows as 99+.
		heart.AddHearts(20);
		Assert.Contains("label HeartsLabel: 99+", Game.Run());
		// Removing 101 from 100 hearts, and cashing 51 from 50 money, both end at 0 rather than
		// going negative.
		heart.RemoveHearts(101);
		Game.Find<MoneyBar>().cashMoney(51);
		show = Game.Run();
		Assert.Contains("label HeartsLabel: 0", show);
		Assert.Contains("label MoneyLabel: 0$", show);
		Game.Run("quit");
		Assert.Contains("PlayerMoney=0\nPlayerHearts=0", Game.Saved());
	}

	[Fact]
	public void TimerLabelAndSingletonAfterDestroy()
	{
		Game.Start();
		GuiTimer timer = Game.Find<GuiTimer>();
		// The label shows minutes:seconds, so 75 s reads 1:15 and 600 s reads 10:00, while 5000 s
		// reads 59:00.
		int[] seconds = { 0, 7, 75, 600, 5000 };
		string[] texts = { "0:00", "0:07", "1:15", "10:00", "59:00" };
		for (int i = 0; i < seconds.Length; i++)
		{
			timer.SetLable(seconds[i]);
			Assert.Equal(texts[i], timer.GetComponent<UILabel>().text);
		}
		//a destroyed money bar saves, and Instance finds the next one
		MoneyBar first = MoneyBar.Instance;
		// The clone is a second money bar, ready to become Instance once the first is gone.
		MoneyBar next = ((GameObject)Object.Instantiate(first.gameObject)).GetComponent<MoneyBar>();
		// Spending 100 of 600 leaves 500, which is saved when the first bar is destroyed.
		first.cashMoney(100);
		Object.Destroy(first.gameObject);
		Game.Frames(1);
		Assert.Contains("PlayerMoney=500", Game.Saved());
		Assert.Same(next, MoneyBar.Instance);
		Assert.Equal(0, Engine.ErrorCount);
	}
}
