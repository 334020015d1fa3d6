using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

//Idle life, decals, shadow, particles, and the rules they rest on
public class LifeTests
{
	//steps 0.1 s at a time until show prints the text, at most the seconds given
	static string Until(string text, float seconds = 30f)
	{
		// gives up after the seconds given and returns the last show, so callers assert on the
		// text.
		string show = Game.Run();
		for (float t = 0f; t < seconds && !show.Contains(text); t += 0.1f)
		{
			show = Game.Run("wait 0.1");
		}
		return show;
	}

	//the mesh the decals are drawn with
	static Mesh DecalsMesh()
	{
		return Game.Find<Edelweiss.DecalSystem.DS_SkinnedDecals>().SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer.sharedMesh;
	}

	//world centres of the decals shown (a run of 4 vertices each)
	static Vector3[] Decals()
	{
		Mesh mesh = DecalsMesh();
		Color[] c = mesh.colors;
		Vector3[] v = mesh.vertices;
		// a decal shows when its first vertex has alpha above 0.5; vertices 0 and 2 are opposite
		// corners, so their midpoint is the centre.
		return Enumerable.Range(0, c.Length / 4).Where(i => c[i * 4].a > 0.5f).Select(i => (v[i * 4] + v[i * 4 + 2]) * 0.5f).ToArray();
	}

	[Fact]
	public void IdleLife()
	{
		Game.Start();
		AudioSource voice = Game.Find<CharacterAudio>().source;
		//the first random clip goes on to its loop clip, then its end clip, then idle
		Assert.Contains("playing DanceStart", Until("playing DanceStart"));
		Assert.Contains("playing DanceLoop", Until("playing DanceLoop"));
		Assert.Contains("playing DanceEnd", Until("playing DanceEnd", 10.5f));
		Assert.Contains("playing Idle", Until("playing Idle"));
		float idle = Time.time;
		// idle still plays at 5.9 s; the next clip must come within 5.2 s more.
		Assert.Contains("playing Idle", Game.Run("wait 5.9"));
		//the next one 6-11 s later: the talk clip, with a phrase
		string show = Until("playing Talk", 5.2f);
		Assert.Contains("playing Talk", show);
		Assert.InRange(Time.time - idle, 6f, 11f);
		Assert.True(voice.isPlaying && voice.clip.name.StartsWith("Phrase"));
		//a hit: the hit clip and a scream, then idle again
		Until("playing Idle");
		show = Game.Run("tap 150 300", "wait 0.2");
		Assert.Contains("playing HitRight", show);
		Assert.True(voice.isPlaying && voice.clip.name.StartsWith("Scream"));
		show = Game.Run("wait 0.5");
		Assert.Contains("playing Idle", show);
		Assert.Contains("character CS_ANIM CAS_IDLE", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void IdleClipsAfterACutTalk()
	{
		Game.Start();
		CharacterAnimation anim = Game.Find<CharacterAnimation>();
		//a hit cuts the talk clip and its phrase; the next clip plays on
		Assert.Contains("playing Talk", Until("playing Talk", 40f));
		// the tap cuts the talk clip while it plays.
		Game.Run("tap 150 300");
		Assert.Contains("playing Scratch", Until("playing Scratch", 15f));
		Assert.Contains("playing Scratch", Game.Run("wait 1"));
		//with no talk clip (a negative talkIndex) the others are picked
		anim.talkIndex = -1;
		for (int i = 0; i < 20; i++)
		{
			anim.PlayAnim();
		}
		Assert.Contains("errors 0", Game.Run());
	}

	[Fact]
	public void DeathScreamAndWakeUpSound()
	{
		Game.Start();
		AudioSource voice = Game.Find<CharacterAudio>().source;
		// 100 damage kills, and the death scream starts in the same call.
		Game.Find<Character>().Damage(100f);
		Assert.True(voice.isPlaying && voice.clip.name == "Die");
		//revived 15 s later, it says so as it gets up
		Assert.Contains("CS_WAKEUPING", Until("CS_WAKEUPING", 16f));
		Assert.True(voice.isPlaying && voice.clip.name == "WakeUp");
	}

	[Fact]
	public void DecalsOnTheSideHit()
	{
		//a brick from the screen's left (world +x) hits the pelvis: its decal on that side shows
		Game.Start();
		// the camera looks down -z from z 4, so the screen's left is world +x; y 0.35-0.55 is
		// pelvis height.
		Assert.Contains("decals 1", Game.Run("tap 150 300", "wait 0.3"));
		Vector3 left = Decals()[0];
		Assert.True(left.x > 0.1f, "decal at " + left);
		Assert.InRange(left.y, 0.35f, 0.55f);
		//one from the right within 0.9 s shows none; the next one a decal on the right
		Assert.Contains("decals 1", Game.Run("tap 800 300", "wait 0.3"));
		string show = Game.Run("wait 1", "tap 800 300", "wait 0.3");
		Assert.Contains("decals 2", show);
		Assert.Contains(Decals(), d => d.x < -0.1f && d.y > 0.35f && d.y < 0.55f);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void DecalShownOnceUntilRevival()
	{
		Game.Start();
		Character ch = Game.Find<Character>();
		CharacterBone head = Engine.Live<CharacterBone>().First(b => b.name == "Head");
		Vector3 point = head.transform.position + Vector3.up * 0.1f;
		ch.Damage(head, 30f, point, Vector3.down);
		Assert.Contains("decals 1", Game.Run("wait 1"));
		//the same side of the same bone again: already shown
		ch.Damage(head, 1f, point, Vector3.down);
		Assert.Contains("decals 1", Game.Run("wait 1"));
		//a heart hides them all, and that decal can show again
		Assert.Contains("decals 0", Game.Run("click HeartButton"));
		ch.Damage(head, 1f, point, Vector3.down);
		Assert.Contains("decals 1", Game.Run());
	}

	[Fact]
	public void DecalsPastMaxDecals()
	{
		Game.Start();
		DecalSystem decals = DecalSystem.Instance;
		Character ch = Game.Find<Character>();
		Mesh mesh = DecalsMesh();
		//one past the most: the oldest (the pelvis' front) goes, a colour a vertex stays
		decals.maxDecals = 28;
		decals.GenerateDecal(ch.model, ch.pelvis, Camera.main.WorldToViewportPoint(ch.pelvis.position), DecalSystem.SideDecal.SD_FRONT);
		Assert.Equal(28 * 4, mesh.vertexCount);
		// one colour per vertex, even after the mesh is rebuilt.
		Assert.Equal(mesh.vertexCount, mesh.colors.Length);
		//the pelvis' front shows the new decal, the last one
		decals.AddDecal(ch.pelvis, DecalSystem.SideDecal.SD_FRONT);
		Assert.Equal(1f, mesh.colors[mesh.vertexCount - 1].a);
		Assert.Contains("decals 1", Game.Run());
		//a target without decals shows none
		decals.HideAllDecals();
		// the character's root has no decals, so nothing shows.
		decals.AddDecal(ch.transform, DecalSystem.SideDecal.SD_FRONT);
		string show = Game.Run();
		Assert.Contains("decals 0", show);
		Assert.Contains("errors 0", show);
	}

	[Fact]
	public void ShadowFollowsTheBody()
	{
		//Shadow: under the pelvis, as wide as the calves' spread, fainter as the body rises
		Game.Start();
		Shadow shadow = Game.Find<Shadow>();
		Transform pelvis = Game.Find<Character>().pelvis;
		float standing = shadow.renderer.material.color.a;
		// 3.2 while standing.
		Assert.Equal(3.2f, shadow.transform.localScale.x, 2);
		//a calf pulled aside: wider
		Vector3 calf = Camera.main.WorldToScreenPoint(shadow.targetA.position);
		// the calf dragged to screen x 250 spreads the calves.
		Game.Run("drag " + (int)calf.x + " " + (int)calf.y + " 250 " + (int)calf.y);
		Assert.True(shadow.transform.localScale.x > 4f);
		//once up again, the pelvis lifted to the screen's right: the shadow under it, fainter
		Assert.Contains("character CS_ANIM", Until("character CS_ANIM"));
		// the pelvis sits at screen (480, 274) when standing.
		Game.Run("drag 480 274 800 450");
		Assert.InRange(pelvis.position.x, -0.4f, -0.2f);
		Assert.Equal(pelvis.position.x, shadow.transform.position.x, 3);
		Assert.True(shadow.renderer.material.color.a < standing - 0.1f);
	}

	[Fact]
	public void ExplosionParticleAndSparks()
	{
		//Particles: the bomb's particle plays and goes when it stops; the thrown body strikes sparks on the ground
		Game.Start("WasBriefing=1\nBomb=1");
		Game.Run("click ShopButton", "wait 0.5", "click ExplodeButton", "click BombButton", "wait 0.3", "tap 800 500", "wait 2.2");
		Assert.True(Game.Find<Particle>().particleSystem.isPlaying);
		// sparks lie where the body hits the ground, y near 0.
		Assert.Contains(Engine.Live<ParticleEmitter>(), e => e.particleCount > 0 && Mathf.Abs(e.transform.position.y) < 0.05f);
		Assert.Contains("errors 0", Game.Run("wait 1"));
		Assert.Empty(Engine.Live<Particle>());
	}

	[Fact]
	public void SparksFromAFreeEmitter()
	{
		Game.Start();
		EmitterManager sparks = Game.Find<EmitterManager>();
		List<ParticleEmitter> pool = Engine.Live<ParticleEmitter>();
		for (int i = 1; i <= 6; i++)
		{
			sparks.Play(new Vector3(i, 0f, 0f));
		}
		//five busy at their points; the sixth found none free
		Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f }, pool.Select(e => e.transform.position.x));
		Assert.All(pool, e => Assert.True(e.particleCount > 0));
		//once the first one's sparks die, it is free again
		Game.Run("wait 0.6");
		sparks.Play(new Vector3(7f, 0f, 0f));
		Assert.Equal(7f, pool[0].transform.position.x);
	}

	[Fact]
	public void AudioSystemFollowsAddedSources()
	{
		Game.Start();
		AudioSystem system = Game.Find<AudioSystem>();
		CharacterAudio voice = Game.Find<CharacterAudio>();
		voice.source.clip = voice.wakeUpClip;
		system.Play(voice.source, true, true);
		Assert.True(voice.source.isPlaying && system.enabled);
		// pitch is varied by up to 3% either way.
		Assert.InRange(voice.source.pitch, 0.97f, 1.03f);
		//it updates while the source plays, then turns itself off
		Game.Run("wait 0.9");
		Assert.True(system.enabled);
		Game.Run("wait 0.2");
		Assert.False(system.enabled);
	}

	[Fact]
	public void GetsUpInsideTheBorder()
	{
		Game.Start();
		Character ch = Game.Find<Character>();
		// the x the pelvis is stood up at: the left body collider's edge less the margin.
		float inside = Game.Find<ScreenColliders>().bodyLeft.collider.bounds.min.x - Game.Find<RagdollToAnim>().borderMarginToRelTrans;
		//the pelvis dragged to the left border, let go: it lies beyond the margin
		Runner.Gesture(new Vector2(480, 274), new Vector2(20, 300), 5f, TouchPhase.Moved);
		Game.Run("wait 1");
		Assert.True(ch.pelvis.position.x > inside + 0.02f);
		//RagdollToAnim stands it up the margin inside the border, then idle
		string show = Until("character CS_ANIM", 20f);
		Assert.Contains("character CS_ANIM CAS_IDLE", show);
		Assert.Contains("playing Idle", show);
		Assert.Equal(inside, ch.pelvis.position.x, 2);
	}
}
