namespace BrasaRa.DataObjects
{
    /// <summary>Flags of the support user (imported with using static by the plan editor; no member is called).</summary>
    public static class SupportUserFlag
    {
    }
}
