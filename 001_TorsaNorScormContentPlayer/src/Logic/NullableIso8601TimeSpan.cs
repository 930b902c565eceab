/*
 * Wraps an Iso8601TimeSpan in a class so that a null reference can stand for an absent duration.
 * It is built either from an existing span or by parsing a string, and equality and hashing defer
 * to the wrapped Value.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	public class NullableIso8601TimeSpan
	{
		#region Fields
		public Iso8601TimeSpan Value;
		#endregion
		
		#region Ctor
		public NullableIso8601TimeSpan(Iso8601TimeSpan value) 
		{
			Value = value;
		}

		public NullableIso8601TimeSpan(string value) 
		{
			Value = new Iso8601TimeSpan(value);
		}
		#endregion
		
		#region Overrides
		public override bool Equals(object obj) 
		{
			NullableIso8601TimeSpan nt = obj as NullableIso8601TimeSpan;
			if (nt == null) 
			{
				return false;
			}
			return object.Equals(nt.Value, Value);
		}
		
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
		#endregion
	}
}
