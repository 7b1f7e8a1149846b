/*
 * Holds one timed rumble. ControlInfo counts m_timer down by elapsed time, drops the entry once
 * the timer falls below zero, and sums m_amt and m_lowAmt while it lasts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class Rumble
    {
        public float m_timer;
        public float m_amt;
        public float m_lowAmt;

        public Rumble(float timer, float amt, float lowAmt)
        {
            m_timer = timer;
            m_amt = amt;
            m_lowAmt = lowAmt;
        }
    }
}
