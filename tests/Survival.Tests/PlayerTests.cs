using System.Linq;
using Acme.Advertising.Enums;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Controllers;
using Acme.Joys;
using Acme.Localization.Controllers;
using Containers.Controllers;
using Observer;
using Other;
using Other.Enums;
using Save.Models;
using Setting.Models;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIView;
using Survival.Widgets.UI.Button;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>The player's systems in the Game scene: statuses, eating, death, experience, day and night, moving,
    /// the pause window's settings and the exit.</summary>
    public class PlayerTests
    {
        private static DiContainer Game(bool fresh = true)
        {
            if (fresh) Engine.Fresh();
            else EngineLoop.Reset();
            Host.Scenes.Register();
            SceneManager.LoadScene("Game");
            EngineLoop.Step(2);
            return Object.FindObjectOfType<SceneContext>().Container;
        }

        private static void Click(Component view, string button) =>
            view.GetComponentsInChildren<UISimpleButton>(true).First(b => b.name == button).OnPointerClick(null);

        [Fact]
        public void EatingAndDrinkingRaiseTheStatusesAndUseUpOrReplaceTheItem()
        {
            var game = Game();
            var status = game.Resolve<PlayerStatus>();
            var items = game.Resolve<StackContainer>();
            var consumator = game.Resolve<Consumator>();
            status.Health.SetValue(90);
            status.Hunger.SetValue(50);
            status.Thirst.SetValue(50);
            items.Put(new ThingType("FishFried"), 1);
            items.Put(new ThingType("FreshWater"), 1);

            consumator.Consume(game.Resolve<Items>().Get("FishFried"));
            consumator.Consume(game.Resolve<Items>().Get("FreshWater"));

            Assert.Equal(95, status.Health.Value);
            Assert.Equal(80, status.Hunger.Value);
            Assert.Equal(75, status.Thirst.Value);
            Assert.Equal(0, items.Count(new ThingType("FishFried")));
            Assert.Equal(0, items.Count(new ThingType("FreshWater")));
            Assert.Equal(1, items.Count(new ThingType("Cup")));
        }
    }
}
