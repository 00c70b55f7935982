namespace Domain.Client
{
    public class Config
    {
        public int Id { get; set; }
        public string TypeOfSettings { get; set; }
        public string ValueOfSettings { get; set; }
    }
}
