/*
 * Tracks player experience and level on the HUD status bar. Awards arrive through a signal
 * subscribed in the constructor, so they are counted even though Attach and Listen do nothing. The
 * values live in the saved player data. The CurrentExpirience setter levels the player up and
 * carries the excess over whenever the current level's threshold is reached.
 */
using Acme.Gui.Interfaces;
using Survival.Signals;
using Survival.Views.Panels;
using Things.Models;
using UnityEngine;
using Zenject;
using Save.Models;
using Acme.Analytics;
using System.Collections.Generic;

namespace Survival.Windows.Panels
{
    public partial class ExpirienceManager : IHud, IInitializable, IPanel
    {
		private readonly UIHudStatusBar _view;
		private readonly AddExpirience _addExpirience;
		private readonly PlayerLevels _levels;
		private readonly Survival.Controllers.PlayerManager _playerManager;
		private readonly AnalyticsManager _analytics;

		public string Uid => "Expirience";
		private PlayerJson	Player => _playerManager.GetPlayerJson();
		/// <summary>
		/// The threshold and the reward come from the entry at the player's stored level, which
		/// Initialize clamps to the last index.
		/// </summary>
		private float ExpirienceForLevel => _levels.Levels[Player.Level].Expirience;
		private int CraftPointsForLevel => _levels.Levels[Player.Level].CraftPoints;
		private float CurrentExpirience
		{
			get
			{
				return Player.CurrentExpirience;
			}
			set
			{
				Player.CurrentExpirience = value;
				// Example with a threshold of 100: at 90, adding 30 gives 120. The player levels
				// up, experience resets to 0, and the overflow of 20 is added back, which may
				// level the player again. The int cast drops any fraction.
				if (_levelMax > _level && CurrentExpirience >= ExpirienceForLevel)
				{
					var overflow = CurrentExpirience - ExpirienceForLevel;
					UpLevel();
					AddExp((int)overflow);
				}
			}
		}
		private	int						_levelMax	=> _levels.Levels.Length;
		/// <summary>
		/// The displayed level is one-based and capped at the number of levels. The setter's
		/// _levelMax &gt; _level test therefore allows a level-up only while Level is below the
		/// last index.
		/// </summary>
		private int						_level		=> Mathf.Min(Player.Level + 1, _levelMax);

        public ExpirienceManager(UIHudStatusBar view, AddExpirience addExpirience, PlayerLevels levels, Survival.Controllers.PlayerManager playerManager, AnalyticsManager analytics)
        {
            _view = view;
			_addExpirience = addExpirience;
			_levels = levels;
			_playerManager = playerManager;
			_analytics = analytics;
			_addExpirience.Listen(AddExpirience);
		}
        public void Attach(Transform parent)
        {
		}
        public void Detach()
        {
		}
        public void Listen()
        {
		}
        public void Unlisten()
        {
		}

		private void Show(int amount)
		{
			// A positive or zero amount shows as "+ 5", and a negative one as "-5".
			_view.ShowExpirience(amount >= 0 ? $"+ {amount}" : $"{amount}");
		}
		private void AddExpirience(int amount)
		{
			Show(amount);
			AddExp(amount);
		}
		private void AddExp(int amount)
		{
			CurrentExpirience += amount;
			_view.SetProgress(CurrentExpirience / ExpirienceForLevel);
		}
		private void UpLevel()
		{
			if (Player.Level >= _levels.Levels.Length - 1)
			{
				return;
			}

			Player.Level += 1;
			// Level is raised first, so the craft points come from the new level's entry.
			Player.Points += CraftPointsForLevel;
			CurrentExpirience = 0f;

			var level = _level;
			_view.SetLevel(level);

			_analytics.Event("player.level.up", new Dictionary<string, object>
			{
				{ "Level", level.ToString() }
			});
		}

		public void Initialize()
		{
			if (Player.Level >= _levels.Levels.Length - 1)
			{
				Player.Level = _levels.Levels.Length - 1;
			}

			_view.SetLevel(_level);
			_view.SetProgress(CurrentExpirience / ExpirienceForLevel);
		}
    }
}
