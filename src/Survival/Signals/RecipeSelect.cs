/*
 * Declares a Zenject signal that carries a single Recipe payload.
 */
using Things.Models;
using Zenject;

namespace Survival.Signals
{
    public class RecipeSelect : Signal<Recipe, RecipeSelect>
    { }
}
