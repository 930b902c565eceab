/*
 * Immutable pairing of a field name with an ISubclassLookupStrategy, whose ResolveSubclass turns a
 * declared type string into a Type.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class SubclassResolutionInfo
    {
        public string FieldName { get; private set; }
        public ISubclassLookupStrategy LookupStrategy { get; private set; }
        public SubclassResolutionInfo(string fieldName, ISubclassLookupStrategy lookupStrategy)
        {
            FieldName = fieldName;
            LookupStrategy = lookupStrategy;
        }
    }
}
