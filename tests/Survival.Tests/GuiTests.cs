/*
 * Builds a minimal scene the way the game's scenes are built: root objects first, then a
 * SceneContext with GuiTestInstaller. It checks the Acme.Gui window flow: transitions open windows
 * through OpenSignal, OnBack closes the top window, a popup opens over a window that stays shown,
 * and a panel is attached into a window's view while that window shows. GuiScene.Start registers
 * and loads the scene. The installer binds the framework singletons and each view through a
 * controller or interface factory. The small window classes below wrap the game's views and record
 * their Listen calls in public fields the asserts read. Every test ends by checking that
 * EngineLoop.Exceptions is empty, so errors thrown inside frames fail the test.
 */
using System;
using System.Collections.Generic;
using Acme.Gui;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Helpers;
using Survival.GameOver;
using Survival.Map;
using Survival.Views;
using Survival.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>
    /// The window framework in a scene composed as the game's installers compose it (UIHudController and
    /// UIHudInterface in the scene, PrefabsFactory, NavigationStack, WindowsController, OnBack, views bound through
    /// UiControllerFactory/UiInterfaceFactory, the entry window through CodePoint), with the game's HudPanelView,
    /// PanelWindowManager, MapView and StatisticsWindowView under small test windows.
    /// </summary>
    public class GuiTests
    {
        [Fact]
        public void TransitionOpensItsWindowAndBackShowsTheWindowBelowAgain()
        {
            // At start only the entry window is open. Its view is shown, the bar listens, and the
            // bar's view sits under the HUD view.
            var scene = GuiScene.Start();
            var hudView = scene.Resolve<HudPanelView>();
            var bar = scene.Resolve<HudBar>();
            Assert.True(hudView.gameObject.activeSelf);
            Assert.True(bar.Listening);
            Assert.Same(hudView.transform, scene.Resolve<HudBarView>().transform.parent);
            Assert.Equal(1, scene.Windows.OpenWindows());

            // Opening the map hides the HUD view and unlistens its bar; the map window has
            // listened once.
            scene.Resolve<HudWindow.Transitions>().Map.Fire();
            var map = scene.Resolve<MapWindow>();
            Assert.True(scene.Resolve<MapView>().gameObject.activeSelf);
            Assert.Equal(1, map.Listens);
            Assert.False(hudView.gameObject.activeSelf);
            Assert.False(bar.Listening);

            // Statistics opens over the map, hiding the map view, with three windows now open.
            scene.Resolve<MapWindow.Transitions>().Statistics.Fire();
            var statistics = scene.Resolve<StatisticsWindowView>();
            Assert.True(statistics.gameObject.activeSelf);
            Assert.False(scene.Resolve<MapView>().gameObject.activeSelf);
            Assert.Equal(3, scene.Windows.OpenWindows());

            // The statistics view's Next button goes back (OnBack): its view hides once its animation is over.
            Next(statistics).onClick.Invoke();
            // Twenty frames for the hide animation. The map shows again and listens a second time,
            // so a window listens anew each time it is uncovered.
            EngineLoop.Step(20);
            Assert.False(statistics.gameObject.activeSelf);
            Assert.True(scene.Resolve<MapView>().gameObject.activeSelf);
            Assert.Equal(2, map.Listens);
            Assert.Equal(2, scene.Windows.OpenWindows());

            // Back closes the map: the HUD view shows again, its bar listens, and one window
            // remains.
            scene.Back.Fire();
            Assert.True(hudView.gameObject.activeSelf);
            Assert.True(bar.Listening);
            Assert.Equal(1, scene.Windows.OpenWindows());

            // The entry window stays.
            scene.Back.Fire();
            Assert.True(hudView.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PopupOpensOverTheCurrentWindowWhichStaysOpen()
        {
            var scene = GuiScene.Start();
            var hudView = scene.Resolve<HudPanelView>();
            var bar = scene.Resolve<HudBar>();

            // A popup shows over the HUD: its view stays visible, the bar keeps listening, and two
            // windows count as open.
            scene.Resolve<HudWindow.Transitions>().Notice.Fire("Storm ahead");
            var notice = scene.Resolve<NoticeView>();
            Assert.True(notice.gameObject.activeSelf);
            Assert.Equal("Storm ahead", notice.Text.text);
            Assert.True(hudView.gameObject.activeSelf);
            Assert.True(bar.Listening);
            Assert.Equal(2, scene.Windows.OpenWindows());

            // The player taps OK in a later frame.
            EngineLoop.Step(1);
            // OK fires OnBack and the popup hides. Listens is still 1, so the window under a popup
            // is not listened again when the popup closes.
            notice.Ok.onClick.Invoke();
            Assert.False(notice.gameObject.activeSelf);
            Assert.True(hudView.gameObject.activeSelf);
            Assert.Equal(1, bar.Listens);
            Assert.Equal(1, scene.Windows.OpenWindows());

            // A second time: the popup listens anew, its button was unlistened on close.
            scene.Resolve<HudWindow.Transitions>().Notice.Fire("Shark");
            EngineLoop.Step(1);
            notice.Ok.onClick.Invoke();
            Assert.False(notice.gameObject.activeSelf);
            Assert.Equal(1, scene.Windows.OpenWindows());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PanelAttachesIntoTheWindowViewAndDetaches()
        {
            var scene = GuiScene.Start();
            // Before the map opens, the side panel's view sits inactive under UIHudInterface.
            var side = scene.Resolve<MapSide>();
            var sideView = scene.Resolve<MapSideView>();
            var hudInterface = UnityEngine.Object.FindObjectOfType<UIHudInterface>().transform;
            Assert.Same(hudInterface, sideView.transform.parent);
            Assert.False(sideView.gameObject.activeSelf);

            // Opening the map moves the side view into MapView, activates it and starts the panel
            // listening.
            scene.Resolve<HudWindow.Transitions>().Map.Fire();
            Assert.Same(scene.Resolve<MapView>().transform, sideView.transform.parent);
            Assert.True(sideView.gameObject.activeSelf);
            Assert.True(side.Listening);

            // Back reverses each step: the view returns under UIHudInterface, inactive, and the
            // panel stops listening.
            scene.Back.Fire();
            Assert.False(sideView.gameObject.activeSelf);
            Assert.Same(hudInterface, sideView.transform.parent);
            Assert.False(side.Listening);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Reads the private _next field. If no such field exists, GetField returns null and
        /// GetValue throws.
        /// </summary>
        private static Button Next(StatisticsWindowView view) =>
            (Button)typeof(StatisticsWindowView).GetField("_next", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
    }

    /// <summary>A test scene built as the host builds the game's scenes: root objects, then a SceneContext.</summary>
    internal class GuiScene
    {
        /// <summary>
        /// Container of the loaded scene's SceneContext, resolved against on every call.
        /// </summary>
        private readonly DiContainer _container;

        private GuiScene(DiContainer container)
        {
            _container = container;
        }

        public WindowsController Windows => Resolve<WindowsController>();

        public OnBack Back => Resolve<OnBack>();

        public T Resolve<T>() => _container.Resolve<T>();

        /// <summary>
        /// Fresh engine data, then a builder that creates HudController and HudInterface before the
        /// SceneContext. The installer binds both FromComponentInHierarchy, so they must already be
        /// in the scene.
        /// </summary>
        public static GuiScene Start()
        {
            Engine.Fresh();
            EngineLoop.RegisterScene("GuiTest", () =>
            {
                new GameObject("HudController").AddComponent<UIHudController>();
                new GameObject("HudInterface").AddComponent<UIHudInterface>();
                var installer = new GameObject("Installers").AddComponent<GuiTestInstaller>();
                var context = new GameObject("SceneContext").AddComponent<SceneContext>();
                context.Installers = new List<MonoInstaller> { installer };
            });
            SceneManager.LoadScene("GuiTest");
            // Two frames for the context to install and the entry window to open.
            EngineLoop.Step(2);
            return new GuiScene(UnityEngine.Object.FindObjectOfType<SceneContext>().Container);
        }
    }

    /// <summary>Binds Acme.Gui as MapInstaller/GameOverInstaller do and the views as PrefabsInstaller does.</summary>
    public class GuiTestInstaller : MonoInstaller
    {
        [SerializeField] private HudPanelView _hud;
        [SerializeField] private MapView _map;
        [SerializeField] private StatisticsWindowView _statistics;
        [SerializeField] private NoticeView _notice;
        [SerializeField] private HudBarView _bar;
        [SerializeField] private MapSideView _side;

        /// <summary>
        /// Bindings run in this order: the signal bus and OnBack, the framework singletons, the
        /// views, the window managers and their Transitions, then the entry point.
        /// </summary>
        public override void InstallBindings()
        {
            Container.Bind<SignalManager>().AsSingle();
            Container.DeclareSignal<OnBack>();

            Container.Bind<UIHudController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
            Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();

            BindControllWindow(_hud);
            BindInterfaceWindow(_map);
            BindControllWindow(_statistics);
            BindInterfaceWindow(_notice);
            BindInterfaceWindow(_bar);
            BindInterfaceWindow(_side);

            Container.BindInterfacesAndSelfTo<HudBar>().AsSingle();
            Container.BindInterfacesAndSelfTo<MapSide>().AsSingle();
            Container.BindInterfacesAndSelfTo<HudWindow>().AsSingle();
            Container.BindInterfacesAndSelfTo<HudWindow.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<MapWindow>().AsSingle();
            Container.BindInterfacesAndSelfTo<MapWindow.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<StatisticsWindow>().AsSingle();
            Container.BindInterfacesAndSelfTo<NoticeWindow>().AsSingle();

            // HudWindow is bound as IWindowManager only when injected into CodePoint<HudWindow>.
            // NonLazy makes Zenject create that CodePoint when the container is built, which opens
            // the entry window without anything resolving it.
            Container.Bind<IWindowManager>().To<HudWindow>().WhenInjectedInto<CodePoint<HudWindow>>();
            Container.BindInterfacesAndSelfTo<CodePoint<HudWindow>>().AsSingle().NonLazy();
        }

        /// <summary>
        /// The prefab is deactivated, then handed only to UiControllerFactory&lt;T&gt;. Every other
        /// request for T gets the single instance that factory makes.
        /// </summary>
        private void BindControllWindow<T>(T prefab) where T : MonoBehaviour
        {
            prefab.gameObject.SetActive(false);
            Container.Bind<T>().FromMethod(x => prefab).WhenInjectedInto<UiControllerFactory<T>>();
            Container.Bind<T>().FromFactory<UiControllerFactory<T>>().AsSingle();
        }

        /// <summary>
        /// Same as BindControllWindow, but through UiInterfaceFactory&lt;T&gt;; the tests bind the
        /// map, notice, bar and side views this way.
        /// </summary>
        private void BindInterfaceWindow<T>(T prefab) where T : MonoBehaviour
        {
            prefab.gameObject.SetActive(false);
            Container.Bind<T>().FromMethod(x => prefab).WhenInjectedInto<UiInterfaceFactory<T>>();
            Container.Bind<T>().FromFactory<UiInterfaceFactory<T>>().AsSingle();
        }
    }

    /// <summary>The entry window: the game's HudPanelView holding every IHud panel (as HudPanelManager).</summary>
    public class HudWindow : PanelWindowManager<IHud>
    {
        private readonly HudPanelView _view;

        /// <summary>
        /// Zenject fills the list with every IHud binding; here that is HudBar, bound with
        /// BindInterfacesAndSelfTo.
        /// </summary>
        public HudWindow(HudPanelView view, List<IHud> panels) : base(view, panels)
        {
            _view = view;
        }

        /// <summary>
        /// Gives the HUD view a do-nothing handler, then runs the base Listen.
        /// </summary>
        public override void Listen()
        {
            _view.Listen(() => { });
            base.Listen();
        }

        /// <summary>
        /// Each OpenSignal comes from WindowsController.Window, and firing it opens that window;
        /// Notice carries the popup's text.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<MapWindow> Map;
            public readonly OpenSignal<NoticeWindow, string> Notice;

            public Transitions(WindowsController window)
            {
                Map = window.Window<MapWindow>();
                Notice = window.Window<NoticeWindow, string>();
            }
        }
    }

    /// <summary>A window over the game's MapView that attaches a side panel into it while it shows (as MapManager).</summary>
    public class MapWindow : AbstractWindowManager
    {
        private readonly MapView _view;
        private readonly MapSide _side;
        public int Listens;

        public MapWindow(MapView view, MapSide side) : base(view)
        {
            _view = view;
            _side = side;
        }

        /// <summary>
        /// The side panel is attached before the base Show and detached after the base Hide has
        /// been started with its callback.
        /// </summary>
        public override void Show()
        {
            _view.Attach(_side);
            base.Show();
        }

        public override void Hide(Action onComplete)
        {
            base.Hide(onComplete);
            _view.Detach(_side);
        }

        /// <summary>
        /// Does not call the base Listen. It counts its calls in Listens, which the transition test
        /// expects to reach 2 after statistics closes.
        /// </summary>
        public override void Listen()
        {
            Listens++;
            _view.Listen(() => { });
            _side.Listen();
        }

        /// <summary>
        /// The side panel is unlistened before the base Unlisten runs.
        /// </summary>
        public override void Unlisten()
        {
            _side.Unlisten();
            base.Unlisten();
        }

        public class Transitions
        {
            public readonly OpenSignal<StatisticsWindow> Statistics;

            public Transitions(WindowsController window)
            {
                Statistics = window.Window<StatisticsWindow>();
            }
        }
    }

    /// <summary>A window over the game's StatisticsWindowView whose Next button goes back.</summary>
    public class StatisticsWindow : AbstractWindowManager
    {
        private readonly StatisticsWindowView _view;
        private readonly OnBack _onBack;

        public StatisticsWindow(StatisticsWindowView view, OnBack onBack) : base(view)
        {
            _view = view;
            _onBack = onBack;
        }

        /// <summary>
        /// The view's Next handler is OnBack.Fire, so Next closes this window like Back does.
        /// </summary>
        public override void Listen()
        {
            _view.Listen(_onBack.Fire);
        }
    }

    /// <summary>A popup opened with its text; OK goes back.</summary>
    public class NoticeWindow : AbstractWindowManager, IOpen<string>, IPopUp
    {
        private readonly NoticeView _view;
        private readonly OnBack _onBack;

        public NoticeWindow(NoticeView view, OnBack onBack) : base(view)
        {
            _view = view;
            _onBack = onBack;
        }

        /// <summary>
        /// IOpen&lt;string&gt; takes the value given to the OpenSignal, here the text Notice.Fire
        /// passes.
        /// </summary>
        public void Open(string value)
        {
            _view.Text.text = value;
        }

        /// <summary>
        /// Each Listen adds a click handler to OK; NoticeView.Unlisten removes them all, so
        /// reopening does not stack handlers.
        /// </summary>
        public override void Listen()
        {
            _view.Ok.ListenClick(_onBack.Fire);
        }
    }

    public class NoticeView : AbstractWindowPrefab
    {
        public Button Ok;
        public Text Text;

        public override void Unlisten()
        {
            Ok.UnlistenAll();
        }
    }

    /// <summary>A HUD panel (IHud) that counts its Listen calls.</summary>
    public class HudBar : IHud
    {
        /// <summary>
        /// Listening and Listens are public so the tests can see whether the HUD is listening and
        /// how often it has been listened.
        /// </summary>
        private readonly HudBarView _view;
        public bool Listening;
        public int Listens;

        public HudBar(HudBarView view)
        {
            _view = view;
        }

        public string Uid => "Bar";

        public void Attach(Transform parent) => _view.Attach(parent);

        public void Detach() => _view.Detach();

        /// <summary>
        /// Listening is set and Listens counted here; Unlisten clears only Listening, so the count
        /// survives a close.
        /// </summary>
        public void Listen()
        {
            Listening = true;
            Listens++;
        }

        public void Unlisten() => Listening = false;
    }

    public class HudBarView : AbstractPanel
    {
    }

    /// <summary>A panel of the map window.</summary>
    public class MapSide : IPanel
    {
        private readonly MapSideView _view;
        public bool Listening;

        public MapSide(MapSideView view)
        {
            _view = view;
        }

        public string Uid => "Side";

        public void Attach(Transform parent) => _view.Attach(parent);

        public void Detach() => _view.Detach();

        public void Listen() => Listening = true;

        /// <summary>
        /// Also unlistens the view, besides clearing the flag the panel test checks.
        /// </summary>
        public void Unlisten()
        {
            Listening = false;
            _view.Unlisten();
        }
    }

    public class MapSideView : AbstractPanel
    {
    }
}
