/*
 * A string-keyed dictionary of any objects, adding no members.
 */
using System.Collections.Generic;

namespace landetro.NSM
{
	public class ContextDictionary : Dictionary<string, object>
	{
	}
}
