using System.Linq;
using Construct;
using Construct.Model;
using Containers;
using Survival.Components;
using Survival.Controllers;
using Survival.Models;
using Survival.Views.Panels;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>G11 building (the Build activity, its preview, the builder's save, the axe) and G12 stations.</summary>
    public class BuildingTests
    {
        private DiContainer _c;

        private DiContainer Start(bool fresh = true)
        {
            if (fresh) Engine.Fresh();
            Host.Scenes.Register();
            SceneManager.LoadScene("Game");
            EngineLoop.Step(5);
            return _c = Object.FindObjectOfType<SceneContext>().Container;
        }

        private T Get<T>() => _c.Resolve<T>();

        private IStorage Backpack => _c.ResolveId<IStorage>("backpack");

        private IStorage Belt => _c.ResolveId<IStorage>("belt");

        private int Count(string uid) => Backpack.Cells.Concat(Belt.Cells).Where(c => c.Contains(uid)).Sum(c => c.Quantity);

        private ConstructionInstance[] Built(string element) =>
            Object.FindObjectsOfType<ConstructionInstance>().Where(i => i.Element == element).ToArray();

        /// <summary>Puts the item in the belt's first cell and taps that cell.</summary>
        private void Hold(string uid, int amount = 1)
        {
            Belt.Cells[0].Set(Get<Items>().Get(uid), amount, 0);
            Object.FindObjectOfType<UIHudBeltPanel>().GetComponentInChildren<Survival.Widgets.UIDragContainerDisplay>().Cells[0].OnPointerClick(null);
            EngineLoop.Step(2);
        }

        /// <summary>The player stands with the eyes at the eye and turns to look at the point.</summary>
        private static void Look(Vector3 eye, Vector3 at)
        {
            var player = Object.FindObjectOfType<Survival.Views.Movement>();
            var d = at - eye;
            player.SetPosition(eye);
            player.Yaw(0f, 0f);
            player.Yaw(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 360f);
            player.Pitch(0f, 0f);
            player.Pitch(Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, 90f);
            EngineLoop.Step(2);
        }

        /// <summary>Presses and lets go of the HUD's action button.</summary>
        private static void Action(int frames = 2)
        {
            var button = Object.FindObjectOfType<Survival.Views.UIView.UIHudControlsPanel>().transform.Find("actionButton").GetComponent<UIAudioButton>();
            button.OnPointerDown(new PointerEventData(EventSystem.current));
            EngineLoop.Step(frames);
            button.OnPointerUp(new PointerEventData(EventSystem.current));
            EngineLoop.Step(frames);
        }

        private string PreviewMaterial =>
            Object.FindObjectOfType<Survival.Widgets.BuilderPreview>().GetComponentInChildren<MeshRenderer>().material.name;

        private readonly Xunit.Abstractions.ITestOutputHelper _out;
        public BuildingTests(Xunit.Abstractions.ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Debug1()
        {
            Start();
            _out.WriteLine("raft " + Built("ThatchFoundation").Length + " all " + Object.FindObjectsOfType<ConstructionInstance>().Length);
            Hold("ThatchFoundation", 2);
            _out.WriteLine("selected " + Get<Containers.Controllers.StackContainer>().Selected()?.Thing?.Uid.Uid);
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, 0f, 1f));
            var b = Get<Survival.Activities.Build>();
            _out.WriteLine("selected2 " + Get<Containers.Controllers.StackContainer>().Selected()?.Thing?.Uid.Uid + " plane " + Get<HorizontalPlane>().Cast(Camera.main.transform.position, Camera.main.transform.rotation, out var pp) + pp);
            _out.WriteLine("fwd " + Camera.main.transform.forward + " q " + Quaternion.LookRotation(new Vector3(1,-1.6f,0)) * Vector3.forward + " parent " + Camera.main.transform.parent?.name);
            _out.WriteLine("cam " + Camera.main.transform.position + " actual " + b.IsActual(Survival.Windows.ScreenState.Default) + " check " + b.Check());
            var p = Object.FindObjectsOfType<Survival.Widgets.BuilderPreview>(true).FirstOrDefault();
            _out.WriteLine("preview " + p.gameObject.activeSelf + " children " + p.transform.childCount);
            foreach (var e in EngineLoop.Exceptions.Take(5)) _out.WriteLine(e.ToString().Split('\n')[0]);
        }

        [Fact]
        public void A_foundation_placed_beside_the_raft_is_built_saved_and_comes_back()
        {
            Start();
            Hold("ThatchFoundation", 2);
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, 0f, 1f));
            Assert.Equal("right", PreviewMaterial);

            Action();

            var built = Assert.Single(Built("ThatchFoundation").Where(i => i.transform.position == new Vector3(3f, 0f, 1f)));
            Assert.Equal(1, Count("ThatchFoundation"));
            Assert.Equal(10, Get<Acme.Cloud.DataService.Interfaces.IDataService>().GetObject<BuilderJson>("Builder.Data").Sections.Count);

            Start(fresh: false);
            Assert.Single(Built("ThatchFoundation").Where(i => i.Uid == built.Uid));
            Assert.Equal(10, Built("ThatchFoundation").Length);
        }
    }
}
