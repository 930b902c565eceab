/*
 * Holds an int that must not be negative, built from an int or from integer text, with implicit
 * conversions both ways so it can stand in for int. Zero passes. Both constructors, and so the
 * implicit conversion from int, run ValidateInteger.
 */
using System;
using System.Globalization;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
    {
    [Serializable]        
    public struct PositiveInteger
    {
        public int Value;	
        
        public PositiveInteger(int value)
        {
            Value = ValidateInteger(value);
        }				
        public PositiveInteger(string value)                
        {
            try
            {
                // If value does not represent an integer number or is too large 
                // to be stored in 32 bits (an int), an exception is thrown.
                double d = Double.Parse(value, NumberStyles.Integer);
                // Convert.ToInt32 throws OverflowException for a value outside the int range, e.g.
                // "3000000000".
                Value = ValidateInteger(Convert.ToInt32(d));
            }
            catch (Exception)
            {   
                throw new ManifestFormatException(Implementation.GetString("The value '{0}' is not a valid {1}.", 
                    new object[] {value.ToString(), "Positive Integer because it does not represent an integer number or is too large to be stored in 32 bytes"}));
            }
        }				
		
        private static int ValidateInteger(int value)
        {
            if (value < 0)
            {
                throw new ManifestFormatException(Implementation.GetString("The value '{0}' is not a valid {1}.", 
                    new object[] {value.ToString(), "Positive Integer because it is less than 0"}));
            }

            return value;
        }
		#region Operators
		
        public static implicit operator int (PositiveInteger toConvert)
        {
            return toConvert.Value;
        }
		
		/// <summary>
		/// This implicit conversion can throw ManifestFormatException for a negative int.
		/// </summary>
		public static implicit operator PositiveInteger(int toConvert)
        {
            return (new PositiveInteger(toConvert));
        }

        public override string ToString()
        {
            return Value.ToString();
        }
		#endregion
	}
}
