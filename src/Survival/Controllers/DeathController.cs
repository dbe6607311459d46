/*
 * Handles the player's death when the Die signal arrives. It sends a session death analytics event
 * with the reason, then marks the saved player dead with no respawn and the given cause. For
 * "Zombie" it also sends a lost fight event. It then saves, increments the death statistic, saves
 * global statistics and loads the GameOver scene. The constructor subscribes, so building the
 * instance is enough.
 */
using System.Collections.Generic;
using Acme.Analytics;
using LoadLevelManager;
using Statistics.Signals;
using Survival.Components;
using Zenject;
using Survival.Signals;

namespace Survival.Controllers
{
	public class DeathController
	{
		private readonly LevelManager _levelManager;
		private readonly Die _die;
		private readonly AnalyticsManager _analytics;
		private readonly SaveGameManager _save;
		private readonly Statistics.StatisticsManager _statisticsManager;
		private readonly Quests.QuestManager _questManager;
		private readonly StatisticsInc _statisticsInc;

		public DeathController(LevelManager levelManager, Die die, AnalyticsManager analytics,
			SaveGameManager save, Statistics.StatisticsManager statisticsManager, Quests.QuestManager questManager,
			StatisticsInc statisticsInc)
		{
			_levelManager = levelManager;
			_die = die;
			_analytics = analytics;
			_save = save;
			_statisticsManager = statisticsManager;
			_questManager = questManager;
			_statisticsInc = statisticsInc;

			_die.Listen(OnDie);
		}

		private void OnDie(string kind)
		{
			
			_analytics.Event("game.session.die", new Dictionary<string, object>
			{
				{"reason", kind}
			});
			
			var player = _save.GetPlayer();
			player.IsDie = true;
			player.RespawnType = RespawnType.None;
			player.Death = kind;
			if (player.Death == "Zombie")
			{
				_analytics.Event("fight.end", new Dictionary<string, object>
				{
					{"result", "lose"}
				});
			}
			// Saving comes before the scene load, so the death state is already stored when
			// GameOver starts.
			_save.Save();
			
			_statisticsInc.Fire("player.death");
			_statisticsManager.SaveGlobal();
			_levelManager.LoadScene("GameOver");
		}
	}
}
