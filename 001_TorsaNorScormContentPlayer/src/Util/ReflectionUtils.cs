using System;
using System.Collections.Concurrent;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Util {
    public class ReflectionUtils {

        /// <summary>Create an instance of the given class using the constructorArgs to instantiate the object</summary>
        /// <param name="typeToCreate">the type of the class to create an instance of</param>
        /// <param name="constructorTypes">an array of the arg types to use to find a constructor</param>
        /// <param name="constructorArgs">the argument values that will be used to instantiate the class when calling the constructor</param>
        /// <returns>an instance of the object created using the arguments given to it</returns>
        public static Object CreateInstanceOfClass(Type typeToCreate, Type[] constructorTypes, Object[] constructorArgs) {
            // constructorTypes is not used; Activator chooses the constructor from the runtime
            // types of the arguments.
            return Activator.CreateInstance(typeToCreate, constructorArgs);
        }

        /// <summary>Implements a general invoke mechanism that will allow you to invoke a static method by leaving the <paramref name="instance"/> NULL.</summary>
        /// <param name="className">the class name to invoke</param>
        /// <param name="instance">the object to invoke the method with</param>
        /// <param name="method">the name of the method to invoke</param>
        /// <param name="parameters">the parameters to pass to the method</param>
        /// <returns>the return value of the method that gets invoked</returns>
        public static Object Invoke(string className, Object instance, string method, params Object[] parameters) {
            Type type;
            if (!String.IsNullOrEmpty(className)) {
                // Type.GetType may need an assembly-qualified name; if the type is not found it
                // returns null and GetMethod below throws.
                type = Type.GetType(className);
            }
            else if (instance != null) {
                type = instance.GetType();
            }
            else {
                throw new ArgumentException("Invoke: Either className or instance is required.");
            }

            // Create a type array of the arguments' types.
            var parameterTypes = new Type[parameters.Length];
            for (var i = 0; i < parameters.Length; i++) {
                // A null argument throws here, because its type cannot be read.
                parameterTypes[i] = parameters[i].GetType();
            }

            // Matching is exact on runtime types, so a method taking a base type or interface is
            // not found.
            var methodInfo = type.GetMethod(method, parameterTypes);
            if (methodInfo == null) {
                throw new InvalidArgumentException(String.Format("{0} is not a method that can be invoked on {1}.", method, className));
            }

            try {
                return methodInfo.Invoke(instance, parameters);
            }
            catch (TargetInvocationException exception) {
                if (exception.InnerException != null) {
                    // Rethrows the inner exception so callers see the real failure, although its
                    // original stack trace is lost.
                    throw exception.InnerException;
                }
                throw;
            }
        }

        public static void SetProperty(Object instance, string propertyName, Object value) {
            if (instance == null) throw new ArgumentNullException("instance");
            // Null values are refused, so this cannot clear a property.
            if (value == null) throw new ArgumentNullException("value");

            var propertyInfo = instance.GetType().GetProperty(propertyName);

            if (propertyInfo == null) {
                throw new ArgumentException("Property: " + propertyName + " not found for type: " + instance.GetType().Name);
            }

            propertyInfo.SetValue(instance, value, null);
        }

        public static Type GetPropertyType(Object instance, string propertyName) {
            if (instance == null) throw new ArgumentNullException("instance");

            var propertyInfo = instance.GetType().GetProperty(propertyName);

            if (propertyInfo == null) {
                throw new ArgumentException("Property: " + propertyName + " not found for type: " + instance.GetType().Name);
            }

            var underlyingType = Nullable.GetUnderlyingType(propertyInfo.PropertyType);
            // Nullable properties report their underlying type; for example, int? gives Int32.
            return underlyingType ?? propertyInfo.PropertyType;
        }

        public static Object GetProperty(Object instance, string propertyName) {
            if (instance == null) throw new ArgumentNullException("instance");

            var propertyInfo = instance.GetType().GetProperty(propertyName);

            if (propertyInfo == null) {
                throw new ArgumentException("Property: " + propertyName + " not found for type: " + instance.GetType().Name);
            }

            return propertyInfo.GetValue(instance);
        }

        /// <summary>
        /// Tells you if the object has the specified property defined.
        /// </summary>
        /// <param name="instance">Instance of the class to inspect</param>
        /// <param name="propertyName">Name of the property to look for</param>
        /// <returns>true if the class has the specified property, false otherwise</returns>
        public static bool HasProperty(Object instance, string propertyName) {
            if (instance == null) throw new ArgumentNullException("instance");

            var propertyInfo = instance.GetType().GetProperty(propertyName);

            if (propertyInfo == null) {
                // Only public properties are found, matched by exact name.
                return false;
            }

            return true;
        }
    }
}
