using System.Collections;

/// <summary>
/// A load spread over frames. An XMLReader job reads a rules file and its includes into the
/// RulesManager, a file a step.
/// </summary>
public class AsyncLoadingJob
{
	private AsyncLoadingJobType m_type;
	private string m_path;

	public AsyncLoadingJob(AsyncLoadingJobType type, string path, float weight)
	{
		m_type = type;
		m_path = path;
	}

	public IEnumerator Run()
	{
		switch (m_type)
		{
		case AsyncLoadingJobType.XMLReader:
			IEnumerator reading = Rules.RulesManager.Instance().ReadXMLFileCoroutine(m_path, new Rules.XMLReader());
			while (reading.MoveNext())
			{
				yield return null;
			}
			break;
		}
	}
}
