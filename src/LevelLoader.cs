/*
 * Creates and initializes the level manager, scene controller and scores when the level scene
 * starts, and destroys the level manager and scores just before the game manager transitions
 * scenes.
 */
using UnityEngine;
using Rules;
using TalviNia;

public class LevelLoader : MonoBehaviour
{
    public LevelLoader()
    {
    }
    public void Start()
    {
		LevelManager.Create();
		LevelManager.Instance.Initialize( new LevelManagerCallbacks(), "MAIN_PLAYER");		

		SceneController.Create();
		SceneController.Instance.Initialize();

		Scores.Create();
		Scores.Instance.Initialize();

		GameManager.Instance.OnPreTransitionScene += new GameManager.TransitionSceneEventHandler( transitionSceneEvent_OnPreTransitionScene );
    }

	void transitionSceneEvent_OnPreTransitionScene()
	{
		LevelManager.Destroy();
		Scores.Destroy();
	}
}
