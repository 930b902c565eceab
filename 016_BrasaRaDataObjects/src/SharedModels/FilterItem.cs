namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>One choice of a filter list in the apps.</summary>
    public class FilterItem
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string Color { get; set; }
    }

    public class FilterItem<T>
    {
        public T Id { get; set; }
        public string Text { get; set; }
        public string Color { get; set; }
    }
}
