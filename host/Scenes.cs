using System;
using System.Linq;
using Acme.Gui;
using Installers;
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
            EngineLoop.RegisterScene(Loading, () => Context());
            EngineLoop.RegisterScene("Game", Game);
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
            Context(new[] { typeof(SurvivalInstaller) },
                Asset<GameDataInstaller>());
        }

        /// <summary>The UI roots: the window layer, the interface layer, the event system and the main camera.</summary>
        private static void Hud()
        {
            new GameObject("UIHudController", typeof(Canvas), typeof(UIHudController));
            new GameObject("UIHudInterface", typeof(Canvas), typeof(UIHudInterface));
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Main Camera", typeof(Camera), typeof(Animator)).tag = "MainCamera";
        }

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

        /// <summary>A settings asset from Resources, or a blank one when the asset holds no data.</summary>
        private static T Asset<T>() where T : ScriptableObject =>
            Resources.Load<T>(typeof(T).Name) ?? ScriptableObject.CreateInstance<T>();
    }
}
