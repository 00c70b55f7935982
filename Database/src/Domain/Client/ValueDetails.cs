namespace Domain.Client
{
    public class ValueDetails
    {
        public int Id { get; set; }
        public int ValueId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
