/*
 * Represents a V09 person actor with four optional name arrays on top of the base actor fields.
 * Copying passes each array through cloneArray. Merge first merges the base fields, then combines
 * each name array with the source's when the source is also a Person.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09 {
    public class Person : Actor {
        private static readonly string OBJECT_TYPE = "Person";

        private String[] familyName;

        private String[] givenName;

        private String[] lastName;

        private String[] firstName;

        public Person() {
        }

        public Person(Person source) : base(source) {
            familyName = cloneArray(source.FamilyName);
            givenName = cloneArray(source.GivenName);
            lastName = cloneArray(source.LastName);
            firstName = cloneArray(source.FirstName);
        }

        /// <summary>
        /// A source that is not a Person contributes only base actor fields, and the name arrays
        /// stay as they are.
        /// </summary>
        public override void Merge(Actor oldSource) {
            base.Merge(oldSource);

            var p = oldSource as Person;

            if (p == null)
                return;

            // This instance's array is passed first, and the result replaces it.
            familyName = mergeArrays(familyName, p.FamilyName);
            givenName = mergeArrays(givenName, p.GivenName);
            lastName = mergeArrays(lastName, p.LastName);
            firstName = mergeArrays(firstName, p.FirstName);
        }

        /// <summary>
        /// Always "Person" for this class.
        /// </summary>
        public override string ObjectType {
            get { return OBJECT_TYPE; }
        }

        public string[] FamilyName {
            get { return familyName; }
            set { familyName = value; }
        }

        public string[] GivenName {
            get { return givenName; }
            set { givenName = value; }
        }

        public string[] LastName {
            get { return lastName; }
            set { lastName = value; }
        }

        public string[] FirstName {
            get { return firstName; }
            set { firstName = value; }
        }
    }
}
