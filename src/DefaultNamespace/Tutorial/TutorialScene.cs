/*
 * Drives the tutorial scene from quest signals. When some tutorial quests start, it spawns a prop
 * for the player to pick up; when others start, it fires a craft event message. When Tutorial01 or
 * Tutorial08 is done, the spawned prop is destroyed. Awake subscribes to the quest start, quest
 * done and level unload signals, and destroys every object tagged Item that is already in the
 * scene. Props are instantiated at runtime, so their pickable components are injected through the
 * container by hand. Only the latest prop is tracked, in _go.
 */
using Survival.Components;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.Tutorial
{
    public partial class TutorialScene : MonoBehaviour
    {
        /// <summary>The crate Tutorial01 floats in to pick up.</summary>
        [SerializeField] private GameObject _tutorialBox;
        /// <summary>The thatch Tutorial08 floats in around the raft.</summary>
        [SerializeField] private GameObject _tutorialThachGroup;

        [Inject] private LoadLevelManager.Signals.UnloadLevel _unloadLevel;
        [Inject] private Quests.Signals.QuestSignals _questSignals;
        [Inject] private global::Survival.Signals.EventMessage _eventMessage;
        [Inject] private global::Survival.Signals.PlayerLookAt _playerLookAt;
        /// <summary>
        /// Injects components of prefabs that are instantiated here rather than created by the
        /// container.
        /// </summary>
        [Inject] private DiContainer _di;

        private GameObject _go;

        private void Awake()
        {
            _unloadLevel.Listen(Dispose);
            _questSignals.Awake.Listen(OnQuestStart);
            _questSignals.Done.Listen(OnQuestDone);
            
            // Runs in Awake, so items already in the scene are gone before any quest spawns its
            // props.
            var items = GameObject.FindGameObjectsWithTag("Item");
            foreach (var item in items )
                Destroy(item);
        }
        

        private void OnQuestStart(string quest)
        {
            // Quest ids without a case here cause no scene action.
            switch (quest)
            {
                case "Tutorial01":
                    OnTutorial01();
                    break;
                case "Tutorial07":
                    OnTutorial07();
                    break;
                case "Tutorial03":
                    OnTutorial03();
                    break;
                case "Tutorial04":
                    OnTutorial04();
                    break;
                case "Tutorial05":
                    OnTutorial05();
                    break;
                case "Tutorial08":
                    OnTutorial08();
                    break;
            }
        }
        
        private void OnQuestDone(string quest)
        {
            switch (quest)
            {
                case "Tutorial01":
                    // ClearScene destroys whatever _go currently holds, which is the prop spawned
                    // most recently.
                    ClearScene();
                    break;
                case "Tutorial08":
                    ClearScene();
                    break;
            }
        }

        private void OnTutorial04()
        {
            _eventMessage.Fire("CraftFishingrod",EventMessageType.Start);
        }

        private void OnTutorial03()
        {
            _eventMessage.Fire("CraftWoodenSpear",EventMessageType.Start);
        }

        private void OnTutorial01()
        {
            _go = Instantiate(_tutorialBox);
            // Expects the crate prefab to have a PickableComponent on its root object.
            var pickable = _go.GetComponent<PickableComponent>();
            _di.Inject(pickable);
        }

        private void OnTutorial07()
        {
            _eventMessage.Fire("CraftRainCatcher",EventMessageType.Start);
        }
        
        private void OnTutorial05()
        {
            _eventMessage.Fire("CraftBonfire",EventMessageType.Start);
        }

        private void OnTutorial08()
        {
            _go = Instantiate(_tutorialThachGroup);
            // Turns the thatch group to face the same direction as this scene object.
            _go.transform.forward = transform.forward;
            var pickables = _go.GetComponentsInChildren<PickableComponent>();
            foreach (var item in pickables)
                _di.Inject(item);

            // Turns the player's view toward the first piece whose ray from this object meets
            // nothing tagged Build. If every ray meets a Build object, the view is not moved.
            foreach (var item in pickables)
            {
                var direction = item.transform.position - transform.position;
                var ray = new Ray(transform.position,direction);

               // RaycastAll has no length limit, so a Build object behind the piece also blocks
               // that piece.
               var hits = Physics.RaycastAll(ray);

               bool isClear = true;
               foreach (var hit in hits)
               {
                   if (hit.transform.CompareTag("Build"))
                   {
                       isClear = false;
                       break;
                   }
               }

               if (isClear)
               {
                   _playerLookAt.Fire(item.transform.position,0.5f);
                   break;
               }
            }
        }

        private void ClearScene()
        {
            Destroy(_go);
        }

        private void Dispose()
        {
            _unloadLevel.Unlisten(Dispose);
        }
    }
}
