using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// The swerves a racer makes through a stretch of track, one CurveBehaviour per movement context.
	/// </summary>
	[XmlRoot("curveBehaviourList")]
	public class CurveBehaviourList : NamedResource
	{
		[XmlElement("curveBehaviour")]
		public List<CurveBehaviour> behaviours = new List<CurveBehaviour>();

		public List<string> GetContextList()
		{
			List<string> contexts = new List<string>();
			foreach (CurveBehaviour behaviour in behaviours)
			{
				contexts.Add(behaviour.context);
			}
			return contexts;
		}

		public void Execute(string context, out CurveBehaviour behaviour, out List<CurveData> curveData)
		{
			behaviour = behaviours.Find(b => b.context == context);
			curveData = behaviour != null ? behaviour.curveDataList : new List<CurveData>();
		}
	}
}
