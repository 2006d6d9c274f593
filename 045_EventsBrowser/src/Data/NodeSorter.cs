using System;
using System.Collections;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{

	public class NodeSorter : IComparer 
	{
		/// <summary>
		/// Nodes whose tags are both Guids are ordered by their filter's Priority, lower first; any
		/// other pair compares equal.
		/// </summary>
		public int Compare( object x, object y )
		{
			System.Windows.Forms.TreeNode t1 = x as System.Windows.Forms.TreeNode;
			System.Windows.Forms.TreeNode t2 = y as System.Windows.Forms.TreeNode;
			if( t1.Tag is System.Guid && t2.Tag is System.Guid )
			{
				Filter f1 = EventsBrowserMain.FindFilter( (System.Guid)t1.Tag );
				Filter f2 = EventsBrowserMain.FindFilter( (System.Guid)t2.Tag );

				return f1.Priority - f2.Priority;
			}
			return 0;
		}
	}
}
