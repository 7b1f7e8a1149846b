/*
 * Predicate for picking game objects: satisfies returns true for a match.
 */
namespace StickRun
{
    interface IGameObjectFinder
    {
        bool satisfies(GameObject g);
    }
}
