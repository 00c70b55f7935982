namespace Domain.Client
{
    public class TestExtensions
    {
        public int Id { get; set; }
        public int TestId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
