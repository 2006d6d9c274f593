/*
 * Builds a category tree of check types for a tree-view picker and passes the picked check type to
 * the model. The constructor files every check-properties type under nested categories taken from
 * its CheckCategoryAttribute. It then sorts the tree and copies the root's children into Nodes.
 * GetChildren and IsLeaf answer the tree view from those nodes, applying TextFilter. The
 * SelectedItem setter writes the picked leaf's check type, or null, into Model.SelectedCheckType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Aga.Controls.Tree;
using landetro.NSM.Attributes;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms.Models;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM;

namespace landetro.NSM.WinForms.Helpers {
	public class CheckPropertiesPickerUIHelper : TreeModelUIHelper {
		/// <summary>
		/// Set once in the constructor. When true, types marked with LinuxAttribute are left out of
		/// the tree.
		/// </summary>
		public readonly bool ForExchangeFolder;

		protected override landetro.NSM.Interfaces.IUI CreateUI() {
			return new CheckPropertiesPickerUI();
		}

		public override Image ModelIcon {
			get { return Images._16_Monitoring_checks; }
		}

		public CheckPropertiesPickerModel Model { get; private set; }

		public CheckPropertiesPickerUIHelper( CheckPropertiesPickerModel model, bool forExchangeFolder )
			: base( model ) {
			Model = model;
			ForExchangeFolder = forExchangeFolder;
			CategoryItem rootCategory = new CategoryItem( CheckCategories.AllChecks );
			foreach ( var cpType in Ex.GetAllCheckPropertiesTypes() ) {
				// Filtering and placement read attributes from the generic argument of each type's
				// base class, not from the type itself.
				var type = cpType.BaseType.GetGenericArguments()[0];
				if ( ForExchangeFolder && type.FindFirstAttribute<LinuxAttribute>( true ) != null )
					continue;
				var categoryAttributesFound = type.GetCustomAttributes( typeof( CheckCategoryAttribute ), true );
				// A type with no category attribute is placed under a single AllChecks category
				// below the root.
				if ( categoryAttributesFound == null || categoryAttributesFound.Length == 0 )
					categoryAttributesFound = new object[] { new CheckCategoryAttribute( new[] { CheckCategories.AllChecks } ) };
				// Each category attribute found adds its own CheckTypeItem, so one type can appear
				// in several branches.
				foreach ( CheckCategoryAttribute attr in categoryAttributesFound ) {
					var lastCategory = rootCategory;
					// The Categories list is a path, and each id goes one level deeper, creating
					// levels as needed. For example, [A, B] places the item at root → A → B.
					foreach ( CheckCategories categoryId in attr.Categories )
						lastCategory = FindCategory( lastCategory, categoryId );
					var checkType = new CheckTypeItem( lastCategory, cpType );
					lastCategory.Children.Add( checkType );
				}
			}
			// Only the root's children become top-level nodes; the root category itself is never
			// shown.
			rootCategory.SortAsc();
			foreach ( var check in rootCategory.Children )
				Nodes.Add( check );
		}

		/// <summary>
		/// Looks only among direct children, so the same id under two different parents yields two
		/// separate categories. A missing category is created and appended.
		/// </summary>
		private CategoryItem FindCategory( CategoryItem parentCategory, CheckCategories id ) {
			foreach ( var child in parentCategory.Children ) {
				var category = child as CategoryItem;
				if ( category != null && category.CategoryId == id )
					return category;
			}
			var newCategory = new CategoryItem( id );
			parentCategory.Children.Add( newCategory );
			return newCategory;
		}

		public abstract class PickerBaseItem {
			public string Name { get; set; }
			public string Description { get; set; }
			public abstract Image Icon { get; }
		}

		public class CategoryItem : PickerBaseItem {
			private List<PickerBaseItem> _children;

			public CategoryItem( CheckCategories categoryId ) {
				CategoryId = categoryId;
				Name = Ex.FindFDDescription( categoryId );
			}

			public override Image Icon {
				get { return Images.small_folder; }
			}

			public CheckCategories CategoryId { get; private set; }

			public List<PickerBaseItem> Children {
				get {
					if ( _children == null )
						_children = new List<PickerBaseItem>();
					return _children;
				}
			}

			/// <summary>
			/// Sorts by Name with culture-sensitive String.Compare, recursing into child
			/// categories.
			/// </summary>
			public void SortAsc() {
				Comparison<PickerBaseItem> compare = ( a, b ) => String.Compare( a.Name, b.Name );
				Children.Sort( compare );
				foreach ( var child in Children ) {
					var childCategory = child as CategoryItem;
					if ( childCategory != null )
						childCategory.SortAsc();
				}
			}
		}

		public class CheckTypeItem : PickerBaseItem {
			public CheckTypeItem( CategoryItem category, Type type ) {
				Category = category;
				Init( type );
			}

			public override Image Icon {
				get { return Images._16_Monitoring_checks; }
			}

			public CategoryItem Category { get; private set; }

			public Type CheckType { get; private set; }

			/// <summary>
			/// Name defaults to the type name and Description to empty. The CT and CD attributes on
			/// the base class's generic argument override them when present.
			/// </summary>
			private void Init( Type type ) {
				CheckType = type;
				var customPropertiesType = type.BaseType.GetGenericArguments()[0];
				var name = type.Name;
				var description = String.Empty;
				var ctAttribute = customPropertiesType.FindFirstAttribute<CTAttribute>( true );
				if ( ctAttribute != null )
					name = ctAttribute.GetDescription( customPropertiesType );
				var cdAttribute = customPropertiesType.FindFirstAttribute<CDAttribute>( true );
				if ( cdAttribute != null )
					description = cdAttribute.GetDescription( customPropertiesType );
				Name = name;
				Description = description;
			}

		}

		public List<PickerBaseItem> Nodes {
			get {
				if ( _nodes == null )
					_nodes = new List<PickerBaseItem>();
				return _nodes;
			}
		}

		private List<PickerBaseItem> _nodes;

		/// <summary>
		/// An empty path asks for the top-level nodes. Otherwise only a CategoryItem yields
		/// children, so a path ending in a CheckTypeItem yields nothing.
		/// </summary>
		public override IEnumerable GetChildren( TreePath treePath ) {
			if ( treePath.IsEmpty() ) {
				foreach ( var property in Nodes ) {
					if ( !CanShow( property, TextFilter ) )
						continue;
					yield return property;
				}
				yield break;
			}
			var item = treePath.LastNode as PickerBaseItem;
			var category = item as CategoryItem;
			if ( category != null ) {
				var categories = new List<PickerBaseItem>();
				var checkTypes = new List<PickerBaseItem>();
				foreach ( var child in category.Children ) {
					if ( !CanShow( child, TextFilter ) )
						continue;
					if ( child is CategoryItem )
						categories.Add( child );
					else
						checkTypes.Add( child );
				}
				// Within a category, subcategories come first, then check types. Each group is
				// sorted by ordinal name comparison.
				categories.Sort( ( x, y ) => String.CompareOrdinal( x.Name, y.Name ) );
				checkTypes.Sort( ( x, y ) => String.CompareOrdinal( x.Name, y.Name ) );
				foreach ( var child in categories )
					yield return child;
				foreach ( var child in checkTypes )
					yield return child;
			}
		}

		public override bool IsLeaf( TreePath treePath ) {
			return treePath.LastNode is CheckTypeItem;
		}

		private object _selectedItem;

		/// <summary>
		/// Selecting a CategoryItem, or anything other than a CheckTypeItem, sets
		/// Model.SelectedCheckType to null.
		/// </summary>
		public object SelectedItem {
			get { return _selectedItem; }
			set {
				_selectedItem = value;
				Type selectedCheckType = null;
				var selectedCheckProperty = value as CheckTypeItem;
				if ( selectedCheckProperty != null )
					selectedCheckType = selectedCheckProperty.CheckType;
				Model.SelectedCheckType = selectedCheckType;
			}
		}

		/// <summary>
		/// Matching is a case-insensitive substring test, and a blank or whitespace filter shows
		/// everything. A category shows if its own name matches or if any descendant matches,
		/// checked recursively, so a matching check keeps its whole category chain visible. For
		/// example, filter "disk" keeps "Hardware" visible when it contains a check named "Disk
		/// space".
		/// </summary>
		private static bool CanShow( PickerBaseItem item, string filter ) {
			if ( string.IsNullOrWhiteSpace( filter ) )
				return true;
			var checkTypeItem = item as CheckTypeItem;
			if ( checkTypeItem != null ) {
				return checkTypeItem.Name.ToLowerInvariant().Contains( filter.ToLowerInvariant() );
			}
			var categoryItem = item as CategoryItem;
			if ( categoryItem != null ) {
				var show = categoryItem.Name.ToLowerInvariant().Contains( filter.ToLowerInvariant() );
				if ( show )
					return true;
				foreach ( var child in categoryItem.Children ) {
					show = CanShow( child, filter );
					if ( show )
						return true;
				}
			}
			return false;
		}
	}
}
