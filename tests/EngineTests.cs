/*
 * Checks small components one at a time: each test builds bare GameObjects, sets the component's
 * fields, steps the frame loop with Host.Frame or Host.Frames and asserts on transforms, animation
 * states, meshes, raycasts or Host.log. xUnit builds a new EngineTests for every test, so the
 * constructor's reset and fresh PlayerPrefs file run before each one.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The small components, each run through the engine stand-in's frames.
public class EngineTests
{
	public EngineTests()
	{
		Host.Reset();
		// A new file per test keeps saved preferences from carrying over between tests.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	}

	[Fact]
	public void AlignRotateKeepsItsWorldRotationWhenTheParentTurns()
	{
		var parent = new GameObject("parent");
		var child = new GameObject("child");
		child.transform.parent = parent.transform;
		child.AddComponent<AlignRotate>();
		parent.transform.eulerAngles = new Vector3(0, 0, 45);
		// The child is expected at (0, 90, 0) in world space after each turn of the parent about
		// z, first 45 degrees and then 120, so the component must undo the parent's rotation on
		// every frame.
		Host.Frame();
		Assert.Equal(new Vector3(0, 90, 0), child.transform.eulerAngles);
		parent.transform.eulerAngles = new Vector3(0, 0, 120);
		Host.Frame();
		Assert.Equal(new Vector3(0, 90, 0), child.transform.eulerAngles);
	}

	[Fact]
	public void AnimationRandomSetsSpeedAndPhase()
	{
		var go = new GameObject("anim");
		// Inactive while clips and limits are added, so that what the component does on activation
		// already sees them in place.
		go.SetActive(false);
		var animation = go.AddComponent<Animation>();
		animation.AddClip(new AnimationClip { length = 2 }, "idle");
		animation.AddClip(new AnimationClip { length = 4 }, "wave");
		var animator = go.AddComponent<Animator>();
		var random = go.AddComponent<AnimationRandom>();
		random.phaseOffset = 0.25f;
		// A zero random range leaves only phaseOffset: each state's time should be 0.25 of its
		// length, 0.5 for the 2-second idle clip and 1 for the 4-second wave.
		random.minPhaseOffset = random.maxPhaseOffset = 0;
		random.minSpeed = 1;
		random.maxSpeed = 3;
		go.SetActive(true);
		var speeds = new System.Collections.Generic.List<float>();
		foreach (AnimationState state in animation)
		{
			Assert.InRange(state.speed, 1, 3);
			Assert.Equal(0.25f * state.length, state.time, 4);
			speeds.Add(state.speed);
		}
		Assert.NotEqual(speeds[0], speeds[1]);
		Assert.InRange(animator.speed, 1, 3);
		Assert.Equal(0.25f * animator.speed, animator.time, 4);
	}

	[Fact]
	public void ContentSizeFitterSizesItsTargetToTheContent()
	{
		var content = new GameObject("content");
		var rect = content.AddComponent<RectTransform>();
		content.AddComponent<Text>().text = "Hello\nworld!!";
		var target = new GameObject("target").AddComponent<RectTransform>();
		content.AddComponent<ContentSizeFitterWithTarget>().targetRectTransform = target;
		Host.Frame();
		// The expected sizes match 10 units per character of the longest line by 20 per line:
		// "world!!" has 7 characters over 2 lines for 70 by 40, and "Hi" gives 20 by 20.
		Assert.Equal(new Vector2(70, 40), target.sizeDelta);
		Assert.Equal(DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY, rect.drivenProperties);
		content.GetComponent<Text>().text = "Hi";
		Host.Frame();
		Assert.Equal(new Vector2(20, 20), target.sizeDelta);
		// Disabling the fitter must release the content's size axes that it drove while enabled.
		content.SetActive(false);
		Assert.Equal(DrivenTransformProperties.None, rect.drivenProperties);
	}

	[Fact]
	public void InvisibleImageTakesRaycastsAndNoRaycastImagesLetThemThrough()
	{
		var invisible = new GameObject("invisible").AddComponent<ImageInvisible>();
		var noRaycast = new GameObject("noRaycast").AddComponent<ImageNoRaycast>();
		var rawNoRaycast = new GameObject("rawNoRaycast").AddComponent<RawImageNoRaycast>();
		// One frame so each graphic builds its mesh before the vertex counts are read; the
		// invisible image has no vertices yet still takes the raycast.
		Host.Frame();
		Assert.Empty(Host.Vertices(invisible));
		Assert.True(invisible.Raycast(Vector2.zero, null));
		Assert.Equal(4, Host.Vertices(noRaycast).Count);
		Assert.False(noRaycast.Raycast(Vector2.zero, null));
		Assert.Equal(4, Host.Vertices(rawNoRaycast).Count);
		Assert.False(rawNoRaycast.Raycast(Vector2.zero, null));
	}

	[Fact]
	public void SkewWobblesItsMesh()
	{
		var go = new GameObject("skew");
		var filter = go.AddComponent<MeshFilter>();
		filter.sharedMesh = new Mesh { vertices = new Vector3[4] };
		var skew = go.AddComponent<Skew>();
		skew.amplitude = 0.1f;
		skew.period = 1;
		// A few frames in, vertex 1 sits about 0.5 to the right and vertex 2 exactly 1 left of it,
		// and vertex 1 moves from one frame to the next.
		Host.Frames(3);
		var first = filter.mesh.vertices;
		Host.Frame();
		var next = filter.mesh.vertices;
		Assert.InRange(first[1].x, 0.4f, 0.6f);
		Assert.Equal(first[1].x - 1, first[2].x, 4);
		Assert.NotEqual(first[1].x, next[1].x);
	}

	[Fact]
	public void SkyFloatsOnACircleAboveItsStart()
	{
		var go = new GameObject("sky");
		go.transform.position = new Vector3(1, 2, 3);
		var sky = go.AddComponent<Sky>();
		sky.amplitude = 0.5f;
		sky.period = 1;
		for (int i = 0; i < 5; i++)
		{
			Host.Frame();
			// Every frame the object stays 0.5, the amplitude, from (1, 2.5, 3), which is the
			// start point raised by that same amplitude.
			var offset = go.transform.position - new Vector3(1, 2.5f, 3);
			Assert.Equal(0.5f, offset.magnitude, 4);
		}
	}

	[Fact]
	public void ZeroZedKeepsZAtZero()
	{
		var go = new GameObject("zero");
		go.transform.position = new Vector3(1, 2, 5);
		go.AddComponent<ZeroZed>();
		Host.Frame();
		Assert.Equal(new Vector3(1, 2, 0), go.transform.position);
		go.transform.position += Vector3.forward * 7;
		Host.Frame();
		Assert.Equal(new Vector3(1, 2, 0), go.transform.position);
	}

	[Fact]
	public void TestFPSSwitchesItsTwoObjectsOnEachTouch()
	{
		var a = new GameObject("a");
		var b = new GameObject("b");
		var holder = new GameObject("fps");
		// Inactive until g is set, so the first object shows and the second hides as soon as it is
		// activated.
		holder.SetActive(false);
		holder.AddComponent<TestFPS>().g = new[] { a, b };
		holder.SetActive(true);
		Assert.True(a.activeSelf && !b.activeSelf);
		// A frame with no touch must not switch; each Host.Tap followed by a frame swaps the two.
		Host.Frame();
		Assert.True(a.activeSelf && !b.activeSelf);
		Host.Tap();
		Host.Frame();
		Assert.True(!a.activeSelf && b.activeSelf);
		Host.Tap();
		Host.Frame();
		Assert.True(a.activeSelf && !b.activeSelf);
	}

	[Fact]
	public void ToggleOnlyLeftHoversOnlyFromTheLeftButton()
	{
		var toggle = new GameObject("toggle").AddComponent<ToggleOnlyLeft>();
		Host.Frame();
		// Only Left button events change isPointerInside, on enter and on exit alike.
		toggle.OnPointerEnter(new PointerEventData { button = PointerEventData.InputButton.Right });
		Assert.False(toggle.isPointerInside);
		toggle.OnPointerEnter(new PointerEventData { button = PointerEventData.InputButton.Left });
		Assert.True(toggle.isPointerInside);
		toggle.OnPointerExit(new PointerEventData { button = PointerEventData.InputButton.Middle });
		Assert.True(toggle.isPointerInside);
		toggle.OnPointerExit(new PointerEventData { button = PointerEventData.InputButton.Left });
		Assert.False(toggle.isPointerInside);
	}

	[Fact]
	public void HelloTestGreetsThenLogsEachFramesTime()
	{
		new GameObject("hello").AddComponent<HelloTest>();
		Host.deltaTime = 0.1f;
		Time.timeScale = 0.5f;
		// The greeting comes first, then one line per frame of deltaTime scaled by timeScale: 0.1
		// × 0.5 = 0.05.
		Host.Frames(2);
		Assert.Equal(new[] { "Hello, world!", "0.05", "0.05" }, Host.log);
	}
}
