/*
 * Declares the GetPickable Zenject signal, carrying a single string payload.
 */
namespace Survival.Signals {
	public class GetPickable : Zenject.Signal<string, GetPickable> { }
}
