/*
 * Connects tutorial signals to the step and analytics managers. Step registration goes to
 * analytics first and then to the step manager, while unregistration reaches only the step
 * manager. Initialization runs once, on the first interface-initialized signal, and a level unload
 * saves analytics and drops the registration and unload listeners.
 */
using System.Collections.Generic;
using InteractableTutorial.Signals;
using LoadLevelManager.Signals;
using Survival.Signals;

namespace InteractableTutorial
{
   public class InteractableTutorialManager
   {
      private readonly InteractableTutorialStepManager _tutorialStepManager;
      private readonly InteractableTutorialAnalyticManager _tutorialAnalyticManager;
      
      private readonly RegisterTutorialStep _registerSteps;
      private readonly UnregisterTutorialStep _unregisteSteps;
      private readonly OnInterfaceInitialized _onInterfaceInitialized;
      
      private readonly UnloadLevel _unloadLevel;

      public InteractableTutorialManager(InteractableTutorialStepManager tutorialStepManager, 
         InteractableTutorialAnalyticManager tutorialAnalyticManager,    
         RegisterTutorialStep registerSteps,
         UnregisterTutorialStep unregisteSteps,
         OnInterfaceInitialized onInterfaceInitialized,
         UnloadLevel unloadLevel)
      {
         _tutorialStepManager = tutorialStepManager;
         _tutorialAnalyticManager = tutorialAnalyticManager;
         _registerSteps = registerSteps;
         _unregisteSteps = unregisteSteps;
         _onInterfaceInitialized = onInterfaceInitialized;
         _unloadLevel = unloadLevel;

         // Subscriptions are made in the constructor, so they exist as soon as the container
         // creates this singleton.
         _onInterfaceInitialized.Listen(Initialize);
         _registerSteps.Listen(SetSelectSteps);
         _unregisteSteps.Listen(DropSelectSteps);
         _unloadLevel.Listen(Dispose);
      }

      private void Dispose()
      {
         _tutorialAnalyticManager.Dispose();
         _registerSteps.Unlisten(SetSelectSteps);
         _unregisteSteps.Unlisten(DropSelectSteps);
         _unloadLevel.Unlisten(Dispose);
      }

      private void Initialize()
      {
         _tutorialStepManager.Initialize();
         // Unsubscribes after the first call so that later interface signals do not initialize the
         // steps again.
         _onInterfaceInitialized.Unlisten(Initialize);
      }

      public void Load()
      {
         _tutorialStepManager.Load();
      }

      /// <summary>
      /// Clears both the step manager and the stored analytics progress.
      /// </summary>
      public void Clear()
      {
         _tutorialStepManager.Clear();
         _tutorialAnalyticManager.Clear();
      }

      private void SetSelectSteps(string name, List<Quests.SelectSteps> selectSteps)
      {
         // Analytics starts first and ignores a tutorial name it has already recorded; the step
         // manager is called either way.
         _tutorialAnalyticManager.StartTutorialSteps(name, selectSteps);
         _tutorialStepManager.SetSelectSteps(name, selectSteps);
      }
      
      private void DropSelectSteps()
      {
         _tutorialStepManager.DropSelectSteps();
      }
   }
}
