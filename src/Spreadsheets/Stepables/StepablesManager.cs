using System.Collections.Generic;
using Zenject;

namespace Spreadsheets.Stepables
{
    /// <summary>
    /// Steps every IStepable and ILateStepable bound in the scene each frame: Step on Zenject's tick, LateStep on
    /// its late tick. One that reports IsPaused is skipped for that frame. Bind it once a scene:
    /// Container.BindInterfacesAndSelfTo&lt;StepablesManager&gt;().AsSingle().
    /// </summary>
    public class StepablesManager : ITickable, ILateTickable
    {
        private readonly List<IStepable> _stepables;
        private readonly List<ILateStepable> _lateStepables;

        public StepablesManager([Inject(Optional = true)] List<IStepable> stepables,
            [Inject(Optional = true)] List<ILateStepable> lateStepables)
        {
            _stepables = stepables ?? new List<IStepable>();
            _lateStepables = lateStepables ?? new List<ILateStepable>();
        }

        public void Tick()
        {
            foreach (var stepable in _stepables)
                if (!stepable.IsPaused) stepable.Step();
        }

        public void LateTick()
        {
            foreach (var stepable in _lateStepables)
                if (!stepable.IsPaused) stepable.LateStep();
        }
    }
}
