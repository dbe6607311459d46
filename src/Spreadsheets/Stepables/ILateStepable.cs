namespace Spreadsheets.Stepables
{
    /// <summary>Stepped once a frame (after the LateUpdate calls) by StepablesManager, unless it says it is paused.</summary>
    public interface ILateStepable
    {
        bool IsPaused { get; }

        void LateStep();
    }
}
