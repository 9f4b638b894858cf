using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// The eased spans of one swerve in a movement context.
	/// </summary>
	public class CurveBehaviour
	{
		public string context;

		[XmlElement("curveData")]
		public List<CurveData> curveDataList = new List<CurveData>();
	}
}
