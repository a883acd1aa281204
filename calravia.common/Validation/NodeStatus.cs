using System.Collections.Generic;

namespace calravia.BTUtils.validation
{
    /// <summary>
    /// The errors of one page, by property id: its own (internal) errors and the ones that
    /// depend on other pages.
    /// </summary>
    public class NodeStatus
    {
        private readonly Dictionary<string, string> _internalErrors = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _dependentErrors = new Dictionary<string, string>();

        public void ResetAll()
        {
            _internalErrors.Clear();
            _dependentErrors.Clear();
        }

        public void ResetDependent()
        {
            _dependentErrors.Clear();
        }

        public void AddErrorInternal(string propertyId, string message)
        {
            _internalErrors[propertyId] = message;
        }

        public bool HasErrors()
        {
            return _internalErrors.Count + _dependentErrors.Count > 0;
        }

        /// <summary>The error message of a property, or null when it has none.</summary>
        public string GetError(string propertyId)
        {
            string message;
            if (_internalErrors.TryGetValue(propertyId, out message) || _dependentErrors.TryGetValue(propertyId, out message))
                return message;
            return null;
        }
    }

    /// <summary>The statuses of the project's pages, by page name.</summary>
    public class NodeListStatus
    {
        private readonly Dictionary<string, NodeStatus> _statuses = new Dictionary<string, NodeStatus>();

        public void Add(string nodeName, NodeStatus nodeStatus)
        {
            _statuses[nodeName] = nodeStatus;
        }

        public bool HasErrors()
        {
            foreach (NodeStatus status in _statuses.Values)
                if (status.HasErrors())
                    return true;
            return false;
        }

        public bool HasErrors(string nodeName)
        {
            NodeStatus status;
            return _statuses.TryGetValue(nodeName, out status) && status.HasErrors();
        }
    }
}
