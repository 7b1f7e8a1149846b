/*
 * Keeps a list of named states, one of which is current. start selects a state by name and enters
 * it. Each update runs the current state, and when that state reports a transition name it exits
 * it, selects the named state and enters that one before returning. draw forwards only while a
 * state has been entered.
 */
using System;
using System.Collections.Generic;

namespace StickRun
{
    class StateManager
    {
        State m_currentState;
        List<State> m_states;
        bool m_ready;
        public StateManager()
        {
            m_states = new List<State>();
        }

        public void addState(State newState)
        {
            m_states.Add(newState);
        }

        public void start(string stateName)
        {
            foreach (State state in m_states)
            {
                // The loop does not stop at a match, so with duplicate names the last state added
                // wins.
                if (state.getName().CompareTo(stateName) == 0)
                {
                    m_currentState = state;
                }
            }

            m_currentState.enter();
            m_ready = true;
        }

        public void draw()
        {
            if (m_currentState != null && m_ready == true)
            {
                m_currentState.draw();
            }
        }

        public void update(double deltaTime)
        {
            if (m_currentState != null)
            {
                m_currentState.update(deltaTime);
                // The transition is read straight after update, so the new state is entered in the
                // same call but first updated on the next one. A transition naming the current
                // state exits and re-enters it.
                String transition = m_currentState.getTransition();
                if (transition != null)
                {
                    m_currentState.exit();
                    m_ready = false;
                    foreach (State state in m_states)
                    {
                        if (state.getName().CompareTo(transition) == 0)
                        {
                            m_currentState = state;
                        }
                    }

                    m_currentState.enter();
                    m_ready = true;
                }
            }

        }
    }
}
