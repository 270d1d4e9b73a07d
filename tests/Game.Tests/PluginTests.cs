using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The plug-in stand-ins the game leans on: the LZF codec its data files and battle replays go
/// through, and a button click. (Billing that answers unpaid is PayJobTests' failed purchase.)
/// </summary>
[Collection("Engine")]
public class PluginTests
{
	[Fact]
	public void LzfGivesBackTextRunsRandomAndEmptyBytes()
	{
		PlayerLoop.Reset();
		byte[] text = Encoding.UTF8.GetBytes("Level\tGold\tMeat\n1\t500\t500\n2\t1000\t1000\n3\t1500\t1500\n城堡\n");
		byte[] runs = new byte[20000];
		for (int i = 0; i < runs.Length; i++) runs[i] = (byte)(i / 300 % 5);
		byte[] noise = new byte[5000];
		new System.Random(7).NextBytes(noise);

		foreach (byte[] data in new[] { text, runs, noise, new byte[0] })
		{
			Assert.Equal(data, CLZF2.Decompress(CLZF2.Compress(data)));
		}
		Assert.True(CLZF2.Compress(runs).Length < runs.Length / 20);
	}

	[Fact]
	public void ButtonClickRunsEachOnClickDelegateOnce()
	{
		PlayerLoop.Reset();
		UIButton button = new GameObject("Button").AddComponent<UIButton>();
		string clicked = string.Empty;
		button.onClick.Add(new EventDelegate(() => clicked += "a"));
		button.onClick.Add(new EventDelegate(() => clicked += "b"));

		button.OnClick();

		Assert.Equal("ab", clicked);
	}
}
