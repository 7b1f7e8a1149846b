/*
 * Input queries: trigger values for the current and previous frame, stick vectors by index, and
 * whether a control is held or was newly pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StickRun
{
    interface IControlInfo
    {
        float getTriggerStatus(int index);
        float getTriggerStatusPrev(int index);
        Vector2 getStickStatus(int index);

        bool isPressed(Control control);
        bool pressedThisFrame(Control c);
    }
}
