/*
 * Orders tree nodes tagged with filter Guids by the priority of each looked-up filter, so lower
 * priority values sort first.
 */
using System;
using System.Collections;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{

	public class NodeSorter : IComparer 
	{
		public int Compare( object x, object y )
		{
			System.Windows.Forms.TreeNode nodeX = x as System.Windows.Forms.TreeNode;
			System.Windows.Forms.TreeNode nodeY = y as System.Windows.Forms.TreeNode;
			// Any pair where either tag is not a Guid compares as equal.
			if( nodeX.Tag is System.Guid && nodeY.Tag is System.Guid )
			{
				Filter filterX = EventsBrowserMain.FindFilter( (System.Guid)nodeX.Tag );
				Filter filterY = EventsBrowserMain.FindFilter( (System.Guid)nodeY.Tag );

				return filterX.Priority - filterY.Priority;
			}
			return 0;
		}
	}
}
