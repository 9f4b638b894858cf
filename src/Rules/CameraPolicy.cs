using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// How the race camera behaves; offset is "x,y,z" from the followed player, blendTime in seconds.
	/// </summary>
	[XmlRoot("cameraPolicy")]
	public class CameraPolicy : NamedResource
	{
		public CameraPolicyType type;
		public CameraBlendMode blendMode;
		public float blendTime;
		public string offset;
		public float fieldOfView;
	}
}
