using System.Collections.Generic;
using UnityEngine;
using Rules;

namespace Tutorial
{
	/// <summary>
	/// Runs the tutorial: the active step of each branch, how far each branch has progressed, and
	/// the unlocks earned. Events sent to it reach the rules of every active step. Saving goes
	/// through the tutorial callbacks, unlock queries through the unlock callbacks. Its object
	/// carries the RulesHandle the tutorial's rules run on.
	/// </summary>
	[RequireComponent(typeof(RulesHandle))]
	public class TutorialManager : Singleton<TutorialManager>
	{
		public delegate void TutorialRestoreFunction(List<TutorialStepDesc> activeTutorials, List<int> unlocks, Dictionary<string, int> branchProgression);

		private ITutorialCallbacks m_tutorialCallbacks;
		private IUnlockCallbacks m_unlockCallbacks;

		private Dictionary<string, TutorialStepDesc> m_activeTutorialSteps = new Dictionary<string, TutorialStepDesc>();
		private List<int> m_unlocks = new List<int>();
		private Dictionary<string, int> m_branchProgression = new Dictionary<string, int>();

		public List<int> Unlocks
		{
			get { return m_unlocks; }
		}

		public Dictionary<string, int> BranchProgression
		{
			get { return m_branchProgression; }
		}

		/// <summary>
		/// The active step of each branch, keyed by branch name.
		/// </summary>
		public Dictionary<string, TutorialStepDesc> ActiveTutorialSteps
		{
			get { return m_activeTutorialSteps; }
		}

		public void Intitialize(ITutorialCallbacks tutorialCallbacks, IUnlockCallbacks unlockCallbacks)
		{
			m_tutorialCallbacks = tutorialCallbacks;
			m_unlockCallbacks = unlockCallbacks;

			m_tutorialCallbacks.Initialize(this, RestoreTutorials);

			List<TutorialStepDesc> activeTutorials;
			List<int> unlocks;
			Dictionary<string, int> branchProgression;
			m_tutorialCallbacks.ImportTutorials(out activeTutorials, out unlocks, out branchProgression);
			RestoreTutorials(activeTutorials, unlocks, branchProgression);

			m_tutorialCallbacks.Start();
		}

		/// <summary>
		/// Takes the given state as the manager's own, e.g. a save or the server's copy.
		/// </summary>
		void RestoreTutorials(List<TutorialStepDesc> activeTutorials, List<int> unlocks, Dictionary<string, int> branchProgression)
		{
			m_unlocks = unlocks;
			m_branchProgression = branchProgression;
			m_activeTutorialSteps = new Dictionary<string, TutorialStepDesc>();
			foreach (TutorialStepDesc step in activeTutorials)
			{
				if (step != null)
				{
					m_activeTutorialSteps[step.branch] = step;
				}
			}
		}

		public bool IsUnlocked(string unlockTypeName)
		{
			return m_unlockCallbacks.IsUnlocked(unlockTypeName);
		}

		public void Unlock(string unlockTypeName)
		{
			m_unlockCallbacks.Unlock(unlockTypeName);
		}

		public bool StartTutorial()
		{
			return m_tutorialCallbacks.StartTutorial();
		}

		/// <summary>
		/// Hands the state to the callbacks, which save it at the next scene change.
		/// </summary>
		public void ExportTutorials()
		{
			m_tutorialCallbacks.ExportTutorials(new List<TutorialStepDesc>(m_activeTutorialSteps.Values), m_unlocks, m_branchProgression);
		}

		/// <summary>
		/// Forgets all steps, progress and unlocks.
		/// </summary>
		public void Clear()
		{
			m_activeTutorialSteps = new Dictionary<string, TutorialStepDesc>();
			m_unlocks = new List<int>();
			m_branchProgression = new Dictionary<string, int>();
			m_tutorialCallbacks.Clear();
		}

		/// <summary>
		/// Fires the event on the rules of every active step. Steps activated or finished by those
		/// rules don't get this event.
		/// </summary>
		public void SendEvent(string eventName)
		{
			List<TutorialStepDesc> steps = new List<TutorialStepDesc>(m_activeTutorialSteps.Values);
			foreach (TutorialStepDesc step in steps)
			{
				if (m_activeTutorialSteps.ContainsValue(step))
				{
					m_tutorialCallbacks.FireRulesEvent(eventName, step);
				}
			}
		}

		public static void TrySendEvent(string eventName)
		{
			if (Exists)
			{
				Instance.SendEvent(eventName);
			}
		}

		/// <summary>
		/// Makes the step the active one of its branch and fires "activate" on its rules. The
		/// branch's progress is the number of its steps before this one, as if they were done (so a
		/// step made active by DataDebugHelper leaves LandingScreen on Play).
		/// </summary>
		public void ActivateTutorialStep(TutorialStepDesc step)
		{
			if (step == null)
			{
				Debug.LogError("ActivateTutorialStep: no tutorial step");
				return;
			}

			m_activeTutorialSteps[step.branch] = step;
			m_branchProgression[step.branch] = RulesManager.Instance().GetAllOfType<TutorialStepDesc>().FindAll(s => s.branch == step.branch).IndexOf(step);
			m_tutorialCallbacks.FireRulesEvent("activate", step);
		}

		/// <summary>
		/// The branch's active step is done: it leaves the active steps and the branch counts one
		/// more finished step.
		/// </summary>
		public void ProgressTutorialStepByBranch(string branch)
		{
			m_activeTutorialSteps.Remove(branch);

			int progression;
			m_branchProgression.TryGetValue(branch, out progression);
			m_branchProgression[branch] = progression + 1;
		}

		/// <summary>
		/// Puts the branch back on the given step (e.g. the start of a race left half-way) and
		/// fires "activate" on it again, leaving the branch's progress as it is.
		/// </summary>
		public void RestoreBranch(TutorialStepDesc step)
		{
			if (step == null)
			{
				Debug.LogError("RestoreBranch: no tutorial step");
				return;
			}

			m_activeTutorialSteps[step.branch] = step;
			m_tutorialCallbacks.FireRulesEvent("activate", step);
		}
	}
}
