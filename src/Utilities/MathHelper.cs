using UnityEngine;

namespace Utilities
{
	public static class MathHelper
	{
		public static string FormatToDecimalPlace(float value, int decimalPlaces)
		{
			return value.ToString("F" + decimalPlaces);
		}

		/// <summary>
		/// Where the line through linePoint along lineDirection meets the plane; null and false when
		/// the line runs parallel to it.
		/// </summary>
		public static bool LinePlaneIntersection(out Vector3? intersection, Vector3 linePoint, Vector3 lineDirection, Vector3 planeNormal, Vector3 planePoint)
		{
			intersection = null;
			float denominator = Vector3.Dot(lineDirection, planeNormal);
			if (System.Math.Abs(denominator) < 1e-6f)
			{
				return false;
			}
			float distance = Vector3.Dot(planePoint - linePoint, planeNormal) / denominator;
			intersection = linePoint + lineDirection * distance;
			return true;
		}
	}
}
