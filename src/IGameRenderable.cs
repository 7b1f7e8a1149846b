/*
 * render receives the camera. Renderables register with the render scene by layer.
 */
namespace StickRun
{
    interface IGameRenderable
    {
        void render(Camera c);
    }
}
