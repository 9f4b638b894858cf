namespace Rules
{
	/// <summary>
	/// The shape of a character's CharacterController; center is "x,y,z".
	/// </summary>
	public class CharacterControllerCollider
	{
		public bool isTrigger;
		public string center;
		public float radius;
		public float height;
	}
}
