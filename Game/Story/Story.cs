/*
 * Defines a story script as nodes holding ordered steps, where each step records one action kind
 * and the arguments that action needs. The static factories on NodeChild each set the step kind
 * and only the fields it uses, so a step's meaning depends on its kind.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Story
{
	/// <summary>
	/// An ordered list of steps, appended in the order Add is called.
	/// </summary>
	public class Node
	{
		public List<NodeChild> mChilds = new List<NodeChild> ();
		public void Add (NodeChild child)
		{
			mChilds.Add (child);
		}
	}

	public class NodeChild
	{
		/// <summary>
		/// Selects which of the fields below carry data; fields that the chosen kind does not set
		/// keep their defaults.
		/// </summary>
		public NodeType mType;                        
		/// <summary>
		/// Multi-object kinds such as Hidden, Show, OpenBox and CloseBox use this array, while
		/// single-object kinds use mObj.
		/// </summary>
		public string[] mObjs;
		public string mObj;
		/// <summary>
		/// Holds the animation for Play, the spoken content for Say and the target object for Move.
		/// </summary>
		public string mTarget_1;
		/// <summary>
		/// Move keeps its position in the first vector and its rotation in the second.
		/// </summary>
		public Vector3 mVector_1;
		public Vector3 mVector_2;
		public WaitType mWaitType;
		public StartType mStartType;
		public float mFreeTime;
		public BuildController.BuildType mBuildType;
		public bool mBoolValue;
		public int mIntValue;

		public static NodeChild Hidden (string[] objs)
		{
			NodeChild nchild = new NodeChild ();
			nchild.mType = NodeType.Hidden;				
			nchild.mObjs = objs;
			return nchild;
		}

		public static NodeChild Show (string[] objs)
		{
			return new NodeChild () {mType = NodeType.Show, mObjs = objs};
		}

		public static NodeChild Click (string obj)
		{
			return new NodeChild () {mType = NodeType.Click, mObj = obj};
		}

		public static NodeChild Play (string obj, string animation)
		{
			return new NodeChild () {mType = NodeType.Play, mObj = obj, mTarget_1 = animation};
		}

		public static NodeChild Say (string obj, string content)
		{
			return new NodeChild () {mType = NodeType.Say, mObj = obj, mTarget_1 = content};
		}

		public static NodeChild Move (string obj, string tobj, Vector3 trancePositon, Vector3 rotation)
		{
			return new NodeChild () {mType = NodeType.Move, mObj = obj, mTarget_1 = tobj, mVector_1 = trancePositon, mVector_2 = rotation};
		}

		public static NodeChild OpenBox (string[] objs)
		{
			return new NodeChild () {mType = NodeType.OpenBox, mObjs = objs};
		}
		public static NodeChild CloseBox (string[] objs)
		{
			return new NodeChild () {mType = NodeType.CloseBox, mObjs = objs};
		}
		public static NodeChild Wait (WaitType waitType)
		{
			return new NodeChild () {mType = NodeType.Wait, mWaitType = waitType};
		}
		public static NodeChild Start (StartType startType)
		{
			return new NodeChild () {mType = NodeType.Start, mStartType = startType};
		}

		public static NodeChild OpenBuild (BuildController.BuildType buildType)
		{
			return new NodeChild () {mType = NodeType.OpenBuild, mBuildType = buildType};
		}

		public static NodeChild Free (float time)
		{
			return new NodeChild () {mType = NodeType.Free, mFreeTime = time};
		}

		public static NodeChild OCScrollView (string obj, bool boolValue)
		{
			// Shares mBoolValue with BattlePause; the step kind tells them apart.
			return new NodeChild () {mType = NodeType.OCScrollView, mObj = obj, mBoolValue = boolValue};
		}

		public static NodeChild BattlePause (bool boolValue)
		{
			return new NodeChild () {mType = NodeType.BattlePause, mBoolValue = boolValue};
		}

		public static NodeChild WaitLabel (string obj, int intValue)
		{
			// mIntValue is set only by this factory.
			return new NodeChild () {mType = NodeType.WaitLabel, mObj = obj, mIntValue = intValue};
		}
	}	
}
