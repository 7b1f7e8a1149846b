/*
 * Builds a view matrix from the camera position, a zoom that depends on Z, and a screen offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace StickRun
{
    public class Camera
    {
        public Vector3 m_pos = new Vector3(0, 0, 50);
        public Vector3 m_offset = new Vector3(400, 240, 0);
        public float m_zoomMult = 240.0f;

        public Matrix get()
        {
            // Centres m_pos at m_offset and scales by m_zoomMult / Z; for example, Z 50 gives
            // 240/50 = 4.8.
            return Matrix.CreateTranslation(-m_pos) * Matrix.CreateScale(m_zoomMult / m_pos.Z) * Matrix.CreateTranslation(m_offset);
        }
    }
}
