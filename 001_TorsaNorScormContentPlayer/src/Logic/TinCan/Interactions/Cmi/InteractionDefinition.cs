/*
 * Holds an interaction's type, correct-response patterns and five component lists, built either
 * from an activity XML node or by merging another definition into this one. Equals, Update and
 * ClearProperties read the lists through the filtering getters, while Validate reads the raw
 * fields, so a list the type rules out is invisible to merging and comparison but still fails
 * validation. Update runs the base merge first, clears visible lists if that merge changed the
 * type, then copies the incoming type, patterns and any non-empty differing lists.
 */
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi
{
    /// <summary>
    /// Version 1.0 interaction definition (made from the 0.9 one). Component lists are stored whatever the type, but their
    /// getters return them only when they fit the current interaction type.
    /// </summary>
    public class InteractionDefinition : ActivityDefinition
    {
        /// <summary>
        /// Null means no patterns were given, as opposed to an empty list. Equals and
        /// GetCorrectResponse read this field directly, without any type filter.
        /// </summary>
        protected List<string> correctResponsesPattern;

        private List<InteractionComponent> choices, scale, source, target, steps;
        /// <summary>
        /// Starts as Undefined, so InteractionType reads as null and every component getter returns
        /// null until a type is set.
        /// </summary>
        private InteractionType interactionType = new InteractionType(InteractionTypeValue.Undefined);

        public InteractionDefinition() { }

        /// <summary>
        /// Starts from an empty definition and takes whatever Update copies. A plain
        /// ActivityDefinition therefore contributes only the base fields.
        /// </summary>
        public InteractionDefinition(ActivityDefinition def)
        {
            Update(def);
        }

        public InteractionDefinition(XmlNode activityNode, ActivityProvider provider)
            : base(activityNode, provider)
        {
            // Reset so that a node without patterns yields null rather than an empty list.
            this.correctResponsesPattern = null;
            // Patterns are gathered from descendants at any depth, whereas the component lists
            // below come only from immediate children.
            var correctResponsePatternNodes = XmlFunctions.GetAllDecendentsByName(activityNode, "correctResponsePattern");
            if (correctResponsePatternNodes.Count > 0)
            {
                this.correctResponsesPattern = new List<string>();
                foreach (XmlElement node in correctResponsePatternNodes)
                {
                    this.correctResponsesPattern.Add(node.InnerText);
                }
            }

            var interactionTypeNode = XmlFunctions.GetImmediateChildByName(activityNode, "interactionType");
            if (interactionTypeNode != null)
            {
                this.InteractionType = XmlFunctions.GetElementText(interactionTypeNode);
            }

            // The setters store each list whatever the type, so the order of these assignments
            // relative to the type does not matter.
            Choices = GetComponentListFromXml(XmlFunctions.GetImmediateChildByName(activityNode, "choices"));
            Scale = GetComponentListFromXml(XmlFunctions.GetImmediateChildByName(activityNode, "scale"));
            Source = GetComponentListFromXml(XmlFunctions.GetImmediateChildByName(activityNode, "source"));
            Target = GetComponentListFromXml(XmlFunctions.GetImmediateChildByName(activityNode, "target"));
            Steps = GetComponentListFromXml(XmlFunctions.GetImmediateChildByName(activityNode, "steps"));
        }

        /// <summary>
        /// Returns null both for a missing element and for an element with no component children,
        /// so an empty XML list reads the same as an absent one.
        /// </summary>
        protected List<InteractionComponent> GetComponentListFromXml(XmlElement xmlComponentList)
        {
            if (xmlComponentList == null)
                return null;
            List<InteractionComponent> retSubInstance = null;
            var componentNodes = XmlFunctions.GetImmediateChildrenByName(xmlComponentList, "component");
            if (componentNodes.Count > 0)
            {
                retSubInstance = new List<InteractionComponent>();
                foreach (XmlElement componentNode in componentNodes)
                {
                    var interactionComponent = new InteractionComponent();

                    interactionComponent.Id = XmlFunctions.GetImmediateChildTextByName(componentNode, "id");
                    // The description is built from all description children of the component,
                    // which may be zero.
                    interactionComponent.Description = new LangDictionary((XmlFunctions.GetImmediateChildrenByName(componentNode, "description")));

                    retSubInstance.Add(interactionComponent);
                }
            }

            return retSubInstance;
        }

        /// <summary>
        /// This method will merge the data in the given ActivityDefinition with this
        /// activity definition.
        /// </summary>
        /// <param name="activityDef"></param>
        public override bool Update(ActivityDefinition activityDef)
        {
            // Captured before base.Update, so a type change made during the base merge can be
            // detected.
            var oldInteractionType = InteractionType;
            var dirty = base.Update(activityDef);

            // Definitions that are not interactions contribute only what the base merge takes.
            if (!(activityDef is InteractionDefinition))
            {
                return dirty;
            }

            // Null and empty count as the same type here. For example, null before and "" after is
            // a match, so nothing is cleared.
            bool interactionTypeMatches = string.IsNullOrEmpty(oldInteractionType)
                ? string.IsNullOrEmpty(this.InteractionType)
                : oldInteractionType.Equals(this.InteractionType);

            InteractionDefinition intDef = (InteractionDefinition)activityDef;

            if (!interactionTypeMatches)
            {
                // The lists are replaced with new empty lists, not cleared in place, so lists
                // shared by reference with another definition keep their contents there.
                ClearProperties();
                dirty = true;
            }

            // An Undefined incoming type reads as null and leaves the current type in place.
            if (intDef.InteractionType != null && !intDef.InteractionType.Equals(this.InteractionType))
            {
                this.InteractionType = intDef.InteractionType;
                dirty = true;
            }
            // NotNullAndNotEqual ignores null or empty incoming lists, so a merge can add or
            // replace lists but never empty them. The incoming list is assigned by reference, not
            // copied.
            if (NotNullAndNotEqual(intDef.CorrectResponsesPattern, CorrectResponsesPattern))
            {
                CorrectResponsesPattern = intDef.CorrectResponsesPattern;
                dirty = true;
            }
            if (NotNullAndNotEqual(intDef.Choices, Choices))
            {
                Choices = intDef.Choices;
                dirty = true;
            }
            if (NotNullAndNotEqual(intDef.Scale, Scale))
            {
                Scale = intDef.Scale;
                dirty = true;
            }
            if (NotNullAndNotEqual(intDef.Source, Source))
            {
                Source = intDef.Source;
                dirty = true;
            }
            if (NotNullAndNotEqual(intDef.Target, Target))
            {
                Target = intDef.Target;
                dirty = true;
            }
            if (NotNullAndNotEqual(intDef.Steps, Steps))
            {
                Steps = intDef.Steps;
                dirty = true;
            }

            return dirty;
        }
        
        private bool ListNotNullOrEmpty<T>(List<T> list){
            return list != null && list.Count > 0;
        }

        /// <summary>
        /// True only when list1 has items and differs from list2. For example, [] against [a] gives
        /// false, and [a] against null gives true (if AreListsEqual treats null as unequal).
        /// </summary>
        private bool NotNullAndNotEqual<T>(List<T> list1, List<T> list2)
        {
            return ListNotNullOrEmpty(list1) && !CommonFunctions.AreListsEqual(list1, list2);
        }

        /// <summary>
        /// Lists go through the getters, so lists hidden by either side's type compare as null. The
        /// patterns field is compared raw.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is InteractionDefinition))
                return false;

            InteractionDefinition objDef = (InteractionDefinition)obj;
        
            return base.Equals(obj) &&
                   CommonFunctions.AreListsEqual(
                        correctResponsesPattern,
                        objDef.correctResponsesPattern
                    ) &&
                   CommonFunctions.AreListsEqual(Choices, objDef.Choices) &&
                    CommonFunctions.AreListsEqual(Scale, objDef.Scale) &&
                    CommonFunctions.AreListsEqual(Source, objDef.Source) &&
                    CommonFunctions.AreListsEqual(Target, objDef.Target) &&
                   CommonFunctions.AreListsEqual(Steps, objDef.Steps);
        }

        /// <summary>
        /// Each check goes through a getter, so only lists the current type exposes, and that hold
        /// items, are swapped for new empty lists.
        /// </summary>
        private void ClearProperties()
        {
            if (this.ListNotNullOrEmpty(CorrectResponsesPattern))
            {
                CorrectResponsesPattern = new List<string>();
            }
            if (this.ListNotNullOrEmpty(Choices))
            {
                Choices = new List<InteractionComponent>();
            }
            if (this.ListNotNullOrEmpty(Scale))
            {
                Scale = new List<InteractionComponent>();
            }
            if (this.ListNotNullOrEmpty(Source))
            {
                Source = new List<InteractionComponent>();
            }
            if (this.ListNotNullOrEmpty(Target))
            {
                Target = new List<InteractionComponent>();
            }
            if (this.ListNotNullOrEmpty(Steps))
            {
                Steps = new List<InteractionComponent>();
            }
        }

        /// <summary>
        /// Uses only the base hash. Equal definitions also pass base.Equals, so their hashes agree
        /// as long as the base hash is consistent with base equality.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Maps each type to the components it may carry. For example, Matching with Source gives
        /// true and Matching with Steps gives false; any type not listed, including Undefined,
        /// allows none.
        /// </summary>
        public static bool IsValidComponent(InteractionTypeValue interactionType, InteractionComponentName componentName)
        {
            if (interactionType == InteractionTypeValue.Choice || interactionType == InteractionTypeValue.Sequencing)
            {
                return componentName == InteractionComponentName.Choices;
            }
            if (interactionType == InteractionTypeValue.Likert)
            {
                return componentName == InteractionComponentName.Scale;
            }
            if (interactionType == InteractionTypeValue.Matching)
            {
                return componentName == InteractionComponentName.Source ||
                        componentName == InteractionComponentName.Target;
            }
            if (interactionType == InteractionTypeValue.Performance)
            {
                return componentName == InteractionComponentName.Steps;
            }
            return false;
        }

        #region properties
        /// <summary>
        /// Hides a disallowed list by returning null; the stored field keeps its value and
        /// reappears if the type changes to one that allows it.
        /// </summary>
        private List<InteractionComponent> ProtectedGet(InteractionComponentName componentName, List<InteractionComponent> componentList)
        {
            if (!IsValidComponent(interactionType.Value, componentName))
            {
                return null;
            }
            return componentList;
        }

        /// <summary>
        /// Checks the raw fields in the order choices, scale, source, steps, target and throws on
        /// the first one the type disallows. Base validation runs only after all five pass.
        /// </summary>
        public override void Validate()
        {
            if (choices != null && !IsValidComponent(interactionType.Value, InteractionComponentName.Choices))
            {
                throw new ValidationException(InteractionComponentName.Choices.ToString().ToLowerInvariant() + " is not a valid interaction component for the given interactionType");
            }
            if (scale != null && !IsValidComponent(interactionType.Value, InteractionComponentName.Scale))
            {
                throw new ValidationException(InteractionComponentName.Scale.ToString().ToLowerInvariant() + " is not a valid interaction component for the given interactionType");
            }
            if (source != null && !IsValidComponent(interactionType.Value, InteractionComponentName.Source))
            {
                throw new ValidationException(InteractionComponentName.Source.ToString().ToLowerInvariant() + " is not a valid interaction component for the given interactionType");
            }
            if (steps != null && !IsValidComponent(interactionType.Value, InteractionComponentName.Steps))
            {
                throw new ValidationException(InteractionComponentName.Steps.ToString().ToLowerInvariant() + " is not a valid interaction component for the given interactionType");
            }
            if (target != null && !IsValidComponent(interactionType.Value, InteractionComponentName.Target))
            {
                throw new ValidationException(InteractionComponentName.Target.ToString().ToLowerInvariant() + " is not a valid interaction component for the given interactionType");
            }

            base.Validate();
        }

        public override string InteractionType
        {
            get
            {
                // Undefined is reported as null, which Update's null-or-empty checks rely on.
                if (interactionType.Value == InteractionTypeValue.Undefined)
                    return null;
                
                return interactionType.ToString();
            }
            set 
            {
                // The value is lowercased before parsing, so "Likert" and "likert" give the same
                // type.
                interactionType = new InteractionType(value.ToLowerInvariant());
            }
        }

        public List<string> CorrectResponsesPattern {
            get { return correctResponsesPattern; }
            set { correctResponsesPattern = value; }
        }
        public List<InteractionComponent> Choices
        {
            get 
            {
                return ProtectedGet(InteractionComponentName.Choices, choices);
            }
            set 
            {
                choices = value;
            }
        }
        public List<InteractionComponent> Scale
        {
            get 
            {
                return ProtectedGet(InteractionComponentName.Scale, scale);
            }
            set 
            {
                scale = value;
            }
        }
        public List<InteractionComponent> Source
        {
            get 
            {
                return ProtectedGet(InteractionComponentName.Source, source);
            }
            set 
            {
                source = value;
            }
        }
        public List<InteractionComponent> Target
        {
            get 
            {
                return ProtectedGet(InteractionComponentName.Target, target);
            }
            set 
            {
                target = value;
            }
        }
        public List<InteractionComponent> Steps
        {
            get 
            {
                return ProtectedGet(InteractionComponentName.Steps, steps);
            }
            set 
            {
                steps = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns "" when there are no patterns; otherwise it joins them, so ["a","b"] gives "a,
        /// b".
        /// </summary>
        public string GetCorrectResponse()
        {
            if (correctResponsesPattern == null || correctResponsesPattern.Count < 1)
                return "";
            string[] answers = CollectionUtils.ToArray(correctResponsesPattern, typeof(string));
            return string.Join(", ", answers);
        }
    }

}
