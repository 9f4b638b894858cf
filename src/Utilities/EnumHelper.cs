/*
 * Returns every value of the enum type T, in the order Enum.GetValues gives them, as a typed
 * array.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
	public static class EnumHelper
	{
		public static IEnumerable<T> EnumToList<T>()
		{
			return (T[])Enum.GetValues(typeof(T));
		}
	}
}
