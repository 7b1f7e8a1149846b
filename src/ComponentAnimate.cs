/*
 * Draws and animates an object's vector character. componentInitialise gets the character either
 * from a file-backed resource or from the node itself, creates the Animator, and reads an optional
 * position index, scale and start animation. linkup finds the colour, health and position
 * components, puts the character's lines on the canvas, and registers for rendering and updates.
 * Each render builds a matrix from position, optional horizontal flip, optional scale and camera,
 * and hands it with the colour to the Animator and the joint renderer. update advances the
 * Animator using the velocity given to setBodyVelocity.
 */
using System;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentAnimate : GameComponent, IGameRenderable, IGameUpdateable
    {
        private VectorCharacter m_character;
        private Animator m_animationState;
        private ComponentColor m_colorComponent;
        private ComponentHealth m_healthComponent;
        private ComponentPosition m_positionComponent;
        private Vector2 m_velocity;
        private bool m_active = true;
        private bool m_flip;
        /// <summary>
        /// Selects which position component linkup fetches through getComponent("position", index).
        /// It stays 0 when the node has no pos_index.
        /// </summary>
        private int m_posIndex;
        /// <summary>
        /// Uniform scale from the "scale" node; null means no scaling.
        /// </summary>
        private Matrix? m_scale;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            DataNode charNode = node.getNode("filename");
            // A "filename" child loads a character through the shared resource; without one, the
            // character is built from this node's own data.
            if (charNode != null)
                m_character = getGameResource().getVectorCharacterResource().getCharacter(charNode.getValue());
            else
                m_character = new VectorCharacter(gameResource, node);
            if (node.getNode("pos_index") != null)
                m_posIndex = node.getNode("pos_index").getValueI();
            m_animationState = new Animator(m_character);
            m_velocity = Vector2.Zero;
            m_flip = false;
            if (node.getNode("scale") != null)
                m_scale = Matrix.CreateScale(node.getNode("scale").getValueF());
            else
                m_scale = null;
            // The Animator already exists at this point, so a start animation can be set before
            // linkup.
            if (node.getNode("start_animation") != null)
                setAnimation(node.getNode("start_animation").getValue());
            m_active = true;
        }

        public void setBodyVelocity(Vector2 vel)
        {
            m_velocity = vel;
        }

        /// <summary>
        /// Breaks the character into particles at its current pose. The matrix is built as in
        /// render but without the camera, and without zeroing Z. Nothing happens when there is no
        /// particle manager instance.
        /// </summary>
        public void explode()
        {
            ComponentParticleManager manager = ComponentParticleManager.s_this;
            if (manager == null)
                return;
            Vector3 pos = m_positionComponent.getPosition();
            Matrix finalMatrix;
            // The -1 X scale comes first in the product, so the character is mirrored in its own
            // space before rotation and translation.
            if (!m_flip)
                finalMatrix = m_positionComponent.getMatrix() * Matrix.CreateTranslation(pos);
            else
                finalMatrix = Matrix.CreateScale(-1.0f, 1.0f, 1.0f) * m_positionComponent.getMatrix() * Matrix.CreateTranslation(pos);
            // Scale is multiplied in front, so it applies before the flip and placement.
            if (m_scale.HasValue)
                finalMatrix = m_scale.Value * finalMatrix;
            System.Windows.Media.Color c = System.Windows.Media.Colors.White;
            if (m_colorComponent != null)
                c = m_colorComponent.getColor();
            m_character.breakWithAnimator(finalMatrix, m_animationState, new Vector3(5.0f, 5.0f, 0.0f), (float)Math.PI, manager, c);
        }

        public override void unregisterAll()
        {
            // Takes the lines off the canvas before deregistering. The single-argument overload
            // below only deregisters and leaves the lines in place.
            m_character.unrenderWithAnimator(m_animationState, getGameResource().getCanvas());
            unregisterAll(false);
        }

        public void unregisterAll(bool deactivation)
        {
            getGameResource().getRenderScene().deregisterRenderable(this, 1);
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public void setFlip(bool flip)
        {
            m_flip = flip;
        }

        public bool isFlipped()
        {
            return m_flip;
        }

        public void setEnabled(string part, bool enabled)
        {
            m_animationState.getCurrentState(part).m_enabled = enabled;
        }

        public override void sendMessage(Message msg)
        {
            // Explodes only while active and only if the root is not already marked for delete.
            if (msg is MessageDestroyed && m_active && !getRootObject().isMarkedForDelete())
            {
                explode();
            }
            if (msg is MessageActivate)
            {
                // A repeated Activate is ignored, so the component is never registered twice.
                // Deactivate is guarded the same way.
                if (m_active)
                    return;
                m_active = true;
                registerAll(true);
            }
            if (msg is MessageDeactivate)
            {
                if (!m_active)
                    return;
                m_active = false;
                unregisterAll(true);
            }
        }

        public void render(Camera c)
        {
            Vector3 pos = m_positionComponent.getPosition();
            // Z is zeroed so the position's depth does not reach the 2D screen transform.
            pos.Z = 0.0f;
            Matrix finalMatrix;
            if (!m_flip)
                finalMatrix = m_positionComponent.getMatrix() * Matrix.CreateTranslation(pos) * c.get();
            else
                finalMatrix = Matrix.CreateScale(-1.0f, 1.0f, 1.0f) * m_positionComponent.getMatrix() * Matrix.CreateTranslation(pos) * c.get();
            if (m_scale.HasValue)
                finalMatrix = m_scale.Value * finalMatrix;
            System.Windows.Media.Color color = System.Windows.Media.Colors.White;
            if (m_colorComponent != null)
                color = m_colorComponent.getColor();
            m_animationState.render(finalMatrix, color);
            // Joints are drawn from the same matrix and Animator state as the parts, after the
            // parts are updated.
            m_character.renderJoints(finalMatrix, m_animationState, color);
        }

        public void update(double dt)
        {
            // Speed-linked animations scale their step by the X of this velocity.
            m_animationState.update(dt, m_velocity);
        }

        public void setAnimation(string anim)
        {
            m_animationState.setAnimation(anim);
        }

        public override void linkup()
        {
            m_colorComponent = (ComponentColor)getRootObject().getComponent("color");
            m_healthComponent = (ComponentHealth)getRootObject().getComponent("health");
            // The position component is chosen by m_posIndex, read in componentInitialise.
            m_positionComponent = (ComponentPosition)getRootObject().getComponent("position", m_posIndex);
            m_character.renderWithAnimator(m_animationState, getGameResource().getCanvas());
            registerAll(false);
        }

        private void registerAll(bool reactivation)
        {
            getGameResource().getRenderScene().registerRenderable(this, 1);
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public void setFrame(string part, Frame f)
        {
            m_animationState.setFrame(part, f);
        }

        public void overridePartColor(string part, System.Windows.Media.Color c)
        {
            m_animationState.overrideColor(part, c);
        }

        public void resetPartColor(string part)
        {
            m_animationState.resetColor(part);
        }

        public void resetColor()
        {
            m_animationState.resetColor();
        }

        public Vector3 getNamedPoint(string shape, string point)
        {
            return m_character.getNamedPoint(shape, point);
        }

        public Matrix getShapeTransform(string shape)
        {
            return m_character.getShape(shape).m_transform;
        }

        public Frame getAnimationTransform(string shape)
        {
            // Returns the part's blended frame from the last update; it throws for an unknown
            // shape name.
            return m_animationState.getCurrentState(shape).m_currentFrame;
        }
    }
}
