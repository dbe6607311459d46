namespace Spreadsheets.Stepables
{
    /// <summary>Stepped once a frame (after the Update calls) by StepablesManager, unless it says it is paused.</summary>
    public interface IStepable
    {
        bool IsPaused { get; }

        void Step();
    }
}
