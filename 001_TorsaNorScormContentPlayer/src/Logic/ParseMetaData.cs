/*
 * Wraps the metadata-level enum and prints a capitalized label for the package, item, resource and
 * file levels. Construction takes only the enum itself or a checked integer.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct ParseMetaData
    {
        public MetaDataLevelValue Value;

        public ParseMetaData(MetaDataLevelValue value)
        {
            Value = value;
        }

        public ParseMetaData(int value)
        {
            // Enum.IsDefined admits declared members only. Any other integer raises the
            // application exception instead of being stored.
            if (Enum.IsDefined(typeof(MetaDataLevelValue), (value)))
            {
                Value = (MetaDataLevelValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(
                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                        new object[] { value.ToString(), "MetaData Value Level" }));
            }

        }

        public override string ToString()
        {
            // These labels are for display and have no parsing counterpart in this type. A Value
            // outside the four cases throws.
            switch (Value)
            {
                case MetaDataLevelValue.PACKAGE:
                    return "Package";
                case MetaDataLevelValue.ITEM:
                    return "Item";
                case MetaDataLevelValue.RESOURCE:
                    return "Resourse";
                case MetaDataLevelValue.FILE:
                    return "File";
                
                default:
                    throw new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                            new object[] { Value, "MetaData Value Level" }));
            }
        }
    }
}
