/*
 * Defines a Node that holds an ordered list of NodeChild steps, plus NodeChild factory methods
 * that each build one step. Every factory sets mType and only the fields that step kind uses,
 * leaving the rest at their defaults. Code reading a step should therefore choose which fields to
 * use based on mType.
 */
using System.Collections.Generic;
using UnityEngine;
namespace NG
{
	public class Node
	{
		/// <summary>
		/// Steps stay in the order they were added. Add appends without checks, so null or repeated
		/// children are kept.
		/// </summary>
		public List<NodeChild> mChilds = new List<NodeChild>();
		public void Add(NodeChild child)
		{
			mChilds.Add(child);
		}
	}

	public class NodeChild
	{
		/// <summary>
		/// Selects which of the fields below a step carries.
		/// </summary>
		public NodeType mType;

		/// <summary>
		/// Used by Hidden, Show, OpenBox and CloseBox; the array reference is stored as passed.
		/// </summary>
		public string[] mObjs = null;

		public string mObj;

		/// <summary>
		/// Second string operand: the target object for Move, the animation name for Play, and the
		/// content for Say.
		/// </summary>
		public string mTarget_1;

		/// <summary>
		/// Move stores the position in mVector_1 and the rotation in mVector_2; other steps leave
		/// both vectors at zero.
		/// </summary>
		public Vector3 mVector_1;

		public Vector3 mVector_2;

		public WaitType mWaitType;

		public StartType mStartType;

		public float mFreeTime = 0f;

		public BuildController.BuildType mBuildType;

		/// <summary>
		/// Shared flag used by OCScrollView and BattlePause.
		/// </summary>
		public bool mBoolValue = false;

		/// <summary>
		/// Set only by WaitLabel.
		/// </summary>
		public int mIntValue;

		/// <summary>
		/// Carries nothing but its type.
		/// </summary>
		public static NodeChild Save()
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Save;
			return node;
		}

		public static NodeChild Hidden(string[] objs)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Hidden;
			node.mObjs = objs;
			return node;
		}

		public static NodeChild Show(string[] objs)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Show;
			node.mObjs = objs;
			return node;
		}

		public static NodeChild Click(string obj)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Click;
			node.mObj = obj;
			return node;
		}

		public static NodeChild Play(string obj, string animation)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Play;
			node.mObj = obj;
			node.mTarget_1 = animation;
			return node;
		}

		public static NodeChild Say(string obj, string content)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Say;
			node.mObj = obj;
			node.mTarget_1 = content;
			return node;
		}

		/// <summary>
		/// Example: Move("a", "b", p, r) gives mObj "a", mTarget_1 "b", mVector_1 p and mVector_2
		/// r.
		/// </summary>
		public static NodeChild Move(string obj, string tobj, Vector3 trancePositon, Vector3 rotation)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Move;
			node.mObj = obj;
			node.mTarget_1 = tobj;
			node.mVector_1 = trancePositon;
			node.mVector_2 = rotation;
			return node;
		}

		public static NodeChild OpenBox(string[] objs)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.OpenBox;
			node.mObjs = objs;
			return node;
		}

		public static NodeChild CloseBox(string[] objs)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.CloseBox;
			node.mObjs = objs;
			return node;
		}

		public static NodeChild Wait(WaitType waitType)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Wait;
			node.mWaitType = waitType;
			return node;
		}

		public static NodeChild Start(StartType startType)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Start;
			node.mStartType = startType;
			return node;
		}

		public static NodeChild OpenBuild(BuildController.BuildType buildType)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.OpenBuild;
			node.mBuildType = buildType;
			return node;
		}

		public static NodeChild Free(float time)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.Free;
			node.mFreeTime = time;
			return node;
		}

		public static NodeChild OCScrollView(string obj, bool boolValue)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.OCScrollView;
			node.mObj = obj;
			node.mBoolValue = boolValue;
			return node;
		}

		public static NodeChild BattlePause(bool boolValue)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.BattlePause;
			node.mBoolValue = boolValue;
			return node;
		}

		public static NodeChild WaitLabel(string obj, int intValue)
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.WaitLabel;
			node.mObj = obj;
			node.mIntValue = intValue;
			return node;
		}

		/// <summary>
		/// Like Save, OpenPve and ClosePve carry only their type.
		/// </summary>
		public static NodeChild OpenPve()
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.OpenPve;
			return node;
		}
		public static NodeChild ClosePve()
		{
			NodeChild node = new NodeChild();
			node.mType = NodeType.ClosePve;
			return node;
		}
	}
}
