using ZenjectSignal = Zenject.Signal;
using SelectStepList = System.Collections.Generic.List<Quests.SelectSteps>;
namespace InteractableTutorial.Signals
{
	public class RegisterTutorialStep : ZenjectSignal<string, SelectStepList, RegisterTutorialStep>
	{
	}

	public class UnregisterTutorialStep : ZenjectSignal<UnregisterTutorialStep>
	{
	}
}
