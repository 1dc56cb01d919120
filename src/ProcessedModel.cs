namespace DynamoBIMCookbook
{
    /// <summary>The model that processed records belong to.</summary>
    public class ProcessedModel
    {
        public string Name { get; set; }

        public static ProcessedModel ByName(string Name)
        {
            return new ProcessedModel { Name = Name };
        }
    }
}
