namespace DradeRa.Tools
{
	/// <summary>
	/// Helper methods for converting strings.
	/// </summary>
	public class StringTool
	{
		#region Constructors

		/// <summary>
		/// Initializes the StringTool type.
		/// </summary>
		static StringTool()
		{
		}

		#endregion

		#region toInt
		/// <summary>
		/// Converts a string-object to an integer. If unable to convert the int-value returned will be 0.
		/// </summary>
		/// <param name="that">The string-object that will be converted to an int.</param>
		/// <returns>An int.</returns>
		public static int ToInt(string that)
		{
			return ToInt(that, 0);
		}

		/// <summary>
		/// Converts a string-object to an integer. If unable to convert the int-value returned will be defaultValue.
		/// </summary>
		/// <param name="that">The string-object that will be converted to an int.</param>
		/// <param name="defaultValue">The value returned when the string cannot be converted.</param>
		/// <returns>An int.</returns>
		public static int ToInt(string that, int defaultValue)
		{
			// Null or empty input skips parsing and returns defaultValue. Any parse failure, such
			// as "12a" or a value beyond int range like "99999999999", also returns defaultValue
			// instead of throwing.
			if( that != null && that.Length > 0 ) {
				try{
					return int.Parse( that );
				} catch {
					return defaultValue;
				}
			} else {
				return defaultValue;
			}
		}
		#endregion
	}
}
