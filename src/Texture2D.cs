/*
 * An empty texture type with no data; particles take one but keep nothing.
 */
namespace StickRun
{
    class Texture2D
    {
        public Texture2D()
        {
        }
    }
}
