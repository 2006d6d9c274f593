/*
 * Base for helpers that also serve as an ITreeModel for a tree view. It keeps a text filter and
 * the four tree events, while subclasses supply GetChildren and IsLeaf. Changing TextFilter raises
 * a property change, then a StructureChanged for the root, so the view asks for children again.
 * Each Raise method calls handlers one by one and logs an exception before rethrowing it.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using Aga.Controls.Tree;
using landetro.NSM;

namespace landetro.NSM.WinForms.Helpers {
	public abstract class TreeModelUIHelper : UIHelper, ITreeModel {
		private string _textFilter;
		private EventHandler<TreeModelEventArgs> _nodesChangedHandler;
		private EventHandler<TreeModelEventArgs> _nodesInserted;
		private EventHandler<TreeModelEventArgs> _nodesRemoved;
		private EventHandler<TreePathEventArgs> _structureChanged;

		public TreeModelUIHelper(object model)
			: base(model) {
		}

		/// <summary>
		/// Assigning the current value does nothing. Any real change triggers a full refresh from
		/// the root through an empty TreePathEventArgs.
		/// </summary>
		public string TextFilter {
			get { return _textFilter; }
			set {
				if (_textFilter == value)
					return;

				_textFilter = value;
				RaisePropertyChanged( () => TextFilter );
				RaiseStructureChanged( new TreePathEventArgs() );
			}
		}

		/// <summary>
		/// Explicit accessors keep handlers in a private delegate field, which the matching Raise
		/// method walks.
		/// </summary>
		public event EventHandler<TreeModelEventArgs> NodesChanged {
			add { _nodesChangedHandler += value; }
			remove { _nodesChangedHandler -= value; }
		}

		public virtual void RaiseNodesChanged( TreeModelEventArgs e ) {
			if ( _nodesChangedHandler == null )
				return;
			// Handlers run one at a time so a failure is logged through NSMLog. The exception
			// still propagates, so the remaining handlers do not run.
			foreach ( var @delegate in _nodesChangedHandler.GetInvocationList() ) {
				try {
					var handler = @delegate as EventHandler<TreeModelEventArgs>;
					handler.Invoke( this, e );
				}
				catch ( Exception exception ) {
					NSMLog.LogException( exception );
					throw;
				}
			}
		}

		public event EventHandler<TreeModelEventArgs> NodesInserted {
			add { _nodesInserted += value; }
			remove { _nodesInserted -= value; }
		}

		public virtual void RaiseNodesInserted( TreeModelEventArgs e ) {
			if ( _nodesInserted == null )
				return;
			foreach ( var @delegate in _nodesInserted.GetInvocationList() ) {
				try {
					var handler = @delegate as EventHandler<TreeModelEventArgs>;
					handler.Invoke( this, e );
				}
				catch ( Exception exception ) {
					NSMLog.LogException( exception );
					throw;
				}
			}
		}

		public event EventHandler<TreeModelEventArgs> NodesRemoved {
			add { _nodesRemoved += value; }
			remove { _nodesRemoved -= value; }
		}

		public virtual void RaiseNodesRemoved( TreeModelEventArgs e ) {
			if ( _nodesRemoved == null )
				return;
			foreach ( var @delegate in _nodesRemoved.GetInvocationList() ) {
				try {
					var handler = @delegate as EventHandler<TreeModelEventArgs>;
					handler.Invoke( this, e );
				}
				catch ( Exception exception ) {
					NSMLog.LogException( exception );
					throw;
				}
			}
		}

		public event EventHandler<TreePathEventArgs> StructureChanged {
			add { _structureChanged += value; }
			remove { _structureChanged -= value; }
		}

		public virtual void RaiseStructureChanged( TreePathEventArgs e ) {
			if ( _structureChanged == null )
				return;
			foreach ( var @delegate in _structureChanged.GetInvocationList() ) {
				try {
					var handler = @delegate as EventHandler<TreePathEventArgs>;
					handler.Invoke( this, e );
				}
				catch ( Exception exception ) {
					NSMLog.LogException( exception );
					throw;
				}
			}
		}

		public abstract IEnumerable GetChildren( TreePath treePath );
		public abstract bool IsLeaf( TreePath treePath );
	}
}
