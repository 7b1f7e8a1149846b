/*
 * Stores an object's position and Z rotation, along with a base pose used on reset, a locked
 * snapshot and a camera offset. Teleport messages overwrite position and rotation. A reset on a
 * primary component turns the base pose into a teleport sent through the root object. serialise
 * and deserialise must keep the same field order, since the binary layout has no tags.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentPosition : GameComponent
    {
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            DataNode xNode = node.getNode("x");
            // Each missing coordinate defaults to 0.
            float x = xNode != null ? xNode.getValueF() : 0.0f;

            DataNode yNode = node.getNode("y");
            float y = yNode != null ? yNode.getValueF() : 0.0f;

            DataNode zNode = node.getNode("z");
            float z = zNode != null ? zNode.getValueF() : 0.0f;

            DataNode rxNode = node.getNode("rx");
            float rx = rxNode != null ? rxNode.getValueF() : 0.0f;

            DataNode ryNode = node.getNode("ry");
            float ry = ryNode != null ? ryNode.getValueF() : 0.0f;

            DataNode rzNode = node.getNode("rz");
            float rz = rzNode != null ? rzNode.getValueF() : 0.0f;

            m_basePosition = m_position = new Vector3(x, y, z);

            // Rotation is about Z only, built from rz in degrees; the base and live rotations
            // start equal.
            m_baseRotation = m_rotation = Matrix.CreateRotationZ(MathHelper.ToRadians(rz));

            // primary defaults to true; only primary components answer a reset.
            m_primary=true;
            if (node.getNode("primary")!=null)
                m_primary=node.getNode("primary").getValueB();

            // The locked snapshot holds the initial pose until lockPos is called.
            m_lockPos = m_position;
            m_lockRot = m_rotation;

            // Without cx the camera bias stays the zero vector; with it, cx, cy and cz are read
            // together.
            if (node.getNode("cx") != null)
            {
                m_cameraBias = node.getVector("cx", "cy", "cz");
            }
        }

        public Vector3 getPosition()
        {
            return m_position;
        }

        public Vector3 getCameraBias()
        {
            return m_cameraBias;
        }

        public Vector3 getBasePosition()
        {
            return m_basePosition;
        }

        public Matrix getMatrix()
        {
            return m_rotation;
        }

        public void setMatrix(Matrix rot)
        {
            m_rotation = rot;
        }

        public void setPosition(Vector3 pos)
        {
            m_position = pos;
        }

        public void setBasePosition(Vector3 pos)
        {
            m_basePosition = pos;
        }

        public override void linkup()
        {
        }

        public override void unregisterAll()
        {
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageTeleport)
            {
                MessageTeleport teleMsg = (MessageTeleport)msg;

                m_position = teleMsg.getPosition();
                float ang = teleMsg.getAngle();

                // Teleport angles are in radians, unlike the degrees of the rz setting.
                m_rotation = Matrix.CreateRotationZ(ang);
            }

            if (msg is MessageReset && m_primary)
            {
                // what's the world angle of our default dir?
                Vector2 defaultFacing=Vector2.Transform(new Vector2(1,0),m_baseRotation);
                float ang = (float)Math.Atan2(defaultFacing.Y,defaultFacing.X);

                    MessageTeleport tele=new MessageTeleport(m_basePosition, ang);
                    // A reset goes through a teleport sent to the root object rather than
                    // assigning the fields here.
                    getRootObject().sendMessage(tele);
                
            }
        }

        /// <summary>
        /// Snapshots the current pose for later reads through getLockPos and getLockRot.
        /// </summary>
        public void lockPos()
        {
            m_lockPos = m_position;
            m_lockRot = m_rotation;
        }

        public Vector3 getLockPos()
        {
            return m_lockPos;
        }

        public Matrix getLockRot()
        {
            return m_lockRot;
        }

        /// <summary>
        /// Writes 22 floats, 88 bytes: position, base position, then the rotation matrix column by
        /// column (M11, M21, M31, M41 and so on). Base rotation, locked pose, camera bias and
        /// primary are not saved.
        /// </summary>
        public override void serialise(BinaryWriter bw)
        {
            bw.Write(m_position.X);
            bw.Write(m_position.Y);
            bw.Write(m_position.Z);

            bw.Write(m_basePosition.X);
            bw.Write(m_basePosition.Y);
            bw.Write(m_basePosition.Z);

            bw.Write(m_rotation.M11);
            bw.Write(m_rotation.M21);
            bw.Write(m_rotation.M31);
            bw.Write(m_rotation.M41);

            bw.Write(m_rotation.M12);
            bw.Write(m_rotation.M22);
            bw.Write(m_rotation.M32);
            bw.Write(m_rotation.M42);

            bw.Write(m_rotation.M13);
            bw.Write(m_rotation.M23);
            bw.Write(m_rotation.M33);
            bw.Write(m_rotation.M43);

            bw.Write(m_rotation.M14);
            bw.Write(m_rotation.M24);
            bw.Write(m_rotation.M34);
            bw.Write(m_rotation.M44);
        }

        /// <summary>
        /// Reads in exactly the order serialise writes; reordering either side corrupts every field
        /// after the change.
        /// </summary>
        public override void deserialise(BinaryReader br)
        {
            m_position.X = br.ReadSingle();
            m_position.Y = br.ReadSingle();
            m_position.Z = br.ReadSingle();

            m_basePosition.X = br.ReadSingle();
            m_basePosition.Y = br.ReadSingle();
            m_basePosition.Z = br.ReadSingle();

            m_rotation.M11 = br.ReadSingle();
            m_rotation.M21 = br.ReadSingle();
            m_rotation.M31 = br.ReadSingle();
            m_rotation.M41 = br.ReadSingle();

            m_rotation.M12 = br.ReadSingle();
            m_rotation.M22 = br.ReadSingle();
            m_rotation.M32 = br.ReadSingle();
            m_rotation.M42 = br.ReadSingle();

            m_rotation.M13 = br.ReadSingle();
            m_rotation.M23 = br.ReadSingle();
            m_rotation.M33 = br.ReadSingle();
            m_rotation.M43 = br.ReadSingle();

            m_rotation.M14 = br.ReadSingle();
            m_rotation.M24 = br.ReadSingle();
            m_rotation.M34 = br.ReadSingle();
            m_rotation.M44 = br.ReadSingle();
        }


        Vector3 m_position;

        /// <summary>
        /// Target of a reset; changed by setBasePosition and deserialise.
        /// </summary>
        Vector3 m_basePosition;

        Vector3 m_lockPos;

        Matrix m_rotation;
        Matrix m_baseRotation;

        Matrix m_lockRot;

        Vector3 m_cameraBias;


        bool m_primary;
    }
}
