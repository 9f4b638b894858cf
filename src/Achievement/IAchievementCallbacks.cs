/*
 * Hooks the achievement system calls on the host: on initialization, when an achievement is
 * achieved or progresses, and to import or export achievement data keyed by string.
 */
using System.Collections.Generic;

namespace Achievement
{
	public interface IAchievementCallbacks
	{
		void OnInitialize();
		void OnAchiveAchievement(AchievementInstance achievementInstance);
		void OnProgressAchievement(AchievementInstance achievementInstance);
		Dictionary<string, AchievementInstance.InstanceData> ImportAchievements();
		void ExportAchievements(Dictionary<string, AchievementInstance> m_achievementInstances);
	}
}
