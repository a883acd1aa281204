/*
 * Holds an identifier and a name fixed at construction, plus a visibility flag that callers may
 * change later.
 */
using System;

 namespace calravia.common.BTTreeUtils
{
    public class TreeNodeStatus
    {
        public String Name { get; private set; }
        public String ID { get; private set; }
        public Boolean IsVisible { get; set; }

        public TreeNodeStatus(String id, String name, Boolean isVisible)
        {
            ID = id;
            Name = name;
            IsVisible = isVisible;
        }
    }
}
