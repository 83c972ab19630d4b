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
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public void SetFloat(string name, float value) { }
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] Material instance;
		// The renderer's own copy of its shared material, made on first use and kept.
		public Material material { get { return Own(ref instance, ref shared); } }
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
		public Mesh mesh { get { return Own(ref instance, ref sharedMesh); } }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Sprite : Object { }
	public class Camera : Component { }

	public class AudioSource : Component
	{
		public void Play() { }
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	[Serializable]
	public class AnimationState
	{
		internal string name;
		internal AnimationClip clip;
		public float speed = 1, time;
		public float length { get { return clip.length; } }
	}

	// Plays its first clip; iterating gives one AnimationState per clip.
	public class Animation : Component, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); }
		public void Play() { }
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

	// One layer playing one 1-second clip; Update moves its time by deltaTime * speed.
	public class Animator : Component
	{
		readonly AnimationClip clip = new AnimationClip { length = 1 };
		public float speed = 1;
		public float time { get; private set; }
		public void Update(float deltaTime) { time += deltaTime * speed; }
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new[] { new AnimationInfo { clip = clip } }; }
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
