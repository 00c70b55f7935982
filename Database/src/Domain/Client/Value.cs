namespace Domain.Client
{
    /// <summary>
    /// One measurement of a test; Type is a VALUE_TYPES number.
    /// </summary>
    public class Value
    {
        public int Id { get; set; }
        public int TestId { get; set; }
        public int Type { get; set; }
    }
}
