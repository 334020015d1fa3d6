using System.Collections.Generic;
using UnityEngine;
using Xunit;

//Slap, throws, stuck weapons, explosives, shooting, drag, death and revival
public class CharacterTests
{
	//a later run with 1000$ and every weapon bought
	static void Start()
	{
		Game.Start("WasBriefing=1\nPlayerMoney=1000\nAnvil=1\nKnife=1\nBomb=1\nGun=1\nLauncher=1");
	}

	//picks a bought weapon in the store, then closes the store
	static void Pick(string tab, string weapon)
	{
		// Expects the button name without "Button" as the weapon, so AnvilButton must show "weapon
		// Anvil".
		Assert.Contains("weapon " + weapon.Replace("Button", ""), Game.Run("click ShopButton", "wait 0.5", "click " + tab, "click " + weapon, "key escape", "wait 0.5"));
	}

	//the first finger at (x, y) in that phase for some frames
	static void Touch(float x, float y, TouchPhase phase, int frames = 1)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase, tapCount = 1 });
			Game.Frames(1);
		}
		if (phase == TouchPhase.Ended)
		{
			// After Ended the finger is cleared, so later frames see no touch.
			Engine.SetTouches();
		}
	}

	[Fact]
	public void SlapHitsByTheSwipeDirection()
	{
		Start();
		string show = Game.Run("swipe 250 330 480 330");
		Assert.Contains("playing HitRight", show);
		// Each slap here takes 1% strength and pays 5$: 99% and 1005$, then 98% and 1010$, then
		// 97%.
		Assert.Contains("strength 99%", show);
		Assert.Contains("label MoneyLabel: 1005$", show);
		show = Game.Run("wait 1", "swipe 700 330 480 330");
		Assert.Contains("playing HitLeft", show);
		Assert.Contains("strength 98%", show);
		Assert.Contains("label MoneyLabel: 1010$", show);
		//a swipe that rests a frame on the way still slaps
		Game.Run("wait 1");
		Touch(250, 330, TouchPhase.Began);
		Touch(250, 330, TouchPhase.Stationary);
		Touch(480, 330, TouchPhase.Moved, 3);
		Touch(480, 330, TouchPhase.Ended);
		show = Game.Run("wait 0.1");
		Assert.Contains("playing HitRight", show);
		Assert.Contains("strength 97%", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void ThrownWeaponsHitAndRest()
	{
		Start();
		string show = Game.Run("tap 150 300", "wait 0.5");
		Assert.Contains("playing HitRight", show);
		Assert.Contains("strength 95%", show);
		Assert.Contains("label MoneyLabel: 1003$", show);
		//gone after resting liveTime
		Assert.Single(Engine.Live<Weapon>());
		Game.Run("wait 1.5");
		Assert.Empty(Engine.Live<Weapon>());
		show = Game.Run("swipe 800 300 750 300");
		Assert.Contains("playing HitLeft", show);
		Assert.Contains("label MoneyLabel: 1006$", show);
		Game.Run("wait 1.5");
		//a slide from far away with the anvil throws the character into ragdoll
		Pick("HitButton", "AnvilButton");
		show = Game.Run("drag 800 500 750 450");
		Assert.Contains("character CS_RAGDOLL_FREE", show);
		Assert.Contains("strength 80%", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void KnivesStickIntoBones()
	{
		Start();
		Pick("StuckButton", "KnifeButton");
		Game.Run("tap 800 300", "wait 0.5");
		string show = Game.Run("tap 150 450", "wait 0.5");
		Assert.Contains("stuck 2", show);
		Assert.Contains("strength 95%", show);
		Assert.Contains("label MoneyLabel: 1010$", show);
		List<Rigidbody> bones = Game.Find<Character>().ragdollRigidBodies;
		Assert.Equal(2, Engine.Live<WeaponStuckBehavior>().Count);
		foreach (WeaponStuckBehavior knife in Engine.Live<WeaponStuckBehavior>())
		{
			Assert.Contains(knife.transform.parent.rigidbody, bones);
			Assert.True(knife.rigidbody.isKinematic);
			Assert.Contains(knife, Game.Find<Character>().stuckWeapons);
		}
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void BombExplodesOnTheCharacter()
	{
		Start();
		Pick("ExplodeButton", "BombButton");
		Game.Run("tap 800 300");
		WeaponExplodeBehavior bomb = Game.Find<WeaponExplodeBehavior>();
		string show = Game.Run("wait 0.55");
		Assert.Contains("character CS_RAGDOLL_FREE", show);
		Assert.Contains("strength 70%", show);
		Assert.Contains("label MoneyLabel: 1010$", show);
		Assert.False(bomb.weapon.renderers[0].enabled);
		Assert.True(bomb.audio.isPlaying);
		//pushed up from where it stood (pelvis at y 274)
		Game.Run("wait 0.2");
		Assert.True(Camera.main.WorldToScreenPoint(Game.Find<Character>().pelvis.position).y > 350f);
		Game.Run("wait 1");
		Assert.Null(Game.Find<WeaponExplodeBehavior>());
		Assert.Contains("errors 0", Game.Run());
	}

	[Fact]
	public void GunAndLauncherShoot()
	{
		Start();
		Pick("ShootButton", "GunButton");
		Touch(150, 300, TouchPhase.Began);
		//the gun at the finger, aimed at the character, hits it
		Touch(150, 300, TouchPhase.Stationary, 25);
		WeaponShotBehavior gun = Game.Find<WeaponShotBehavior>();
		Assert.True(gun.gameObject.activeSelf);
		// Screen z is the depth from the camera and counts in the distance, so the gun must also
		// be about 4 units in front of the camera.
		Assert.InRange(Vector3.Distance(Camera.main.WorldToScreenPoint(gun.transform.position), new Vector3(150, 300, 4)), 0f, 20f);
		Assert.True(gun.transform.forward.x < -0.9f);
		string show = Game.Run();
		Assert.Contains("playing HitRight", show);
		Assert.Contains("strength 82%", show);
		Assert.Contains("label MoneyLabel: 1009$", show);
		Touch(150, 300, TouchPhase.Ended);
		Assert.False(gun.gameObject.activeSelf);

		Pick("ShootButton", "LauncherButton");
		Touch(150, 300, TouchPhase.Began);
		//one grenade: ragdoll, damaged once (10)
		Touch(150, 300, TouchPhase.Stationary, 10);
		show = Game.Run();
		Assert.Contains("character CS_RAGDOLL_FREE", show);
		Assert.Contains("strength 62%", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void DraggedCharacterFallsAndGetsUp()
	{
		Start();
		Touch(480, 330, TouchPhase.Began);
		Assert.Contains("character CS_RAGDOLL_DRAG", Game.Run());
		//the spine follows the finger up
		Touch(480, 640, TouchPhase.Moved, 200);
		Transform spine = Game.Find<Character>().ragdollRigidBodies[1].transform;
		Assert.InRange(Camera.main.WorldToScreenPoint(spine.position).y, 550f, 610f);
		Touch(480, 640, TouchPhase.Ended);
		Assert.Contains("character CS_RAGDOLL_FREE", Game.Run());
		string show = Game.Run("wait 1");
		//it hit the ground at over 4 m/s
		Assert.True(Game.Find<Character>().percentStrength < 100f);
		// 1002$ means the one ground hit paid 2$.
		Assert.Contains("label MoneyLabel: 1002$", show);
		show = Game.Run("wait 7");
		Assert.Contains("character CS_ANIM", show);
		Assert.Contains("playing Idle", show);
		Assert.Contains("errors 0", show);
	}

	//shoots the gun from the left until the character dies
	static string Kill()
	{
		string show = "";
		// At most 60 holds of 0.1 s each, stopping as soon as strength shows 0%.
		for (int i = 0; i < 60 && !show.Contains("strength 0%"); i++)
		{
			show = Game.Run("hold 150 300 0.1");
		}
		return show;
	}

	//the label's "m:ss" in seconds
	static int Timer(string show)
	{
		// 13 is the length of "label Timer: ", and "1:05" gives 65. A Timer label must be present,
		// or Find returns null and this throws.
		string[] t = System.Array.Find(show.Split('\n'), l => l.StartsWith("label Timer: ")).Substring(13).Split(':');
		return int.Parse(t[0]) * 60 + int.Parse(t[1]);
	}

	[Fact]
	public void DeathCountsDownToRevival()
	{
		Start();
		Pick("ShootButton", "GunButton");
		string show = Kill();
		Assert.Contains("character CS_RAGDOLL_FREE", show);
		Assert.Contains("label Timer: 0:15", show);
		Assert.Equal("Die", Game.Find<CharacterAudio>().source.clip.name);
		show = Game.Run("click HeartButton", "wait 3");
		Assert.Contains("character CS_ANIM CAS_IDLE strength 100%", show);
		Assert.DoesNotContain("label Timer", show);

		//dies again after the heart, with a knife stuck; hits while dead add seconds, no money
		Pick("StuckButton", "KnifeButton");
		Assert.Contains("stuck 1", Game.Run("tap 800 300", "wait 0.5"));
		Pick("ShootButton", "GunButton");
		show = Kill();
		string money = System.Array.Find(show.Split('\n'), l => l.StartsWith("label MoneyLabel"));
		int timer = Timer(show);
		show = Game.Run("hold 150 300 0.5", "wait 1");
		Assert.Contains(money, show);
		Assert.True(Timer(show) > timer);
		timer = Timer(show);
		show = Game.Run("wait 5");
		// The timer counts down one per second of game time.
		Assert.Equal(timer - 5, Timer(show));
		Assert.Contains("stuck 1", show);
		Assert.DoesNotContain("decals 0", show);
		// After the 5 s above the timer shows timer - 5, so this waits 0.5 s past zero. For
		// example, timer 20 shows 15, then the test waits 15.5.
		show = Game.Run("wait " + (timer - 4.5f));
		Assert.DoesNotContain("label Timer", show);
		Assert.Contains("strength 100% stuck 0", show);
		Assert.Contains("decals 0", show);
		show = Game.Run("wait 3");
		Assert.Contains("character CS_ANIM", show);
		Assert.Contains("playing Idle", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void SlapOnlyFromStanding()
	{
		Start();
		//not while an idle animation plays
		string show = Game.Run("wait 9", "swipe 250 330 480 330");
		Assert.Contains("playing DanceStart", show);
		Assert.Contains("strength 100%", show);
		//not while lying after a drag
		Touch(480, 330, TouchPhase.Began);
		Touch(480, 330, TouchPhase.Ended);
		show = Game.Run("wait 1", "swipe 300 170 700 170", "wait 0.2");
		Assert.Contains("character CS_RAGDOLL_FREE CAS_IDLE strength 100%", show);
		// Money is still 1000$, so neither swipe paid.
		Assert.Contains("label MoneyLabel: 1000$", show);
	}

	[Fact]
	public void SlideThrowFollowsTheFinger()
	{
		Start();
		//a tap near the character throws nothing
		Game.Run("tap 680 200");
		Assert.Empty(Engine.Live<Weapon>());
		//a touch lifted while weapon control is off leaves the next tap its throw
		InputController input = Game.Find<InputController>();
		Touch(150, 500, TouchPhase.Began);
		// Control is off only while Ended is handled.
		input.isWeaponControlEnabled = false;
		Touch(150, 500, TouchPhase.Ended);
		input.isWeaponControlEnabled = true;
		Game.Run("wait 1", "tap 150 300");
		Assert.Single(Engine.Live<Weapon>());
		Game.Run("wait 3");
		//each slide from far away throws one that follows the finger for 0.5 s
		for (int slide = 0; slide < 2; slide++)
		{
			Touch(150, 500, TouchPhase.Began);
			Touch(150, 530, TouchPhase.Moved, 5);
			Rigidbody brick = Assert.Single(Engine.Live<Weapon>()).rigidbody;
			Touch(400, 450, TouchPhase.Moved, 10);
			Assert.False(brick.useGravity);
			Assert.True(brick.velocity.x < -1f);
			Touch(400, 450, TouchPhase.Moved, 15);
			Assert.True(brick.useGravity);
			Touch(400, 450, TouchPhase.Stationary, 20);
			Touch(400, 450, TouchPhase.Ended);
			Game.Run("wait 3");
		}
	}

	[Fact]
	public void StuckWeaponsAtMostTenAndDropped()
	{
		Start();
		Pick("StuckButton", "KnifeButton");
		Character ch = Game.Find<Character>();
		//knives from both sides at varied heights, so that they do not land on each other
		System.Func<int, string> tap = k => "tap " + (k % 2 == 0 ? 760 + k * 7 % 60 : 200 - k * 7 % 60) + " " + (200 + k * 53 % 400);
		int i = 0;
		// Stops at ten stuck knives or after 40 taps.
		for (; i < 40 && ch.stuckWeapons.Count < 10; i++)
		{
			Game.Run(tap(i), "wait 0.6");
		}
		//the 11th drops the oldest
		WeaponStuckBehavior first = ch.stuckWeapons[0];
		WeaponStuckBehavior last = ch.stuckWeapons[9];
		// A new knife in the tenth slot means the list has shifted. Stops at 60 taps in all.
		for (; i < 60 && ch.stuckWeapons[9] == last; i++)
		{
			Game.Run(tap(i), "wait 0.6");
		}
		Assert.Equal(10, ch.stuckWeapons.Count);
		Assert.DoesNotContain(first, ch.stuckWeapons);
		Game.Run("wait 1");
		Assert.DoesNotContain(first, Engine.Live<WeaponStuckBehavior>());
		//a ground impact over 6 drops all; landing removes them
		ch.HitOnGround(6f);
		Assert.Equal(10, ch.stuckWeapons.Count);
		ch.HitOnGround(6.5f);
		Assert.Empty(ch.stuckWeapons);
		// Dropped knives are unparented and move under physics again.
		Assert.Null(last.transform.parent);
		Assert.False(last.rigidbody.isKinematic);
		Game.Run("wait 3");
		Assert.Empty(Engine.Live<WeaponStuckBehavior>());
		Assert.Contains("errors 0", Game.Run());
	}

	[Fact]
	public void ExplosionDamagesOnceAndSetsOffOthers()
	{
		Start();
		Pick("ExplodeButton", "BombButton");
		WeaponController weapons = Game.Find<WeaponController>();
		Weapon far = weapons.InitWeapon(new Vector3(1.4f, 1.2f, 0f), Vector3.zero, Vector3.zero, false);
		Weapon near = weapons.InitWeapon(new Vector3(1.45f, 1.3f, 0f), Vector3.zero, Vector3.zero, false);
		Weapon brick = System.Array.Find(weapons.weapons, w => w.name == "Brick").InitWeapon(new Vector3(1.4f, 2.8f, 0f), Vector3.zero, Vector3.zero, false);
		//a bomb in the radius of another goes off too; the character is out of it
		far.GetComponent<WeaponExplodeBehavior>().Explode();
		Assert.False(near.renderers[0].enabled);
		string show = Game.Run();
		// Strength is still 100% because the character stood outside both radii.
		Assert.Contains("character CS_ANIM CAS_IDLE strength 100%", show);
		//a brick above them, out of their radius, is left alone
		Assert.Equal(Scenes.LayerWeapon, brick.gameObject.layer);
		//exploding twice on the character damages (30) and earns (10) once
		Weapon bomb = weapons.InitWeapon(new Vector3(0f, 0.5f, 0f), Vector3.zero, Vector3.zero, false);
		bomb.GetComponent<WeaponExplodeBehavior>().Explode();
		bomb.GetComponent<WeaponExplodeBehavior>().Explode();
		show = Game.Run();
		// Only one explosion's worth: 100% to 70% and 1000$ to 1010$.
		Assert.Contains("character CS_RAGDOLL_FREE CAS_IDLE strength 70%", show);
		Assert.Contains("label MoneyLabel: 1010$", show);
	}

	[Fact]
	public void GunReloadsAfterBulletCount()
	{
		Start();
		Pick("ShootButton", "GunButton");
		//a shot is a bullet and a burst of 3: 10 shots, then 0.5 s of reload
		HashSet<WeaponBullet> bullets = new HashSet<WeaponBullet>();
		Touch(150, 300, TouchPhase.Began);
		for (int i = 0; i < 90; i++)
		{
			Touch(150, 300, TouchPhase.Stationary);
			bullets.UnionWith(Engine.Live<WeaponBullet>());
			if (i == 65)
			{
				// Ten shots of one bullet plus a burst of 3 make 40. The reload keeps new bullets
				// out until later.
				Assert.Equal(40, bullets.Count);
			}
		}
		// More than 40 by the end shows that firing resumed after the reload.
		Assert.True(bullets.Count > 40);
		//a gun with two burst targets fires its burst from them
		WeaponShotBehavior gun = Game.Find<WeaponShotBehavior>();
		gun.bulletTargets = new Transform[] { gun.bulletTargets[0], gun.bulletTargets[1] };
		bullets.Clear();
		for (int i = 0; i < 10; i++)
		{
			Touch(150, 300, TouchPhase.Stationary);
			bullets.UnionWith(Engine.Live<WeaponBullet>());
		}
		Assert.Equal(8, bullets.Count);
		Assert.Equal(0, Engine.ErrorCount);
	}

	[Fact]
	public void BoneImpactOnGroundOverMinImpactForce()
	{
		Start();
		Character ch = Game.Find<Character>();
		ch.SetState(Character.CharState.CS_RAGDOLL_FREE);
		Game.Frames(50);
		Rigidbody spine = ch.ragdollRigidBodies[1];
		//dropped from a height at a speed: under 4 m/s, 4 to 6, over 6, over 6 on another layer
		float[] heights = { 0.6f, 1f, 1f, 1f };
		float[] speeds = { 0f, 0f, 8f, 8f };
		// Money adds up across cases: +2$ for each impact of 4 m/s or more on the location layer.
		string[] money = { "1000$", "1002$", "1004$", "1004$" };
		// Sparks appear only for the impact over 6 on the location layer.
		int[] sparks = { 0, 0, 1, 0 };
		float strength = 100f;
		for (int i = 0; i < 4; i++)
		{
			// Case 3 puts the ground collider on layer 0, where the impact neither pays, damages
			// nor sparks.
			Game.Find<ScreenColliders>().bodyBottom.layer = i == 3 ? 0 : Scenes.LayerLocation;
			spine.transform.position = new Vector3(0f, heights[i], 0f);
			spine.velocity = new Vector3(0f, -speeds[i], 0f);
			Game.Frames(25);
			Assert.Contains("label MoneyLabel: " + money[i], Game.Run());
			// Strength falls only in cases 1 and 2.
			Assert.Equal(i == 1 || i == 2, ch.percentStrength < strength);
			Assert.Equal(sparks[i], Engine.Live<ParticleEmitter>().FindAll(e => e.particleCount > 0).Count);
			strength = ch.percentStrength;
		}
	}

	[Fact]
	public void DeadTimerAddsASecondAHit()
	{
		Start();
		Character ch = Game.Find<Character>();
		ch.Damage(100f);
		Assert.Contains("label Timer: 0:15", Game.Run());
		//two hits while dead
		ch.Damage(1f);
		ch.Damage(1f);
		Game.Frames(1);
		// 15 plus one second for each of the two hits.
		Assert.Contains("label Timer: 0:17", Game.Run());
		// Two seconds of game time bring it back to 15.
		Assert.Contains("label Timer: 0:15", Game.Run("wait 2"));
	}
}
