using System.Collections.Generic;

/// <summary>
/// One logged race event: an id, the distance it happened at, its order of logging and its keyed
/// values (see GameConst.LevelEventKeys).
/// </summary>
public class LevelEvent
{
	public string ID { get; set; }
	public float Progress { get; set; }
	public int Index { get; set; }
	public Dictionary<string, object> MetaData { get; set; }

	public LevelEvent(string id, float progress, int index, Dictionary<string, object> metaData)
	{
		ID = id;
		Progress = progress;
		Index = index;
		MetaData = metaData ?? new Dictionary<string, object>();
	}
}
