using System;
using System.Linq;
using Acme.Gui;
using Installers;
using InteractableDescription.Installer;
using InteractableInterface.Installer;
using InteractableTutorial.Installer;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Host
{
    /// <summary>What Unity's scene files hold: for each scene, the root objects that its installers and classes look
    /// up in the hierarchy, and a SceneContext with the scene's installers. The project's context (the installers
    /// every scene falls back on) is made once.</summary>
    public static class Scenes
    {
        public const string Loading = "Loading";

        public static void Register()
        {
            EngineLoop.RegisterScene(Loading, Splash);
            EngineLoop.RegisterScene("Map", Map);
            EngineLoop.RegisterScene("GameOver", GameOver);
            EngineLoop.RegisterScene("Game", Game);
            foreach (var island in new[] { "Otmel", "Container", "CityScene" })
                EngineLoop.RegisterScene(island, Island);
            if (ProjectContext.Instance == null) Project();
        }

        private static void Project()
        {
            var go = new GameObject("ProjectContext");
            go.SetActive(false);
            var context = go.AddComponent<ProjectContext>();
            var installers = new GameObject("Installers");
            installers.transform.SetParent(go.transform, false);
            context.Installers = new[] { typeof(ProjectInstaller), typeof(StatisticInstaller), typeof(AdvertiseInstaller) }
                .Select(t => (MonoInstaller)installers.AddComponent(t)).ToList();
            context.ScriptableObjectInstallers.Add(Asset<AdvertiseSettingsInstaller>());
            go.SetActive(true);
        }

        private static void Game()
        {
            Hud();
            Hands();
            Messages();
            Building();
            Player();
            Tutorial();
            Context(new[] { typeof(GameInstaller), typeof(SurvivalInstaller), typeof(InteractableInterfaceInstaller),
                    typeof(InteractableTutorialInstaller), typeof(DescriptionInstaller) },
                Asset<GameDataInstaller>(), Asset<SurvivalSettingsInstaller>(), Asset<DescriptionPrefabInstaller>(), Asset<PrefabsInstaller>(),
                Asset<LocalPushSettingsInstaller>("LocalPushSettings"), Asset<Other.UISupport.UIAtlases>());
        }

        /// <summary>The splash: its picture, caption and logo (children 0, 1, 2) under the view, over the player's data.</summary>
        private static void Splash()
        {
            var splash = new GameObject("SplashScreen", typeof(Canvas));
            foreach (var part in new[] { typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Image) })
                new GameObject(part.Name, part).transform.SetParent(splash.transform, false);
            splash.AddComponent<Survival.Views.SplashScreenView>();
            Context(new[] { typeof(GameInstaller) }, Asset<GameDataInstaller>());
        }

        /// <summary>The world map: the UI roots, the director of the camera's timelines, the area the joystick pans the
        /// camera in, the raycaster that turns taps on the markers into clicks, and the player of short sounds.</summary>
        private static void Map()
        {
            Hud();
            new GameObject("CameraDirector", typeof(UnityEngine.Playables.PlayableDirector));
            var pan = new GameObject("MapPanArea");
            pan.transform.localScale = new Vector3(400f, 50f, 400f);
            pan.AddComponent<Survival.Views.MapPanView>();
            new GameObject("UIWorldRaycaster", typeof(Survival.Map.UIWorldRaycasterView));
            new GameObject("AudioPlayer", typeof(AudioSource), typeof(Other.AudioPlayer));
            Context(new[] { typeof(MapInstaller) },
                Asset<SurvivalSettingsInstaller>(), Asset<GameDataInstaller>(),
                Asset<MapSettings>(), Asset<Survival.Map.TimelinesInstaller>(), Asset<LocalPushSettingsInstaller>("LocalPushSettings"),
                Asset<Other.UISupport.UIAtlases>());
        }

        /// <summary>The game over: the UI roots over the player's data.</summary>
        private static void GameOver()
        {
            Hud();
            Context(new[] { typeof(GameInstaller), typeof(GameOverInstaller) },
                Asset<GameDataInstaller>(), Asset<GameOverSettingsInstaller>(), Asset<Other.UISupport.UIAtlases>());
        }

        /// <summary>The UI roots: the window layer, the interface layer, the event system and the main camera.</summary>
        private static void Hud()
        {
            new GameObject("UIHudController", typeof(Canvas), typeof(UIHudController));
            new GameObject("UIHudInterface", typeof(Canvas), typeof(UIHudInterface));
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Main Camera", typeof(Camera), typeof(Animator)).tag = "MainCamera";
        }

        /// <summary>The player's arms under the camera (the tool drawer, the hand the hook leaves from, the tip of the
        /// fishing rod), the sea's surface the hook and the bobber land on, and the player of short sounds.</summary>
        private static void Hands()
        {
            var camera = Camera.main.transform;
            var arms = new GameObject("Arms", typeof(Survival.Drawers.ArmsDrawer));
            arms.transform.SetParent(camera, false);
            new GameObject("Hand", typeof(Survival.Components.Tags.HandTag)).transform.SetParent(arms.transform, false);
            new GameObject("RodTip", typeof(Survival.Components.Tags.FishingRodTag)).transform.SetParent(arms.transform, false);
            var sea = new GameObject("Sea", typeof(BoxCollider)) { tag = "Water", layer = LayerMask.NameToLayer("Water") };
            sea.transform.position = new Vector3(0f, -1.6f, 0f); // a swimmer rests below y 0, where the shark goes for one
            sea.GetComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);
            new GameObject("AudioPlayer", typeof(AudioSource), typeof(Other.AudioPlayer));
        }

        /// <summary>The player (Movement) standing on the raft, with the main camera as its first child; the level of
        /// the sea below which the player swims (the "Sea" stands in for the water one stands in up to the chest); the
        /// moon.</summary>
        private static void Player()
        {
            var player = new GameObject("Player", typeof(CharacterController)) { tag = "Player" };
            player.transform.position = new Vector3(1f, 1f, 1f);
            Camera.main.transform.SetParent(player.transform, false);
            player.AddComponent<Survival.Views.Movement>();
            new GameObject("Water", typeof(Other.WaterMove)).transform.position = new Vector3(0f, 0.6f, 0f);
            new GameObject("Moon", typeof(Light), typeof(Other.MoonLight));
        }

        /// <summary>The message lines over the HUD: event messages (EventsMessageView) and text messages (UITextMessage).</summary>
        private static void Messages()
        {
            var hud = UnityEngine.Object.FindObjectOfType<UIHudInterface>().transform;
            new GameObject("EventsMessage", typeof(CanvasGroup), typeof(Animator), typeof(UnityEngine.UI.Image),
                typeof(Survival.Views.EventsMessage.EventsMessageView)).transform.SetParent(hud, false);
            new GameObject("TextMessage", typeof(CanvasGroup),
                typeof(Survival.Views.TextMessage.UITextMessage)).transform.SetParent(hud, false);
        }

        /// <summary>The look of a construction where it would be built (BuilderPreview).</summary>
        private static void Building()
        {
            new GameObject("BuilderPreview", typeof(Survival.Widgets.BuilderPreview));
        }

        /// <summary>What the tutorial floats in: the crate of its first quest and the thatch of its eighth.</summary>
        private static void Tutorial()
        {
            var tutorial = new GameObject("TutorialScene").AddComponent<DefaultNamespace.Tutorial.TutorialScene>();
            Serialize(tutorial, "_tutorialBox", Resources.Load<GameObject>("TutorialBox"));
            Serialize(tutorial, "_tutorialThachGroup", Resources.Load<GameObject>("TutorialThatch"));
        }

        /// <summary>An island scene: the Game scene's roots and installers (the raft, with the boat back to it, is
        /// rebuilt from the save), with the island's own installer, its ground, the places its loot containers and
        /// enemies stand on and the exit.</summary>
        private static void Island()
        {
            Game();
            var ground = new GameObject("Ground", typeof(BoxCollider));
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.GetComponent<BoxCollider>().size = new Vector3(120f, 1f, 120f);
            var environment = new GameObject("Environment", typeof(DefaultNamespace.Survival.Islands.EnvironmentModel));
            Serialize(environment.GetComponent<DefaultNamespace.Survival.Islands.EnvironmentModel>(),
                "_placesForDropContainers", Places(environment.transform, "DropPlace", 6, 12f));
            Serialize(environment.GetComponent<DefaultNamespace.Survival.Islands.EnvironmentModel>(),
                "_placesForEnemy", Places(environment.transform, "EnemyPlace", 4, 25f));
            var exit = new GameObject("Exit", typeof(BoxCollider), typeof(ExitFromScene));
            exit.transform.position = new Vector3(0f, 0f, -45f);
            exit.GetComponent<BoxCollider>().isTrigger = true;
            var context = UnityEngine.Object.FindObjectOfType<SceneContext>();
            context.Installers.Add(context.gameObject.AddComponent<IslandInstaller>());
        }

        /// <summary>Places in a ring around the parent, at the given radius.</summary>
        private static Transform[] Places(Transform parent, string name, int count, float radius) =>
            Enumerable.Range(0, count).Select(i =>
            {
                var place = new GameObject(name + i).transform;
                place.SetParent(parent, false);
                var angle = 2f * Mathf.PI * i / count;
                place.localPosition = new Vector3(radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle));
                return place;
            }).ToArray();

        /// <summary>Sets a component's serialized field, as the scene file does for references to the scene's objects.</summary>
        private static void Serialize(Component component, string field, object value) =>
            component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
                                                System.Reflection.BindingFlags.Public).SetValue(component, value);

        /// <summary>A SceneContext with the given MonoInstallers (on one "Installers" object) and settings installers.</summary>
        private static SceneContext Context(Type[] installers = null, params ScriptableObjectInstaller[] settings)
        {
            var scene = new GameObject("Scene");
            var holder = new GameObject("Installers");
            holder.transform.SetParent(scene.transform, false);
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.Installers = (installers ?? Type.EmptyTypes).Select(t => (MonoInstaller)holder.AddComponent(t)).ToList();
            context.ScriptableObjectInstallers = settings.ToList();
            return context;
        }

        /// <summary>A settings asset from Resources (named after its type unless named), or a blank one when the asset
        /// holds no data.</summary>
        private static T Asset<T>(string name = null) where T : ScriptableObject =>
            Resources.Load<T>(name ?? typeof(T).Name) ?? ScriptableObject.CreateInstance<T>();
    }
}
