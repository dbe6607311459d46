// Stand-in for Zenject (SceneContext): runs a scene's installers, injects the scene, then drives
// IInitializable, ITickable, ILateTickable, IDisposable and ILateDisposable through EngineLoop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>
    /// Created by a scene builder (new GameObject + AddComponent&lt;SceneContext&gt;, then Installers and
    /// ScriptableObjectInstallers set). Its Awake runs before every other one of the scene: it makes the container,
    /// runs the ScriptableObjectInstallers then the MonoInstallers, injects the bound instances and every
    /// MonoBehaviour of the scene, resolves NonLazy bindings and every bound IInitializable, ITickable, ...
    /// Initialize is called once the scene's Awake and OnEnable calls are over (Zenject does it in Start),
    /// before the first frame; Tick and LateTick each frame; Dispose then LateDispose when the scene ends.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers { get; set; } = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers { get; set; } = new List<ScriptableObjectInstaller>();

        public DiContainer Container { get; private set; }

        private List<IInitializable> _initializables;
        private List<ITickable> _tickables;
        private List<ILateTickable> _lateTickables;
        private List<IDisposable> _disposables;
        private List<ILateDisposable> _lateDisposables;

        private void Awake()
        {
            Container = new DiContainer();
            var sceneBehaviours = SceneManager.GetActiveScene().GetRootGameObjects()
                .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).ToList();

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
            foreach (var behaviour in sceneBehaviours)
                if (behaviour != this) Container.InjectOnce(behaviour);
            Container.ResolveNonLazy();

            _initializables = Container.ResolveAll<IInitializable>();
            _tickables = Container.ResolveAll<ITickable>();
            _lateTickables = Container.ResolveAll<ILateTickable>();
            _disposables = Container.ResolveAll<IDisposable>();
            _lateDisposables = Container.ResolveAll<ILateDisposable>();

            SceneManager.sceneLoaded += Initialize;
            EngineLoop.OnUpdate += Tick;
            EngineLoop.OnLateUpdate += LateTick;
            EngineLoop.SceneEnding += Dispose;
        }

        private void Initialize(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= Initialize;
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

        private void Dispose(string scene)
        {
            SceneManager.sceneLoaded -= Initialize;
            EngineLoop.OnUpdate -= Tick;
            EngineLoop.OnLateUpdate -= LateTick;
            EngineLoop.SceneEnding -= Dispose;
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
}
