 /*
  * Adds to a WinForms tree node one settable class string, given through the constructor or the
  * NodeClass property.
  */
 using System.Windows.Forms;

 namespace calravia.common.BTTreeUtils
 {
     public class BTTreeNode : TreeNode
     {
         /// <summary>
         /// Stays null when the parameterless constructor is used.
         /// </summary>
         protected string _nodeClass = null;

         public BTTreeNode()
         {

         }

         public BTTreeNode(string nodeClass)
             : this()
         {
             _nodeClass = nodeClass;
         }

         public string NodeClass
         {
             set { _nodeClass = value; }
             get { return _nodeClass; }
         }
     }
 }
