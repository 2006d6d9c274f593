/*
 * Holds the Guid of the selected tree node, marked NoDataMember. Validation rejects Guid.Empty
 * with a translated message and sets @continue to false, skipping base validation for that case.
 */
using System;
using landetro.NSM.Attributes;
using landetro.NSM.Models;
using landetro.NSM;

namespace landetro.NSM.WinForms.Models {
	[CT( "Tree selector" )]
	public class WizardTreeSelectorModel : BaseClass
	{
		[NoDataMember]
		public Guid SelectedTreeNode
		{
			get { return GetProperty( () => SelectedTreeNode ); }
			set
			{
				SetProperty( () => SelectedTreeNode, value );
			}
		}

		protected override string ValidateProperty( string propertyName, object propertyValue, ref bool @continue )
		{
			if ( Ex.OR( propertyName, () => SelectedTreeNode )
				&& SelectedTreeNode == Guid.Empty )
			{
				@continue = false;
				return "Nothing selected".Translate(); 
			}
			return base.ValidateProperty( propertyName, propertyValue, ref @continue );
		}
	}
}
