/*
 * A property grid that logs a transfer. Each AddOperation stores the message in a list, appends a
 * read-only row under one root category, and selects that row. Messages exposes the list to the
 * export. Clear empties the list, the root and the grid together so they stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;

namespace calravia.common.Grids.PropertyGrids
{
    /// <summary>The log grid of a transfer: one read-only row per message, labelled with its time.</summary>
    public class PrpProtocolOperations : PropertyGrid
    {
        public enum PrpGridMessageType
        {
            OkStandard,
            OkInterface,
            ErrorStandard,
            ErrorInterface,
            ExtraMessage
        }

        private readonly List<string> _messages = new List<string>();
        private PropertyEnumerator _root;

        public System.Windows.Forms.BorderStyle BorderStyle { get; set; }

        /// <summary>"time kind text", one per message.</summary>
        public IEnumerable<string> Messages
        {
            get { return _messages; }
        }

        public void AddOperation(PrpGridMessageType type, string text)
        {
            string label = DateTime.Now.ToString("HH:mm:ss");
            _messages.Add(label + " " + type + " " + text);
            if (_root == null)
            {
                // The root is created on the first message, and again after Clear has reset it.
                _root = AppendRootCategory(0, "");
            }
            // The row id is the message count, so the first row gets 1.
            SelectProperty(AppendManagedProperty(_root, _messages.Count, label, typeof(string), text, text, new ReadOnlyAttribute(true)));
        }

        public new void Clear()
        {
            _messages.Clear();
            _root = null;
            base.Clear();
        }
    }
}
