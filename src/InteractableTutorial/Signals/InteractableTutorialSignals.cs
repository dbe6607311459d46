/*
 * Zenject signals: RegisterTutorialStep carries a name and a list of select steps, and
 * UnregisterTutorialStep carries nothing.
 */
using Zenject;
using SelectStepList = System.Collections.Generic.List<Quests.SelectSteps>;
namespace InteractableTutorial.Signals
{
	public class RegisterTutorialStep : Signal<string, SelectStepList, RegisterTutorialStep>
	{
	}

	public class UnregisterTutorialStep : Signal<UnregisterTutorialStep>
	{
	}
}
