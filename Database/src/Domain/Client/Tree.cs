namespace Domain.Client
{
    /// <summary>
    /// An element of a client's tree: the client itself, a localization or a device (TREE_TYPES).
    /// </summary>
    public class Tree
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public int? TreeIndex { get; set; }
        public int? State { get; set; }
    }
}
