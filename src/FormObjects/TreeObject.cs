using System.Windows.Forms;

namespace OneNote2007Output.FormObjects
{
    /// <summary>
    /// A tree node that knows what kind of object it stands for and, for sections and pages, holds
    /// that object.
    /// </summary>
    public class TreeObject : TreeNode
    {
        private string _objectType;
        private object _item;

        public TreeObject(string NodeText, string ObjectType, int ImageIndex, int SelectedImageIndex)
            : base(NodeText, ImageIndex, SelectedImageIndex)
        {
            _objectType = ObjectType;
        }

        public TreeObject(string NodeText, string ObjectType, int ImageIndex, int SelectedImageIndex, object Item)
            : this(NodeText, ObjectType, ImageIndex, SelectedImageIndex)
        {
            _item = Item;
        }

        public string ObjectType
        {
            get
            {
                return _objectType;
            }
        }

        public object Item
        {
            get
            {
                return _item;
            }
        }

        public string NodeText
        {
            get
            {
                return Text;
            }
        }
    }
}
