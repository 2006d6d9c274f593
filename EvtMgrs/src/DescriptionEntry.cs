/*
 * Plain data record holding event and description ids and flags with text fields; only cacheKey
 * starts null.
 */
using System;

namespace EvtMgrs
{
    // represents information about an audit descriptions
	public class DescriptionEntry{
		public Int32 eventID;
		public Int32 descriptionID;
		public Int32 flags;
		public string description = "";
		public string sourceHash = "";
		public string template = "";
		public string osVersion = "";
		public string cacheKey;
    }
}
