namespace VelreVio.WebComponents
{
    /// <summary>String helpers of the site's pages (imported by name; no member is called from this program).</summary>
    public static class StringExtensions
    {
    }
}
