// Stand-in for the JPush push-notification SDK's binding: the tags are written to the log; no
// device is registered anywhere.
using UnityEngine;

namespace JPush
{
	public static class JPushBinding
	{
		public static void setTags(string tags)
		{
			Debug.Log("JPush tags: " + tags);
		}
	}
}
