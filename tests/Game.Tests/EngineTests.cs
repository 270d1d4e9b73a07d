using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's player loop, as the game's behaviours rely on it.
[Collection("Engine")]
public class EngineTests
{
	class Probe : MonoBehaviour
	{
		public readonly List<string> Log = new List<string>();

		/// <summary>
		/// AddComponent still creates the probe, although its constructor is private.
		/// </summary>
		private Probe() { }

		void Awake() { Log.Add("Awake"); }
		void Start() { Log.Add("Start"); }
		void Update() { Log.Add("Update"); }

		public IEnumerator Wait()
		{
			Log.Add("wait");
			yield return new WaitForSeconds(0.5f);
			Log.Add("waited");
		}
	}

	[Fact]
	public void BehaviourGetsAwakeStartUpdateAndCoroutineWaitsScaledSeconds()
	{
		PlayerLoop.Reset();
		Probe probe = new GameObject("App").AddComponent<Probe>();
		// Awake runs inside AddComponent, before any frame, while Start waits for the first frame.
		Assert.Equal(new[] { "Awake" }, probe.Log);

		PlayerLoop.Run(2);
		Assert.Equal(new[] { "Awake", "Start", "Update", "Update" }, probe.Log);

		probe.Log.Clear();
		probe.StartCoroutine("Wait");
		Time.timeScale = 2f;
		// With timeScale 2, the half-second wait is not over after seven frames, and the eighth
		// frame ends it.
		PlayerLoop.Run(7);
		Assert.DoesNotContain("waited", probe.Log);
		PlayerLoop.Frame();
		Assert.Equal("waited", probe.Log[probe.Log.Count - 1]);
	}

	[Fact]
	public void FindByPathSeesOnlyActiveObjects()
	{
		PlayerLoop.Reset();
		GameObject root = new GameObject("UI Root");
		GameObject panel = new GameObject("UIPanel");
		GameObject story = new GameObject("Story");
		panel.transform.parent = root.transform;
		story.transform.parent = panel.transform;

		Assert.Same(story, GameObject.Find("UI Root/UIPanel/Story"));
		Assert.Null(GameObject.Find("UI Root/Story"));

		panel.SetActive(false);
		// Turning off the parent leaves the child's own flag set, and only activeInHierarchy
		// drops.
		Assert.True(story.activeSelf);
		Assert.False(story.activeInHierarchy);
		Assert.Null(GameObject.Find("UI Root/UIPanel/Story"));
		// Transform.Find still reaches an inactive child, where GameObject.Find returned null.
		Assert.Same(story.transform, root.transform.Find("UIPanel/Story"));
	}

	[Fact]
	public void WwwReadsAFileOrSetsError()
	{
		PlayerLoop.Reset();
		string path = Path.Combine(Path.GetTempPath(), "engine-test-" + System.Guid.NewGuid() + ".dat");
		File.WriteAllText(path, "Config");
		try
		{
			WWW www = new WWW("file://" + path);
			Assert.True(www.isDone);
			Assert.Null(www.error);
			Assert.Equal("Config", www.text);

			WWW missing = new WWW("file://" + path + ".missing");
			Assert.NotNull(missing.error);
			// A missing file gives an error and empty bytes rather than throwing.
			Assert.Empty(missing.bytes);
		}
		finally
		{
			File.Delete(path);
		}
	}
}
