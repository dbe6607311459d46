/*
 * Drives a guided tutorial that highlights one UI component at a time through InteractableManager.
 * It walks an ordered list of SelectSteps groups. Registering a group highlights all of its
 * support components and its first main component. Each click on the current component moves to
 * the next main component, then to the next group, and after the last group the tutorial ends.
 * Select and click notifications come from two ObserverManager observers wired in the constructor.
 * Load or Clear must run before Save will write anything; Initialize then resumes the restored
 * group, and progress is saved each time a group is selected.
 */
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using InteractableInterface;
using Observer;
using UnityEngine;

namespace InteractableTutorial
{
    public class InteractableTutorialStepManager
    {
        private const string _saveKey = "Interactable.Tutorial";
        
        [System.Serializable]
        private class Saved
        {
            public int I;
            public List<Quests.SelectSteps> L;
        }

        private readonly InteractableManager _interactableManager;
        private readonly ObserverManager _observerManager;
        private readonly IDataService _dataService;

        /// <summary>
        /// Ordered tutorial groups; while this is null both notification handlers ignore all input.
        /// </summary>
        private List<Quests.SelectSteps> _selectSteps;
        /// <summary>
        /// Group currently registered with InteractableManager; UnregisterStep uses it to remove
        /// every highlight the group added.
        /// </summary>
        private Quests.SelectSteps _now;
        /// <summary>
        /// Path and uid of the single component the player is expected to act on next; a click only
        /// advances when it matches both.
        /// </summary>
        private string _nowComponentUid;
        private string _nowPath;
        /// <summary>
        /// -1 means no group has been chosen yet, and Initialize then does nothing.
        /// </summary>
        private int _currentStepIndex = -1;

        private Observer.Interfaces.IObserver<Select> _componentSelect;
        private Observer.Interfaces.IObserver<Select> _componentClicked;
        /// <summary>
        /// Stays false until Load or Clear has run, so a Save fired earlier cannot replace stored
        /// progress with the empty default state.
        /// </summary>
        private bool _loaded;

        public InteractableTutorialStepManager(InteractableManager interactableManager, ObserverManager observerManager, IDataService dataService)
        {
            _interactableManager = interactableManager;
            _observerManager = observerManager;
            _dataService = dataService;

            // The observer names must match the ones the publishers use; the handlers are attached
            // here, and no method in this class detaches them.
            _componentSelect = _observerManager.GetObserver<Select>("ComponentSelect");
            _componentClicked = _observerManager.GetObserver<Select>("ComponentClicked");

            _componentSelect.Update += OnSelectElement;
            _componentClicked.Update += OnClickElement;
        }

        public void Save()
        {
            if (!_loaded)
            {
                return;
            }        
            _dataService.SetObject(_saveKey, new Saved() {I  = _currentStepIndex, L = _selectSteps});
        }
        
        public void Load()
        {
            // When nothing is stored, the current state is left as is, but the manager is still
            // marked as loaded so later saves go through.
            var saved = _dataService.GetObject<Saved>(_saveKey);

            if (saved != null)
            {
                _selectSteps = saved.L;
                _currentStepIndex = saved.I;
            }

            _loaded = true;
        }

        public void Initialize()
        {
            if (_currentStepIndex == -1)
                return;
                
            // Re-highlights the group restored by Load; if the index is past the restored list,
            // SelectStepByIndex logs an error instead.
            SelectStepByIndex(_currentStepIndex);
        }

        public void Clear()
        {
            // Marks the manager as loaded even without a Load, so the next Save writes fresh
            // progress under the deleted key.
            _dataService.Delete(_saveKey);
            _loaded = true;
        }

        private void OnClickElement(Select select)
        {
            if (_selectSteps == null)
                return;

            if (string.IsNullOrEmpty(_nowPath) || string.IsNullOrEmpty(_nowComponentUid))
                return;

            // A click on the highlighted component moves on; a click on anything else is treated
            // as a jump to that component.
            if (_nowPath == select.Path && _nowComponentUid == select.ComponentUid)
            {
                // If the current target is a support component it is not found here, so index goes
                // from -1 to 0 and the first main component is highlighted next.
                var index = _now.MainSteps.FindIndex(f => f.Path == select.Path && f.ComponentUid == select.ComponentUid);
                
                // Example: with three main components, clicking the second gives index 1, then 2,
                // so the third is highlighted; clicking the third gives 3, which falls through to
                // the next group.
                if(++index < _now.MainSteps.Count)
                {
                    _interactableManager.RemoveSelectComponent(_nowPath, _nowComponentUid);
                    
                    var nextStep = _now.MainSteps[index];
                    _interactableManager.AddSelectComponent(nextStep.Path, nextStep.ComponentUid);
                    SetNow(nextStep.Path, nextStep.ComponentUid);
                    
                    _interactableManager.Update();
                }
                else
                {
                    var step = _selectSteps.IndexOf(_now);
                    if (++step < _selectSteps.Count)
                    {
                        SelectStepByIndex(step);
                    }
                    else
                    {
                        DropSelectSteps();
                    }
                }
            }
            else
            {
                GoToStepByPath(select.Path, select.ComponentUid);
            }
        }

        private void SelectStepByIndex(int index)
        {
            // The index is recorded before validation, so it is kept even when the check below
            // logs an error.
            _currentStepIndex = index;
            // Old highlights are removed before the new group is added, so components shared by
            // both groups end up highlighted.
            UnregisterStep();

            if (_selectSteps == null || _currentStepIndex >= _selectSteps.Count || _selectSteps[_currentStepIndex] == null)
            {
                Debug.LogError("SelectStepByIndex => _selectSteps[_currentStepIndex] = null!");
                return;
            }
                
            RegisterStep(_selectSteps[_currentStepIndex]);
            _interactableManager.Update();
            // Saving after registration keeps the stored index in step with the visible highlight.
            Save();
        }

        private void OnSelectElement(Select select)
        {
            if (_selectSteps == null)
                return;

            if (string.IsNullOrEmpty(_nowPath) || string.IsNullOrEmpty(_nowComponentUid))
                return;

            // A selection counts as a jump only when both its path and its uid differ from the
            // current target; a match on either one is ignored.
            if (_nowPath != select.Path && _nowComponentUid != select.ComponentUid)
            {
                GoToStepByPath(select.Path, select.ComponentUid);
            }
        }

        public void SetSelectSteps(string name, List<Quests.SelectSteps> selectSteps)
        {
            // A null or empty list ends any running tutorial instead of starting one.
            if (selectSteps != null && selectSteps.Count > 0)
            {
                _selectSteps = selectSteps;
                SelectStepByIndex(0);
            }
            else
            {
                DropSelectSteps();
            }
        }

        private void RegisterStep(Quests.SelectSteps steps)
        {
            // Support components stay highlighted for the whole group, while only the first main
            // component is highlighted at the start; later ones are swapped in one at a time as
            // clicks advance.
            if (steps.SupportSteps != null)
            {
                foreach (var support in steps.SupportSteps)
                {
                    _interactableManager.AddSelectComponent(support.Path, support.ComponentUid);
                }
            }
            
            if (steps.MainSteps != null && steps.MainSteps.Count > 0)
            {
                _interactableManager.AddSelectComponent(steps.MainSteps[0].Path, steps.MainSteps[0].ComponentUid);
                SetNow(steps.MainSteps[0].Path, steps.MainSteps[0].ComponentUid);
            }

            // _now is set even when the group has no main components, and the current target path
            // and uid then keep their previous values.
            _now = steps;
        }

        public void DropSelectSteps()
        {
            // Only the highlights and the list are cleared; _currentStepIndex and stored progress
            // are left as they are.
            UnregisterStep();
            _selectSteps = null;
        }

        private void UnregisterStep()
        {
            if (_now == null)
                return;

            if (_now.SupportSteps != null)
            {
                foreach (var s in _now.SupportSteps)
                {
                    _interactableManager.RemoveSelectComponent(s.Path, s.ComponentUid);
                }
            }

            // Every main component is removed, which covers whichever one is currently
            // highlighted.
            if (_now.MainSteps != null)
            {
                foreach (var s in _now.MainSteps)
                {
                    _interactableManager.RemoveSelectComponent(s.Path, s.ComponentUid);
                }
            }

            _now = null;
        }

        private void GoToStepByPath(string path, string componentUid)
        {
            if (_now == null)
                return;
            // Matching is by path only, so a main component is found even if the given uid
            // differs; the exact pair is then checked so a request for the current target does
            // nothing.
            var index = _now.MainSteps.FindIndex(f => f.Path == path);
            if (index != -1)
            {
                var step = _now.MainSteps[index];
                if (step.Path == path && step.ComponentUid == componentUid)
                    return;
                
                // When the main component is already the current target no highlight changes, but
                // InteractableManager is still refreshed.
                if (!SetMainStepByIndex(index))
                    _interactableManager.Update();
                return;
            }

            // Support steps are searched only when no main step has that path; a missing support
            // list counts as no match.
            index = _now.SupportSteps?.FindIndex(f => f.Path == path) ?? -1;
            if (index == -1)
                return;

            SetSupportStepByIndex(index);
        }

        private bool SetMainStepByIndex(int index)
        {
            var step = _now.MainSteps[index];
            // Returns false without touching highlights when this is already the current target,
            // so the caller decides whether to refresh.
            if (step.Path == _nowPath && step.ComponentUid == _nowComponentUid)
                return false;

            _interactableManager.RemoveSelectComponent(_nowPath, _nowComponentUid);

            _interactableManager.AddSelectComponent(step.Path, step.ComponentUid);
            SetNow(step.Path, step.ComponentUid);

            _interactableManager.Update();
            return true;
        }

        private void SetSupportStepByIndex(int index)
        {
            var step = _now.SupportSteps[index];
            // Follows the same pattern as SetMainStepByIndex for support components, but reports
            // nothing back to the caller.
            if (step.Path == _nowPath && step.ComponentUid == _nowComponentUid)
                return;

            _interactableManager.RemoveSelectComponent(_nowPath, _nowComponentUid);

            _interactableManager.AddSelectComponent(step.Path, step.ComponentUid);
            SetNow(step.Path, step.ComponentUid);

            _interactableManager.Update();
        }

        private void SetNow(string path, string componentUid)
        {
            _nowPath = path;
            _nowComponentUid = componentUid;
        }
    }
}
