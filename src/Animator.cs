/*
 * Keeps per-part animation playback for a vector character and applies the result to WPF Line
 * shapes. The Animator builds one AnimationState for each shape key of the character. setAnimation
 * picks each part's animation of a given name and starts blending from the part's current pose
 * toward that animation's first frame. update moves each part's blend weight and steps frame
 * indices forward or backward whenever the weight leaves the 0..1 range. render multiplies the
 * current frame transform, the shape's own transform and a world matrix, copies the 2D part into a
 * MatrixTransform, and sets stroke colour and visibility on the part's lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace StickRun
{
    /// <summary>
    /// Playback state of one part: m_currentFrame is the blend of m_baseFrame toward m_targetFrame
    /// at weight m_interp, recomputed by Animator.update while the weight stays inside 0..1.
    /// </summary>
    class AnimationState
    {
        /// <summary>
        /// Null means no animation is playing; update then still moves m_interp but no longer
        /// changes frame index or target.
        /// </summary>
        public Animation m_currentAnim;
        /// <summary>
        /// Blend weight from base to target frame. Animator.update snaps it back to 0 or 1 when it
        /// passes either end, and any overshoot is dropped rather than carried into the next frame.
        /// </summary>
        public double m_interp;
        /// <summary>
        /// Position in m_currentAnim of the frame being blended toward when playing forward, or of
        /// the base frame when playing backward.
        /// </summary>
        public int m_frameIndex;
        public Frame m_baseFrame;
        public Frame m_currentFrame;
        public Frame m_targetFrame;
        public List<Line> m_lineList = new List<Line>();
        /// <summary>
        /// Multiplier on dt, copied from the animation's getSpeed when an animation starts;
        /// defaults to 1.
        /// </summary>
        public double m_speed = 1.0;
        public Color m_color = Colors.White;
        /// <summary>
        /// When true, setColor uses m_color and ignores the colour it is given.
        /// </summary>
        public bool m_overrideColor = false;
        /// <summary>
        /// Read by Animator.render to set each line to Visible or Collapsed.
        /// </summary>
        public bool m_enabled = false;

        public AnimationState(bool enabled)
        {
            // Three separate zero frames, so that later assignments to one field do not alias the
            // others until setFrame or update makes them share an object.
            m_baseFrame = new Frame(Vector3.Zero, Vector3.Zero, enabled);
            m_currentFrame = new Frame(Vector3.Zero, Vector3.Zero, enabled);
            m_targetFrame = new Frame(Vector3.Zero, Vector3.Zero, enabled);
            m_enabled = enabled;
        }

        public void setMatrix(Transform t)
        {
            // Every line of the part gets the same Transform instance.
            foreach (Line l in m_lineList)
                l.RenderTransform = t;
        }

        public void setColor(Color c)
        {
            foreach (Line l in m_lineList)
            {
                // The cast requires each line's Stroke to be a SolidColorBrush; any other brush
                // type throws InvalidCastException here.
                if (m_overrideColor)
                    ((SolidColorBrush)l.Stroke).Color = m_color;
                else
                    ((SolidColorBrush)l.Stroke).Color = c;
            }
        }

        /// <summary>
        /// Adds the part's lines to the canvas. removeFromCanvas undoes this with the same list, so
        /// the list should not change between the two calls.
        /// </summary>
        public void addToCanvas(Canvas c)
        {
            foreach (Line l in m_lineList)
                c.Children.Add(l);
        }

        public void removeFromCanvas(Canvas c)
        {
            foreach (Line l in m_lineList)
                c.Children.Remove(l);
        }
    }

    /// <summary>
    /// Drives all parts of one VectorCharacter. Parts are looked up by shape name in
    /// m_currentState, and a separate list holds joint lines.
    /// </summary>
    class Animator
    {
        VectorCharacter m_character;

        /// <summary>
        /// Keys are fixed in the constructor. setFrame ignores unknown part names, but
        /// getCurrentState, overrideColor and resetColor(part) throw KeyNotFoundException for them.
        /// </summary>
        Dictionary<string, AnimationState> m_currentState = new Dictionary<string, AnimationState>();
        List<Line> m_jointList = new List<Line>();

        /// <summary>
        /// Creates a thin white line with round caps and joins and appends it to m_jointList.
        /// getJoint later finds it by its creation order (first joint is index 0). The line is not
        /// added to any canvas here.
        /// </summary>
        public Line addJoint()
        {
            Line l = new Line() { Stroke = new SolidColorBrush(Colors.White), StrokeThickness = 0.25, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round };
            m_jointList.Add(l);
            return l;
        }

        public Line getJoint(int index)
        {
            return m_jointList[index];
        }

        public Animator(VectorCharacter character)
        {
            m_character = character;
            Dictionary<string, AnimateShape>.KeyCollection keys = character.getKeyNames();
            foreach (string key in keys)
            {
                // Each part starts visible or hidden according to its shape's default.
                bool enabled = character.getShape(key).isEnabledByDefault();
                m_currentState[key] = new AnimationState(enabled);
            }
        }

        /// <summary>
        /// Pins a part to f by making base, current and target the same frame. Interpolation then
        /// keeps producing f until an animation sets a new target.
        /// </summary>
        public void setFrame(string part, Frame f)
        {
            if (m_currentState.Keys.Contains(part))
            {
                m_currentState[part].m_baseFrame = f;
                m_currentState[part].m_currentFrame = f;
                m_currentState[part].m_targetFrame = f;
            }
        }

        /// <summary>
        /// Parts with no animation of this name keep playing what they had. A different animation,
        /// or the same non-looping one, restarts from frame 0. A looping animation that is already
        /// playing continues without a jump. Blending always starts from m_currentFrame, so a
        /// switch does not snap the pose.
        /// </summary>
        public void setAnimation(string anim)
        {
            foreach (string key in m_currentState.Keys)
            {
                Animation a = m_character.getAnimation(key, anim);
                if (a != null)
                {
                    AnimationState state = m_currentState[key];
                    if (state.m_currentAnim != a)
                    {
                        state.m_baseFrame = state.m_currentFrame;
                        state.m_frameIndex = 0;
                        state.m_interp = 0.0;
                        state.m_targetFrame = a.getFrame(0);
                        state.m_speed = a.getSpeed();
                        state.m_currentAnim = a;
                    }
                    else if (!a.looping())
                    {
                        state.m_baseFrame = state.m_currentFrame;
                        state.m_frameIndex = 0;
                        state.m_interp = 0.0;
                        state.m_targetFrame = a.getFrame(0);
                        state.m_speed = a.getSpeed();
                        state.m_currentAnim = a;
                    }
                }
            }
        }

        public void setAnimation(string part, string anim)
        {
        }

        /// <summary>
        /// Called with a world matrix that already includes the object's placement and camera; it
        /// composes each part's own transforms on top.
        /// </summary>
        public void render(Matrix world, Color c)
        {
            foreach (KeyValuePair<string, AnimationState> kvp in m_currentState)
            {
                // A new MatrixTransform is built for every part on every call.
                MatrixTransform t = new MatrixTransform();
                AnimationState state = kvp.Value;
                string key = kvp.Key;
                System.Windows.Media.Matrix m = new System.Windows.Media.Matrix();

                // XNA matrices use row vectors, so the animation frame applies first, then the
                // shape's rest transform, then the world matrix.
                Matrix finalTransform = state.m_currentFrame.getTransform() * m_character.getShape(key).m_transform * world;
                // Only the 2D affine part is copied: X/Y translation and the upper-left 2x2. Any Z
                // terms of the XNA matrix are dropped.
                m.OffsetX = finalTransform.Translation.X;
                m.OffsetY = finalTransform.Translation.Y;
                m.M11 = finalTransform.M11;
                m.M12 = finalTransform.M12;
                m.M21 = finalTransform.M21;
                m.M22 = finalTransform.M22;
                t.Matrix = m;
                state.setMatrix(t);
                state.setColor(c);
                foreach (Line l in state.m_lineList)
                    l.Visibility = state.m_enabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Advances every part once per call. velocity only matters for speed-linked animations.
        /// </summary>
        public void update(double dt, Vector2 velocity)
        {
            float speedScale;
            foreach (AnimationState state in m_currentState.Values)
            {
                speedScale = 1.0f;
                // For speed-linked animations the step scales with velocity.X. Zero velocity
                // freezes the part, and negative velocity makes m_interp fall, so the animation
                // plays backward.
                if (state.m_currentAnim != null && state.m_currentAnim.speedLinked())
                    speedScale = velocity.X;
                // Example: speed 1 and dt 0.3 with scale 1 give 0.3, 0.6, 0.9 and then 1.2, so the
                // fourth call moves on to the next frame.
                state.m_interp += state.m_speed * dt * speedScale;
                // Backward step: the pose snaps to the base frame, which becomes the new target,
                // and the weight restarts at 1. The frame before it becomes the new base, so a
                // falling weight walks back through the frames.
                if (state.m_interp < 0.0)
                {
                    state.m_interp = 1.0;
                    state.m_targetFrame = state.m_currentFrame = state.m_baseFrame;
                    if (state.m_currentAnim != null)
                    {
                        state.m_frameIndex --;
                        // Passing frame 0 backward wraps to the last frame when looping. A
                        // non-looping animation stops at index 0 and is cleared, leaving the part
                        // holding its pose.
                        if (state.m_frameIndex < 0)
                        {
                            if (state.m_currentAnim.looping())
                                state.m_frameIndex = state.m_currentAnim.getNumFrames() - 1;
                            else
                            {
                                state.m_frameIndex = 0;
                                state.m_currentAnim = null;
                            }
                        }
                        if (state.m_currentAnim != null)
                            state.m_baseFrame = state.m_currentAnim.getFrame(state.m_frameIndex);
                    }
                }
                else if (state.m_interp > 1.0)
                {
                    // Forward step: the pose snaps to the target frame, which becomes the new
                    // base, and the weight restarts at 0.
                    state.m_interp = 0.0;
                    state.m_baseFrame = state.m_currentFrame = state.m_targetFrame;
                    if (state.m_currentAnim != null)
                    {
                        state.m_frameIndex ++;
                        // At the end of a non-looping animation the index stays on the last frame
                        // and the animation is cleared, so the final pose is held. A looping one
                        // returns to frame 0.
                        if (state.m_frameIndex >= state.m_currentAnim.getNumFrames())
                        {
                            if (state.m_currentAnim.looping())
                                state.m_frameIndex = 0;
                            else
                            {
                                state.m_frameIndex = state.m_currentAnim.getNumFrames() - 1;
                                state.m_currentAnim = null;
                            }
                        }
                        if (state.m_currentAnim != null)
                            state.m_targetFrame = state.m_currentAnim.getFrame(state.m_frameIndex);
                    }
                }
                else
                    state.m_currentFrame = Frame.interpolateFrames(state.m_baseFrame, state.m_targetFrame, (float)state.m_interp);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a part name the character does not have.
        /// </summary>
        public AnimationState getCurrentState(string part)
        {
            return m_currentState[part];
        }

        public void overrideColor(string part, Color col)
        {
            m_currentState[part].m_color = col;
            m_currentState[part].m_overrideColor = true;
        }

        /// <summary>
        /// Clears only the override flag and keeps m_color, so the part returns to the colour
        /// passed to render.
        /// </summary>
        public void resetColor(string part)
        {
            m_currentState[part].m_overrideColor = false;
        }

        public void resetColor()
        {
            foreach (AnimationState a in m_currentState.Values)
                a.m_overrideColor = false;
        }
    }
}
