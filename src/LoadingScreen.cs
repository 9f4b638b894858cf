using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a loading job a step a frame and calls back on the frame after it ends.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public void StartLoading(AsyncLoadingJob job, Action onDone)
	{
		StartCoroutine(Load(job, onDone));
	}

	private IEnumerator Load(AsyncLoadingJob job, Action onDone)
	{
		IEnumerator steps = job.Run();
		while (steps.MoveNext())
		{
			yield return null;
		}
		yield return null;
		onDone();
	}
}
