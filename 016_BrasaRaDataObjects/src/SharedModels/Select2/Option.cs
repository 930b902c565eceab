namespace BrasaRa.DataObjects.SharedModels.Select2
{
    /// <summary>A choice in a select2 drop-down.</summary>
    public class Option
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string Color { get; set; }
    }

    public class Option<T>
    {
        public T Id { get; set; }
        public string Text { get; set; }
        public string Color { get; set; }
    }

    /// <summary>What a select2 drop-down asks for: the typed text and the page of results.</summary>
    public class Search
    {
        public string Term { get; set; }
        public int Page { get; set; }
    }
}
