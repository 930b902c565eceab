using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    /// <summary>
    /// A column migration strategy that invokes a method on some class to compute the value of the column.
    /// </summary>
    public class MethodMigration : IColumnMigrationStrategy
    {
        /// <summary>
        /// ClassName and MethodName are fixed once by the constructor, then passed by name to
        /// ReflectionUtils.Invoke on every Apply call.
        /// </summary>
        private string ClassName { get; set; }
        private string MethodName { get; set; }
        private IParameterGenerator[] ParameterGenerators { get; set; }
        
        /// <summary>
        /// Constructor for MethodMigration.
        /// </summary>
        /// <param name="definition">A string defining the method to invoke and its parameters. This string
        /// must conform to the following pattern:
        /// 
        /// <code>
        /// namespace.class.method(contextVariable, contextVariable)
        /// </code>
        /// 
        /// where the full-qualified namespace and class name define how to find the method to invoke. Then the
        /// method named will be invoked, with the given arguments. The parameters can be specified as one of the
        /// folloowing:
        /// <list type="dot">
        ///     <item><term>source</term><description>Represents the source UpgradeEnvironment.</description></item>
        ///     <item><term>target</term><description>Represents the target UpgradeEnvironment.</description></item>
        ///     <item><term>value</term><description>Represents the value of the column being executed for.</description></item>
        /// </list>
        /// </param>
        public MethodMigration(string definition)
        {
            if (string.IsNullOrEmpty(definition))
            {
                throw new ArgumentNullException("definition");
            }

            // parse out the class name
            string[] pieces = definition.Trim().Split(new char[] { '(' });

            // Everything before the last dot is the class and the last part is the method. For
            // example, "My.Ns.Util.Fix(value.tolower, 3)" gives ClassName "My.Ns.Util" and
            // MethodName "Fix". The definition must contain '(', otherwise indexing pieces[1]
            // throws IndexOutOfRangeException.
            string[] namespaces = pieces[0].Split(new char[] { '.' });
            ClassName = string.Join(".", namespaces, 0, namespaces.Length - 1).TrimEnd(new char[] { '.' });
            MethodName = namespaces[namespaces.Length - 1].Trim();

            // get the arguements
            string arguments = pieces[1].Split(new char[] { ')' })[0];
            // Arguments are split on every comma, so a quoted constant cannot itself contain a
            // comma. Empty parentheses give zero generators.
            string[] argumentList = string.IsNullOrEmpty(arguments) ? new string[0] : arguments.Split(new char[] { ',' });
            ParameterGenerators = new IParameterGenerator[argumentList.Length];
            for (int i = 0; i < argumentList.Length; i++)
            {
                // Parsing happens here, once, so "source" and "target" arguments bind to the
                // UpgradeFacilities.Instance environments as they are at construction time. Those
                // must already be set.
                ParameterGenerators[i] = ParseMethodArgument(argumentList[i]);
            }
        }

        /// <summary>
        /// Apply the migration.
        /// </summary>
        public object Apply(string tableName, string columnName, IDictionary<string, object> rowValues)
        {
            // gather the parameters
            object[] args = new object[ParameterGenerators.Length];
            // Generators run in declaration order and outside the try below, so a missing column
            // or a failed modifier conversion surfaces unwrapped.
            for (int i = 0; i < ParameterGenerators.Length; i++)
            {
                args[i] = ParameterGenerators[i].GetParameter(tableName, columnName, rowValues);
            }

            try
            {
                return ReflectionUtils.Invoke(ClassName, null, MethodName, args);
            }
            catch (Exception e)
            {
                // The message names only the method and the argument values. The original
                // exception is kept as InnerException.
                throw new Exception("Error invoking " + MethodName + " with " + new ToStringWrapper(args), e);
            }
        }

        /// <summary>
        /// Define the different type of parameter generators that exist for MethodMigrations.
        /// </summary>
        private interface IParameterGenerator
        {
            object GetParameter(string tableName, string columnName, IDictionary<string, object> rowValues);
        }

        /// <summary>
        /// Parameter generator for the entire row.
        /// </summary>
        private class RowReturner : IParameterGenerator
        {
            /// <summary>
            /// Returns the same dictionary instance the caller passed, so the invoked method sees
            /// every column of the row.
            /// </summary>
            public object GetParameter(string tableName, string columnName, IDictionary<string, object> rowValues)
            {
                return rowValues;
            }
        }

        /// <summary>
        /// Parameter generator for the value of a specific column.
        /// </summary>
        private class ValueGetter : IParameterGenerator
        {
            private readonly string _parameterName;
            private readonly ValueModifier _modifier;

            public ValueGetter(string parameterName, ValueModifier modifier)
            {
                _parameterName = parameterName;
                _modifier = modifier;
            }

            public object GetParameter(string tableName, string columnName, IDictionary<string, object> rowValues)
            {
                // A null parameter name means the column being migrated. The indexer throws
                // KeyNotFoundException when the row lacks the column. Names were lowercased during
                // parsing, so a match depends on the row dictionary's key comparer.
                object value = rowValues[_parameterName ?? columnName];
                if (_modifier != null)
                {
                    value = _modifier.Invoke(value);
                }
                return value;
            }
        }

        /// <summary>
        /// Method to modify a given value in some context.
        /// </summary>
        /// <param name="value">The value to modify.</param>
        /// <returns>The modified value.</returns>
        private delegate object ValueModifier(object value);

        /// <summary>
        /// Only a real null is kept as null. DBNull is an ordinary object here and goes through
        /// ToString like any other value.
        /// </summary>
        private static string ToStringModifier(object value)
        {
            return value == null ? null : value.ToString();
        }

        private static string ToLowerModifier(object value)
        {
            return value == null ? null : value.ToString().ToLowerInvariant();
        }
        /// <summary>
        /// Null becomes int.MinValue. Convert.ToInt32 parses strings, rounds fractions to even (2.5
        /// becomes 2) and throws OverflowException outside the int range.
        /// </summary>
        private static object AsIntModifier(object value)
        {
            return value == null ? int.MinValue : Convert.ToInt32(value);
        }

        /// <summary>
        /// Definitions arrive already lowercased, so "ToLower" in a spec matches "tolower". Any
        /// other name throws ArgumentException at construction.
        /// </summary>
        private static ValueModifier CreateValueModifier(string definition)
        {
            if (definition == "tostring")
            {
                return ToStringModifier;
            }
            if (definition == "tolower")
            {
                return ToLowerModifier;
            }
            if (definition == "asint")
            {
                return AsIntModifier;
            }

            throw new ArgumentException("Unrecognized modifier definition: " + definition, "definition");
        }

        /// <summary>
        /// Parameter generator for a data helper on some environment, for some table.
        /// </summary>
        private class DataHelperFactoryGenerator : IParameterGenerator
        {
            private readonly UpgradeEnvironment _environment;

            public DataHelperFactoryGenerator(UpgradeEnvironment environment)
            {
                _environment = environment;
            }

            public object GetParameter(string tableName, string columnName, IDictionary<string, object> rowValues)
            {
                // The table is looked up per call, so one migration can serve several tables.
                return _environment.ForTable(tableName).DataHelperFactory;
            }
        }

        /// <summary>
        /// Parameter generator for a constant value.
        /// </summary>
        private class ConstantParameterGenerator : IParameterGenerator
        {
            private readonly object _constant;

            public ConstantParameterGenerator(object constant)
            {
                _constant = constant;
            }

            public object GetParameter(string tableName, string columnName, IDictionary<string, object> rowValues)
            {
                return _constant;
            }
        }

        /// <summary>
        /// Recognised forms, in the order they are checked: source|target.datahelperfactory, row,
        /// row.col, row.col.modifier, value, value.modifier, null, a double-quoted string, an int,
        /// then a double. Anything else throws ArgumentException.
        /// </summary>
        private IParameterGenerator ParseMethodArgument(string parameterSpec)
        {
            // Lowercasing the whole spec also lowercases column names and quoted constants, so
            // "\"AbC\"" yields "abc".
            parameterSpec = parameterSpec.Trim().ToLowerInvariant();
            IList<string> parts = new List<string>(parameterSpec.Split(new[] { '.' }));
            Exception exception = new ArgumentException("could not parse " + parameterSpec, "parameterSpec");

            if (parts.Count == 0)
            {
                throw exception;
            }

            if (parts[0].Equals("source") || parts[0].Equals("target"))
            {
                UpgradeEnvironment environment = parts[0].Equals("source")
                    ? UpgradeFacilities.Instance.Source
                    : UpgradeFacilities.Instance.Target;

                if (parts.Count != 2)
                {
                    throw exception;
                }

                if (parts[1].Equals("datahelperfactory"))
                {
                    return new DataHelperFactoryGenerator(environment);
                }

                throw exception;
            }

            if (parts[0].Equals("row"))
            {
                if (parts.Count == 1)
                {
                    return new RowReturner();
                }

                string columnName = parts[1];

                // The modifier is parsed before the length check, so "row.a.bad.x" fails on the
                // unknown modifier rather than on the extra part.
                ValueModifier valueModifier = parts.Count > 2 ? CreateValueModifier(parts[2]) : null;
                
                if (parts.Count > 3)
                {
                    throw exception;
                }

                return new ValueGetter(columnName, valueModifier);
            }

            if (parts[0].Equals("value"))
            {
                ValueModifier valueModifier = parts.Count > 1 ? CreateValueModifier(parts[1]) : null;

                if (parts.Count > 3)
                {
                    throw exception;
                }

                return new ValueGetter(null, valueModifier);
            }

            // This is reached only when the first part is no keyword, so "null" must be the whole
            // spec.
            if (parameterSpec.Equals("null"))
            {
                return new ConstantParameterGenerator(null);
            }

            // Every double quote is removed, not just the outer pair: "\"a\"b\"" gives "ab".
            if (parameterSpec.StartsWith("\"") && parameterSpec.EndsWith("\""))
            {
                return new ConstantParameterGenerator(parameterSpec.Replace("\"", string.Empty));
            }

            int intValue;
            try
            {
                // Integers are tried first, so "42" becomes an int, while "2.5" fails here and
                // becomes a double below. Both parses use the current culture.
                intValue = Convert.ToInt32(parameterSpec);
                return new ConstantParameterGenerator(intValue);
            }
            catch (Exception) { }

            double doubleValue;
            try
            {
                doubleValue = double.Parse(parameterSpec);
                return new ConstantParameterGenerator(doubleValue);
            }
            catch (Exception) { }

            throw exception;
        }

    }
}
