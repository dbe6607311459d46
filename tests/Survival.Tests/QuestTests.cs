using System.Linq;
using Containers.Controllers;
using Host;
using InteractableInterface;
using InteractableInterface.StandartView;
using Observer;
using Quests;
using Quests.Signals;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using Zenject;

namespace Survival.Tests
{
    /// <summary>Jobs G15 (quests and the tutorial) and G19 (descriptions) in the Game scene.</summary>
    public class QuestTests
    {
        private const int QuestDelay = 125; // the tutorial awakes its next quest 4 s after the last one
        private DiContainer _game;
        private readonly ITestOutputHelper _out;

        public QuestTests(ITestOutputHelper output)
        {
            _out = output;
            Engine.Fresh();
            Scenes.Register();
            Load();
        }

        private void Load()
        {
            SceneManager.LoadScene("Game");
            EngineLoop.Step(2);
            _game = Object.FindObjectOfType<SceneContext>().Container;
        }

        private T Get<T>() => _game.Resolve<T>();

        private string Started => string.Join(" ", Get<QuestManager>().Started.Select(q => $"{q.Uid}:{q.State}"));

        [Fact]
        public void Explore()
        {
            _out.WriteLine("started: " + Started);
            Get<TutorialStepDone>().Fire("Look");
            EngineLoop.Step(QuestDelay);
            _out.WriteLine("started: " + Started);
            var wood = Get<StackContainer>().Count(new ThingType("Wood"));
            Get<StatisticsAdd>().Fire("resource.collected.all", 1);
            Get<ContainersFactory>().Cell(new Containers.Models.Storage.Settings { Uid = "Belt", Size = 5 }).Put(1, new ThingType("Hook"), 1);
            EngineLoop.Step(2);
            _out.WriteLine("started: " + Started + " wood " + wood + "->" + Get<StackContainer>().Count(new ThingType("Wood")));
            EngineLoop.Step(QuestDelay);
            _out.WriteLine("started: " + Started);
            var select = Get<ObserverManager>().GetObserver<Select>("ComponentSelect").Value;
            _out.WriteLine($"select: {select.Path}/{select.ComponentUid}");
            foreach (var c in Object.FindObjectsOfType<InteractableComponentBelt>())
                _out.WriteLine($"belt: {c.Path}/{c.ComponentUid} {c.IsSelected}");
            foreach (var c in Object.FindObjectsOfType<InteractableWindow>())
                _out.WriteLine($"window: {c.WindowUid} {c.IsActive}");
            var view = Object.FindObjectOfType<InteractableInterface.View.InteractableView>();
            _out.WriteLine($"view {view != null} active {view?.isActiveAndEnabled} parent {view?.transform.parent} children {view?.transform.childCount}");
            var sm = Get<InteractableTutorial.InteractableTutorialStepManager>();
            foreach (var f in sm.GetType().GetFields(System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance)) _out.WriteLine($"sm.{f.Name} = {f.GetValue(sm)}");
            var im = Get<InteractableManager>();
            var F = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance;
            var root = (InteractableInterface.Models.WindowData)im.GetType().GetField("_windows", F).GetValue(im);
            foreach (var w in new[]{"Hud","Interface"}) {
              var wd = root.GetWindow(w);
              var sel = (System.Collections.Generic.List<string>)wd.GetType().GetField("_componentsSelectedUid", F).GetValue(wd);
              var comps = (System.Collections.Generic.List<InteractableInterface.Models.ComponentData>)wd.GetType().GetField("_components", F).GetValue(wd);
              _out.WriteLine($"{w}: sel [{string.Join(",", sel)}] comps [{string.Join(",", comps.Select(c => c.IComponent.ComponentUid + (c.Transform.gameObject.activeInHierarchy ? "+" : "-")))}]");
            }
            _out.WriteLine("opened: " + string.Join(",", (System.Collections.Generic.List<string>)im.GetType().GetField("_windowsOpened", F).GetValue(im)));
            var hook = Object.FindObjectsOfType<InteractableComponentBelt>().Single(c => c.ComponentUid == "Hook");
            hook.OnPointerClick(null);
            EngineLoop.Step(2);
            select = Get<ObserverManager>().GetObserver<Select>("ComponentSelect").Value;
            _out.WriteLine($"after press select: {select.Path}/{select.ComponentUid} {hook.IsSelected}");
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
