/*
 * Holds one interaction component's id and language-mapped description, requires a non-empty id
 * when validated, and treats two components as equal when both id and description match.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi
{
    /// <summary>
    /// One choice, scale point, source, target or step of an interaction: an id and a
    /// description.
    /// </summary>
    public class InteractionComponent : IValidatable
    {
        public string Id { get; set; }

        public LangDictionary Description { get; set; }

        /// <summary>
        /// Returns this very instance; the list overload likewise hands back the same list object,
        /// so the result is shared with the caller.
        /// </summary>
        public InteractionComponent UpConvert()
        {
            return this;
        }

        public static List<InteractionComponent> UpConvert(List<InteractionComponent> components)
        {
            return components;
        }

        public void Validate()
        {
            if (string.IsNullOrEmpty(Id))
            {
                throw new ValidationException("An interaction component must have an id");
            }
            if (Description != null)
            {
                Description.Validate();
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as InteractionComponent;
            return other != null && Equals(Id, other.Id) && CommonFunctions.AreDictionariesEqual(Description, other.Description);
        }

        public override int GetHashCode()
        {
            // Hashes only the id, with null giving 0, which is enough: components that are equal
            // by Equals share an id and so share a hash.
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
