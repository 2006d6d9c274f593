/*
 * Base helper that exposes ObjectModel typed as T, or null when it is not a T.
 */
using landetro.NSM;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.Helpers {
	public abstract class ModelUIHelper<T> : UIHelper where T : BaseClass {
		public T Model { get { return ObjectModel as T; } }

		public ModelUIHelper( T model )
			: base( model )
		{}
	}
}
