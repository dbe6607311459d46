/*
 * Declares four Zenject signals: three carry a string, and one has no payload.
 */
using Zenject;

namespace Survival.Signals
{
    public class TutorialStepDone : Signal<string, TutorialStepDone>
    { }

    public class TutorialDone : Signal<TutorialDone>
    { }

    public class AddSpecialItem : Signal<string, AddSpecialItem>
    { }

    public class RemoveSpecialItem : Signal<string, RemoveSpecialItem>
    { }
}
