// Stands in for the Unity engine's rendering, audio and animation parts: Material, Renderer, Mesh, MeshFilter,
// Texture, Texture2D, Sprite, Camera, AudioSource, ParticleSystem, Animation, Animator, and Resources
// (which hands out blank placeholders: the game's art is not here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Dictionary<string, float> floats = new Dictionary<string, float>();
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; }
		public Material() { mainTextureScale = Vector2.one; }
		public Material(Material source) { name = source.name; floats = new Dictionary<string, float>(source.floats); mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
		internal override Object Copy() { return new Material(this); }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		[NonSerialized] Material instance;
		// The renderer's own copy of its shared material, made on first use and kept.
		public Material material
		{
			get
			{
				if ((object)instance == null)
				{
					instance = (object)sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					sharedMaterial = instance;
				}
				return instance;
			}
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		internal override Object Copy() { var m = (Mesh)base.Copy(); m.m_Vertices = vertices; return m; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] Mesh instance;
		public Mesh mesh
		{
			get
			{
				if ((object)instance == null)
				{
					instance = (object)sharedMesh != null ? (Mesh)sharedMesh.Copy() : new Mesh();
					sharedMesh = instance;
				}
				return instance;
			}
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		internal byte[] data = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() : this(8, 8) { }
		// Takes the image's size from a PNG header; anything else becomes Unity's 8x8 placeholder.
		internal void LoadImage(byte[] bytes)
		{
			data = (byte[])bytes.Clone();
			bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
			width = png ? BigEndian(bytes, 16) : 8;
			height = png ? BigEndian(bytes, 20) : 8;
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
		internal override Object Copy() { var t = (Texture2D)base.Copy(); t.data = (byte[])data.Clone(); return t; }
	}

	public class Sprite : Object { }
	public class Camera : Behaviour { }

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		public void Play() { isPlaying = true; particleCount++; }
		public void Stop() { isPlaying = false; }
		public void Clear() { particleCount = 0; }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	[Serializable]
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1, time;
		public float length { get { return clip.length; } }
	}

	// Plays its first clip; iterating gives one AnimationState per clip.
	public class Animation : Behaviour, IEnumerable
	{
		public List<AnimationState> states = new List<AnimationState>();
		public bool isPlaying { get; private set; }
		public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); }
		public bool Play()
		{
			if (states.Count == 0) return false;
			isPlaying = true;
			return true;
		}
		public void Rewind(string name)
		{
			foreach (var s in states) if (s.name == name) s.time = 0;
		}
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
	}

	public struct AnimationInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	// One layer playing one clip (a 1-second one unless set); Update moves its time by deltaTime * speed.
	public class Animator : Behaviour
	{
		public AnimationClip clip;
		public float speed = 1;
		public float time { get; private set; }
		public void Update(float deltaTime) { time += deltaTime * speed; }
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
		{
			if ((object)clip == null) clip = new AnimationClip { name = "Default", length = 1 };
			return new[] { new AnimationInfo { clip = clip } };
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var o = (T)Activator.CreateInstance(typeof(T), true);
			o.name = path;
			return o;
		}
	}
}
