/*
 * Called with the elapsed time dt by the update manager once added through addUpdatable.
 */
namespace StickRun
{
    interface IGameUpdateable
    {
        void update(double dt);
    }
}
