// Stand-in for the native side of the plug-ins (Facebook, Google billing): a plug-in's answer comes
// on a later frame, never inside the call, as the real SDKs send theirs to a GameObject of their own.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginAnswers : MonoBehaviour
{
	private readonly List<Action> mAnswers = new List<Action>();

	/// <summary>
	/// Queues an answer on the plug-in's object (made when missing) for its next Update.
	/// </summary>
	internal static void Later(string objectName, Action answer)
	{
		GameObject go = GameObject.Find(objectName);
		if (go == null) go = new GameObject(objectName);
		PluginAnswers answers = go.GetComponent<PluginAnswers>();
		if (answers == null) answers = go.AddComponent<PluginAnswers>();
		answers.mAnswers.Add(answer);
	}

	void Update()
	{
		List<Action> answers = new List<Action>(mAnswers);
		mAnswers.Clear();
		foreach (Action answer in answers) answer();
	}
}
