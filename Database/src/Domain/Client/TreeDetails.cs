namespace Domain.Client
{
    public class TreeDetails
    {
        public int Id { get; set; }
        public int? TreeId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
