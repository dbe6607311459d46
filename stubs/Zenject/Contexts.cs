// Stand-in for Zenject (SceneContext, ProjectContext): runs installers, injects the scene, then drives
// IInitializable, ITickable, ILateTickable, IDisposable and ILateDisposable through EngineLoop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>A container with its installers: installs, injects, then drives IInitializable, ITickable,
    /// ILateTickable, IDisposable and ILateDisposable through EngineLoop.</summary>
    public abstract class Context : MonoBehaviour
    {
        public List<MonoInstaller> Installers { get; set; } = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers { get; set; } = new List<ScriptableObjectInstaller>();

        public DiContainer Container { get; private set; }

        private List<IInitializable> _initializables;
        private List<ITickable> _tickables;
        private List<ILateTickable> _lateTickables;
        private List<IDisposable> _disposables;
        private List<ILateDisposable> _lateDisposables;

        /// <summary>Runs the ScriptableObjectInstallers then the MonoInstallers, injects the bound instances and
        /// the given behaviours, resolves NonLazy bindings and the bound initializables, tickables and disposables.</summary>
        protected void Install(DiContainer parent, List<MonoBehaviour> behaviours)
        {
            Container = new DiContainer(parent);
            foreach (var installer in ScriptableObjectInstallers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }

            Container.InjectBoundInstances();
            foreach (var behaviour in behaviours)
                if (behaviour != this) Container.InjectOnce(behaviour);
            Container.ResolveNonLazy();

            _initializables = Container.ResolveAll<IInitializable>().OrderBy(Container.InitializableOrder).ToList();
            _tickables = Container.ResolveAll<ITickable>();
            _lateTickables = Container.ResolveAll<ILateTickable>();
            _disposables = Container.ResolveAll<IDisposable>();
            _lateDisposables = Container.ResolveAll<ILateDisposable>();
            EngineLoop.OnUpdate += Tick;
            EngineLoop.OnLateUpdate += LateTick;
        }

        protected void Initialize()
        {
            foreach (var initializable in _initializables)
            {
                try
                {
                    initializable.Initialize();
                }
                catch (Exception e)
                {
                    // Zenject stops initializing at the first error; Unity logs it and the scene goes on.
                    EngineLoop.Report(new ZenjectException($"Error while initializing '{InjectContext.Name(initializable.GetType())}': {e.Message}", e));
                    return;
                }
            }
        }

        private void Tick()
        {
            foreach (var tickable in _tickables) tickable.Tick();
        }

        private void LateTick()
        {
            foreach (var tickable in _lateTickables) tickable.LateTick();
        }

        protected void Dispose()
        {
            EngineLoop.OnUpdate -= Tick;
            EngineLoop.OnLateUpdate -= LateTick;
            // Disposed in the reverse order of their binding; an error is logged and the others go on, as in Zenject.
            foreach (var disposable in Enumerable.Reverse(_disposables))
                Guard(disposable.Dispose, disposable);
            foreach (var disposable in Enumerable.Reverse(_lateDisposables))
                Guard(disposable.LateDispose, disposable);
        }

        private static void Guard(Action call, object target)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                EngineLoop.Report(new ZenjectException($"Error while disposing '{InjectContext.Name(target.GetType())}': {e.Message}", e));
            }
        }
    }

    /// <summary>
    /// Created by a scene builder (new GameObject + AddComponent&lt;SceneContext&gt;, then Installers and
    /// ScriptableObjectInstallers set). Its Awake runs before every other one of the scene and installs the scene
    /// under the project's container. Initialize is called once the scene's Awake and OnEnable calls are over
    /// (Zenject does it in Start), before the first frame; Dispose then LateDispose when the scene ends.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        private void Awake()
        {
            var behaviours = SceneManager.GetActiveScene().GetRootGameObjects()
                .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
            Install(ProjectContext.Instance != null ? ProjectContext.Instance.Container : null, behaviours);
            SceneManager.sceneLoaded += OnLoaded;
            EngineLoop.SceneEnding += OnEnding;
        }

        private void OnLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnLoaded;
            Initialize();
        }

        private void OnEnding(string scene)
        {
            SceneManager.sceneLoaded -= OnLoaded;
            EngineLoop.SceneEnding -= OnEnding;
            Dispose();
        }
    }

    /// <summary>The container every scene's container falls back on; it lives across scenes. Created once by the
    /// host, inactive, with its Installers set, then activated.</summary>
    public class ProjectContext : Context
    {
        public static ProjectContext Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Install(null, GetComponentsInChildren<MonoBehaviour>(true).ToList());
            Initialize();
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
            Dispose();
        }
    }
}
