// A plain stand-in of Unity's animation, audio, particle and renderer parts, written for these scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// A blank clip: a name and a length, no keyframes
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;

		public AnimationClip() { }
		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Once)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
		}
	}

	public class AnimationState
	{
		public float speed = 1f;
		public readonly AnimationClip clip;
		public readonly string name;
		internal bool m_playing;
		internal float m_start;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public float length => clip.length;
		public WrapMode wrapMode => clip.wrapMode;

		// a looping clip (or one at speed 0) plays until stopped; any other for length / speed seconds
		internal bool playing
		{
			get
			{
				if (!m_playing)
					return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || speed == 0f)
					return true;
				return Time.time < m_start + length / Mathf.Abs(speed);
			}
		}
	}

	public class Animation : Behaviour
	{
		// the host adds clips with AddClip; kept in lists so Instantiate copies them
		private List<AnimationClip> m_clips = new List<AnimationClip>();
		private List<string> m_names = new List<string>();
		[NonSerialized] private List<AnimationState> m_states;
		// the local pose of every transform below this object when it woke
		[NonSerialized] private List<Transform> m_rest;
		[NonSerialized] private List<Vector3> m_restPos;
		[NonSerialized] private List<Quaternion> m_restRot;

		public void AddClip(AnimationClip clip, string newName)
		{
			m_clips.Add(clip);
			m_names.Add(newName);
		}


		private List<AnimationState> States()
		{
			if (m_states == null)
				m_states = new List<AnimationState>();
			for (int i = m_states.Count; i < m_clips.Count; i++)
				m_states.Add(new AnimationState(m_clips[i], m_names[i]));
			return m_states;
		}

		public AnimationState this[string name] => States().Find(s => s.name == name);

		public bool isPlaying => States().Exists(s => s.playing);

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		// starting a clip stops the others and puts the hierarchy in its rest pose; a playing clip is not rewound
		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				return false;
			foreach (AnimationState s in States())
				if (s != state)
					s.m_playing = false;
			if (!state.playing)
			{
				state.m_playing = true;
				state.m_start = Time.time;
			}
			SampleRestPose();
			return true;
		}

		// no blending here: a cross-fade starts the clip at once
		public void CrossFade(string name, float fadeLength = 0.3f)
		{
			Play(name);
		}

		public void Stop()
		{
			foreach (AnimationState s in States())
				s.m_playing = false;
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.m_playing = false;
		}

		void Awake()
		{
			RecordRestPose();
		}

		private void RecordRestPose()
		{
			m_rest = new List<Transform>();
			m_restPos = new List<Vector3>();
			m_restRot = new List<Quaternion>();
			Record(transform);
		}

		private void Record(Transform parent)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform t = parent.GetChild(i);
				m_rest.Add(t);
				m_restPos.Add(t.localPosition);
				m_restRot.Add(t.localRotation);
				Record(t);
			}
		}

		// puts every transform still below this object back in the local pose it had at Awake
		public void SampleRestPose()
		{
			if (m_rest == null)
				RecordRestPose();
			for (int i = 0; i < m_rest.Count; i++)
			{
				Transform t = m_rest[i];
				if (t == null || !IsBelow(t))
					continue;
				t.localPosition = m_restPos[i];
				t.localRotation = m_restRot[i];
			}
		}

		private bool IsBelow(Transform t)
		{
			for (Transform p = t.parent; p != null; p = p.parent)
				if (p == transform)
					return true;
			return false;
		}
	}

	// A blank sound: a name and a length
	public class AudioClip : Object
	{
		public float length;

		public AudioClip() { }
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	// No sound is made: a source "plays" for its clip's length of game time
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] private bool m_playing;
		[NonSerialized] private float m_end;

		public bool isPlaying => m_playing && Time.time < m_end;

		// as in Unity, a disabled or inactive source does not play
		public void Play()
		{
			if (clip == null || !enabled || !gameObject.activeInHierarchy)
				return;
			m_playing = true;
			m_end = Time.time + clip.length;
		}

		public void Stop()
		{
			m_playing = false;
		}

		void OnDisable()
		{
			m_playing = false;
		}
	}

	// Plays for its duration of game time; Play while playing goes on as it is
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		[NonSerialized] private bool m_playing;
		[NonSerialized] private float m_end;

		public bool isPlaying => m_playing && Time.time < m_end;
		public bool isStopped => !isPlaying;

		public void Play()
		{
			if (isPlaying)
				return;
			m_playing = true;
			m_end = Time.time + duration;
		}

		public void Stop()
		{
			m_playing = false;
		}
	}

	// The old emitter: Emit() makes maxEmission particles that live maxEnergy seconds
	public class ParticleEmitter : Component
	{
		public float maxEnergy = 1f;
		public int maxEmission = 10;
		[NonSerialized] private float m_dieAt;
		[NonSerialized] private bool m_emitted;

		public int particleCount => m_emitted && Time.time < m_dieAt ? maxEmission : 0;

		public void Emit()
		{
			m_emitted = true;
			m_dieAt = Time.time + maxEnergy;
		}
	}

	// A blank material: the property names it was made with, their float values, and a color
	public class Material : Object
	{
		public Color color = Color.white;
		private List<string> m_properties = new List<string>();
		private List<float> m_values = new List<float>();

		public Material(params string[] propertyNames)
		{
			foreach (string p in propertyNames)
			{
				m_properties.Add(p);
				m_values.Add(0f);
			}
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			m_properties.AddRange(source.m_properties);
			m_values.AddRange(source.m_values);
		}

		public bool HasProperty(string propertyName) => m_properties.Contains(propertyName);

		// a property the material lacks is ignored, as in Unity
		public void SetFloat(string propertyName, float value)
		{
			int i = m_properties.IndexOf(propertyName);
			if (i >= 0)
				m_values[i] = value;
		}
	}

	// A blank mesh: vertices and their colors (arrays are copied in and out, as in Unity)
	public class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Color[] m_colors = new Color[0];

		public int vertexCount => m_vertices.Length;

		// a new vertex count drops the colors
		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				if (value.Length != m_vertices.Length)
					m_colors = new Color[0];
				m_vertices = (Vector3[])value.Clone();
			}
		}

		// colors must match the vertices one to one, else Unity refuses them with an error
		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set
			{
				if (value != null && value.Length != 0 && value.Length != m_vertices.Length)
				{
					Debug.LogError("Mesh.colors is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
					return;
				}
				m_colors = value == null ? new Color[0] : (Color[])value.Clone();
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] private Material m_material;

		// this renderer's own copy of sharedMaterial, made on first use
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					m_material.name = (sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)";
				}
				return m_material;
			}
			set { m_material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public SkinQuality quality = SkinQuality.Auto;
	}

	// Nothing draws here
	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
