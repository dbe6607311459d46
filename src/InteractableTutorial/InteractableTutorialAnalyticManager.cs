/*
 * Records tutorial progress for analytics. Each started tutorial becomes a list of path and uid
 * steps, and every click published under ComponentClicked marks the first matching unfinished step
 * of the current tutorial as done and sends an analytics event. Progress is stored through
 * IDataService under one index key listing tutorial names and one key per tutorial. Load runs in
 * the constructor, so earlier progress is restored before any click arrives, and Dispose writes
 * everything back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Observer;
using Observer.Interfaces;
using UnityEngine;
using Zenject;

namespace InteractableTutorial
{
   public class InteractableTutorialAnalyticManager
   {
      /// <summary>
      /// Index key; each tutorial's steps go under this key plus "." and its name, e.g.
      /// "Interactable.Tutorial.Analytic.IntroTutorial".
      /// </summary>
      private const string _dataKey = "Interactable.Tutorial.Analytic";
      private readonly AnalyticsManager _analyticsManager;
      private readonly IDataService _dataService;
      private readonly ObserverManager _observerManager;
      private readonly Acme.AbTest.AbTestManager _abTest;

      /// <summary>
      /// Tutorial names in the order they were started; after Load the last one becomes current.
      /// </summary>
      private List<string> _stepsSaved;
      private Dictionary<string, List<Step>> _data = new Dictionary<string, List<Step>>();

      /// <summary>
      /// Stays empty until a tutorial starts or one is loaded, and clicks are ignored while it is
      /// empty.
      /// </summary>
      private string _current;

      private Observer.Interfaces.IObserver<InteractableInterface.Select> _componentClicked;
      
      public InteractableTutorialAnalyticManager(AnalyticsManager analyticsManager, IDataService dataService, ObserverManager observerManager, Acme.AbTest.AbTestManager abTest)
      {
         _analyticsManager = analyticsManager;
         _dataService = dataService;
         _observerManager = observerManager;
         _abTest = abTest;

         // Looks up the observable by the same name the interactable manager registered it under.
         _componentClicked = _observerManager.GetObserver<InteractableInterface.Select>("ComponentClicked");
         _componentClicked.Update += OnComponentClicked;
         
         Load();
      }

      public void Dispose()
      {
         Save();
      }

      private void Save()
      {
         if (_stepsSaved == null)
         {
            return;
         }
         
         _dataService.SetObject(_dataKey, new Loaded<string> {List = _stepsSaved });
         
         foreach (var step in _data)
         {
            _dataService.SetObject(ToKey(step.Key), new Loaded<Step>{List = step.Value});
         }
      }

      /// <summary>
      /// Rewrites the index and the named tutorial's steps after every change.
      /// </summary>
      private void SaveStep(string name)
      {
         _dataService.SetObject(_dataKey, new Loaded<string> {List = _stepsSaved });
         _dataService.SetObject(ToKey(name), new Loaded<Step>{List = _data[name]});
      }
      
      private void Load()
      {
         var saved = _dataService.GetObject<Loaded<string>>(_dataKey);
         _stepsSaved = saved != null ? saved.List : new List<string>();

         foreach (var nameSave in _stepsSaved)
         {
            var steps = _dataService.GetObject<Loaded<Step>>(ToKey(nameSave));

            if (steps != null)
            {
               _data.Add(nameSave, steps.List);
            }
            else
            {
               // A name whose step list is missing is logged and skipped but stays in the index.
               Debug.Log(nameSave);
            }
         }

         // With nothing loaded, no tutorial becomes current.
         if (_data.Count == 0)
         {
            return;
         }
         
         _current = _stepsSaved[_stepsSaved.Count - 1];
      }
      
      /// <summary>
      /// Deletes every stored tutorial key and then the index.
      /// </summary>
      public void Clear()
      {
         foreach (var key in _stepsSaved)
         {
            _dataService.Delete(ToKey(key));   
         }
         
         _dataService.Delete(_dataKey);
      }

      public void StartTutorialSteps(string name, List<Quests.SelectSteps> list)
      {
         // Starting a name that was started before does nothing, so its saved progress is kept.
         if (_stepsSaved.Contains(name))
         {
            return;
         }

         _current = name;
         // Flattens every MainSteps list of the given SelectSteps into one ordered step list.
         _data.Add(name, GetSteps(list));
         
         _stepsSaved.Add(name);
         
         SaveStep(name);
      }
      
      private void OnComponentClicked(InteractableInterface.Select select)
      {
         if (string.IsNullOrEmpty(_current))
         {
            return;
         }
         
         var steps = _data[_current];
         // Takes the first unfinished step matching the clicked path and uid, which need not be
         // the next step in order.
         var stepIndex = steps.FindIndex(f => f.Equals(select) && !f.D);

         if (stepIndex == -1)
         {
            return;
         }

         steps[stepIndex].D = true;
         
         var tutorial = NameToAnalytic(_current);
         var stepNumber = StepToAnalytic(stepIndex);
         
         Debug.Log($"Quest.Step={stepNumber}");
         
         _analyticsManager.Event("quest.tutorial.step", new Dictionary<string, object>
         {
            {"tutorial", tutorial},
            {"step", stepNumber},
            {"tutorial.step", $"{tutorial}.{stepNumber}"}
         });
         
         // A second event is sent only while an A/B test is active and this user is in its control
         // group; it nests test name, then group name, then tutorial.step.
         if (_abTest.IsActive && _abTest.TestType == Acme.AbTest.TestType.Control)
         {
            Debug.Log($"[InteractableTutorialAnalyticManager] AbTest");
            _analyticsManager.Event("ie.quest.tutorial.step", new Dictionary<string, object>
            {
               {
                  _abTest.TestName, new Dictionary<string, object>
                  {
                     { _abTest.GetGroupName(), $"{tutorial}.{stepNumber}"}
                  }
               }
            });
         }

         SaveStep(_current);
      }

      private List<Step> GetSteps(List<Quests.SelectSteps> list)
      {
         return list.SelectMany(step => step.MainSteps, 
            (step, mainStep) => new Step(mainStep)).ToList();
      }

      private string ToKey(string name)
      {
         return _dataKey + "." + name;
      }

      private string NameToAnalytic(string name)
      {
         // E.g. "IntroTutorial" becomes "Intro".
         return name.Replace("Tutorial", string.Empty);
      }

      private string StepToAnalytic(int index)
      {
         // Zero-based index shifted by two and padded to two digits: index 0 gives "02", 7 gives
         // "09", 8 gives "10".
         index += 2;
         return index >= 10 ? index.ToString() : "0" + index;
      }

      [Serializable]
      private class Loaded<T>
      {
         public List<T> List = new List<T>();
      }

      private class CurrentSteps
      {
         public string Name;
         public List<Step> List;
      }

      /// <summary>
      /// P and C copy the path and uid of a Select and D flags completion; Equals compares against
      /// a Select, which is what the click lookup passes in.
      /// </summary>
      [Serializable]
      private class Step
      {
         public string P;
         public string C;
         public bool D;

         public Step(InteractableInterface.Select select)
         {
            P = select.Path;
            C = select.ComponentUid;
            D = false;
         }

         public override bool Equals(object obj)
         {
            return P == ((InteractableInterface.Select) obj).Path && C == ((InteractableInterface.Select) obj).ComponentUid;
         }
      }
   }
}
