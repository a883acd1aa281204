/*
 * Abstract base for the configurator's tree nodes. Each node takes a fresh session id at
 * construction; the id makes its name unique and serves as its identity for equality, hashing and
 * ToString. Subclasses supply the view and the build, draw and validity-check steps. AppController
 * builds a node's view on first selection, while View is null, and draws it on every selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
	#region base class
	internal abstract class BTTreeNode
	{
		#region attributes
		/// <summary>
		/// Equality and hashing depend on this value, so changing it through SessionId while the
		/// node is in a hashed collection breaks lookups.
		/// </summary>
		protected int _sessionId;
		protected int _changedPropertyId;
		protected readonly ImageList _imageList;
        protected IBTView _view;
		protected readonly NodeAttributes _nodeAtt;
        /// <summary>
        /// Filled by subclasses in DefineNodeDependencies; DepNodes exposes this same list to
        /// callers.
        /// </summary>
        protected List<BTTreeNode> _depNodes = new List<BTTreeNode>();

        internal List<BTTreeNode> DepNodes
        {
            get { return this._depNodes; }
        }

        internal Boolean IsBold;
		#endregion

		#region constructor
		internal BTTreeNode(string name, string label, string imageKey, Image image)
		{
			_sessionId = TicketManager.GetNewID();

			_nodeAtt = new NodeAttributes();
			// The session id is appended to make the name unique, so a node named "openBlock" with
			// id 7 gets "openBlock7".
			_nodeAtt.Name = name + _sessionId;
			_nodeAtt.Label = label;
			_nodeAtt.ImageKey = imageKey;

			// A per-node 16x16, 32-bit image list holding the single tree image, which subclasses
			// hand to their view.
			_imageList = new ImageList();
			_imageList.ColorDepth = ColorDepth.Depth32Bit;
			_imageList.ImageSize = new Size(16, 16);
			_imageList.TransparentColor = Color.Transparent;
			_imageList.Images.Add(image);			
		}
		#endregion

		#region methods
		internal int SessionId
		{
			get { return _sessionId; }
			set { _sessionId = value; }
		}

		internal int ChangedPropertyId
		{
			get { return _changedPropertyId;}
			set {_changedPropertyId = value;}
		}

		internal abstract void DefineNodeDependencies();
				
		internal abstract NodeAttributes GetNodeAttributes();

		internal abstract void InitNode();
		
		internal abstract void BuildNode();

		internal abstract void DrawNode();

		internal abstract bool CheckValidity(ValidityCheckModes validityCheckMode, out calravia.BTUtils.validation.NodeStatus nodeStatus);

		public override string ToString()
		{
			return this.SessionId.ToString();
		}

        internal abstract IBTView View
        {
            get;
        }

		public override bool Equals(object obj)
		{
			try
			{
				// A non-node argument makes the cast throw, and the catch turns that into false;
				// null goes through the operator's null handling.
				return (this == (BTTreeNode)obj);
			}
			catch
			{
				return false;
			}
		}

		public static bool operator ==(BTTreeNode a, BTTreeNode b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			// Return true if the fields match:
			return a.SessionId == b.SessionId;
		}

		public static bool operator !=(BTTreeNode a, BTTreeNode b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return (this.SessionId);
		}
		#endregion
	}
    #endregion
}
