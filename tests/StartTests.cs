using UnityEngine;
using Xunit;

//The start, the tutorial of a first run, later runs
public class StartTests
{
	[Fact]
	public void StartLoadsGameAndPreloads()
	{
		// not ready: the preload is watched from the first frame.
		Game.Start("", false);
		Assert.Contains("scene Start", Game.Run("wait 0.1"));
		Assert.Contains("scene Game", Game.Run("wait 0.2"));
		Game.Run("wait 2");
		// at 2 s the preload is still partway: the money bar exists but no character yet.
		Assert.InRange(Game.Find<UISlider>().sliderValue, 0.4f, 0.5f);
		Assert.NotNull(Game.Find<MoneyBar>());
		Assert.Null(Game.Find<Character>());
		Assert.Equal("UI Camera", Game.Find<MoneyBar>().transform.parent.parent.name);

		string show = Game.Run("wait 4.5");
		Assert.False(Game.Find<GuiPreLoad>().gameObject.activeSelf);
		Assert.Contains("briefing Briefing0", show);
		Assert.Contains("character CS_ANIM", show);
		Assert.Contains("decals 0", show);
		Assert.Equal(28 * 4, Game.Find<Edelweiss.DecalSystem.DS_SkinnedDecals>().SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer.sharedMesh.vertexCount);
		// a perspective camera at (0, 0.6, 4) with a 29-degree field of view, as the decal sides
		// and screen taps rely on.
		Assert.Equal(new Vector3(0f, 0.6f, 4f), Camera.main.transform.position);
		Assert.Equal(29f, Camera.main.fieldOfView);
		Assert.False(Camera.main.orthographic);
		Assert.Equal(2.05f, Game.Find<ScreenColliders>().bodyLeft.transform.position.x, 2);
		// the ad library is set up, then one interstitial is shown.
		Assert.Equal(new[] { "Chartboost.Init(YOUR_CHARTBOOST_APP_ID, YOUR_CHARTBOOST_APP_SIGNATURE)", "Chartboost.ShowInterstitial" }, Chartboost.calls.ToArray());
		Assert.Contains("Flurry.LogEvent(Start_Application, True)", Flurry.calls);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void TutorialOnFirstRun()
	{
		// with no WasBriefing the tutorial resets money and hearts to 600$ and 2 despite these
		// prefs.
		Game.Start("PlayerMoney=50\nPlayerHearts=9");
		string show = Game.Run("tap 100 300");
		Assert.Contains("briefing Briefing1", show);
		Assert.Contains("label MoneyLabel: 600$", show);
		Assert.Contains("label HeartsLabel: 2", show);
		show = Game.Run("wait 0.3", "click ShopButton", "wait 0.5");
		Assert.Contains("briefing Briefing2", show);
		// only the stuck tab is offered.
		Assert.Contains("store shown tabs WeaponsButton StuckButton", show);
		Assert.Contains("StuckButton (100, 540) KnifeButton", show);
		Assert.DoesNotContain("HitButton", show);
		show = Game.Run("click KnifeButton", "wait 0.5");
		Assert.Contains("briefing Briefing3", show);
		Assert.Contains("store hidden", show);
		Assert.Contains("weapon Knife WT_STUCK", show);
		// three knife attacks end the tutorial's attack step and leave the body in free ragdoll.
		Assert.Contains("attack 1 / 3", Game.Run("tap 150 300", "wait 1"));
		Assert.Contains("attack 2 / 3", Game.Run("tap 150 300", "wait 1"));
		show = Game.Run("tap 150 300", "wait 1");
		Assert.Contains("briefing Briefing4", show);
		Assert.Contains("character CS_RAGDOLL_FREE", show);
		Assert.Contains("strength 0%", show);
		show = Game.Run("click HeartButton", "wait 0.5");
		Assert.Contains("briefing Briefing5", show);
		Assert.Contains("strength 100%", show);
		Assert.Contains("label HeartsLabel: 1", show);
		// ragdoll control stays off until the tap that ends the tutorial.
		Assert.False(Game.Find<InputController>().isRagdollControlEnabled);
		show = Game.Run("tap 480 600", "wait 0.3");
		Assert.Contains("briefing none", show);
		Assert.True(Game.Find<InputController>().isRagdollControlEnabled && Game.Find<InputController>().isWeaponControlEnabled);
		Assert.Contains("WasBriefing=1", Game.Saved());
		Assert.Contains(Mocean.calls, c => c.StartsWith("Mocean.Init(0, 0, 0, 77, 30)"));
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void LaterRunSkipsTheTutorial()
	{
		Game.Start("WasBriefing=1\nPlayerMoney=123\nPlayerHearts=7", false);
		Game.Run("wait 5");
		// polled frame by frame to catch the first frame after the preload.
		while (Game.Find<GuiPreLoad>().gameObject.activeSelf)
		{
			Game.Frames(1);
		}
		string show = Game.Run();
		Assert.Contains("briefing none", show);
		Assert.Contains("label MoneyLabel: 123$", show);
		Assert.Contains("label HeartsLabel: 7", show);
		Assert.True(Game.Find<InputController>().enabled && Game.Find<InputController>().isWeaponControlEnabled);
		// these calls come 0.2 s after the preload ends, not with it.
		Assert.Empty(Mocean.calls);
		Game.Run("wait 0.2");
		Assert.Equal(2, Mocean.calls.Count);
		Assert.StartsWith("Mocean.Init(0, 0, 0, 77, 30)", Mocean.calls[0]);
		Assert.EndsWith(", 0, 96)", Mocean.calls[1]);
	}
}
