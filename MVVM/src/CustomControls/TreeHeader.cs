using System;

namespace MVVM.CustomControls
{
    /// <summary>
    /// A client or a device offered in the VAL6 import: Id is its row in the client's database
    /// (-100 for a device still to be made), ID its short name.
    /// </summary>
    public class TreeHeader
    {
        public int Id { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public string Header { get; set; }
        public string clientFileName { get; set; }

        public override string ToString()
        {
            return Header ?? ID + " " + Name;
        }
    }

    public class TreeHeaderEventArgs : EventArgs
    {
        public TreeHeaderEventArgs(TreeHeader treeHeader)
        {
            TreeHeader = treeHeader;
        }

        public TreeHeader TreeHeader { get; }
    }
}
