// Stand-in for the SimpleWebJson library's JSON containers; the game only names them in using
// aliases.
using System.Collections.Generic;

namespace SimpleWebJson
{
	public class JsonObject : Dictionary<string, object>
	{
	}

	public class JsonArray : List<object>
	{
	}
}
