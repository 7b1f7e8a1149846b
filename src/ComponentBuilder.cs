/*
 * Factory registry that maps component type names to builders. Builder<T> creates T by reflection
 * and initialises it with baseInitialise followed by componentInitialise, passing the same
 * arguments to both. buildComponent looks up the name and returns null when no builder is
 * registered for it.
 */
using System;
using System.Collections.Generic;

namespace StickRun
{
    abstract class IBuilder
    {
        public abstract GameComponent build(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject);
    }

    class Builder<T> : IBuilder
        where T : GameComponent
    {
        public override GameComponent build(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            // Activator.CreateInstance needs a public parameterless constructor on T, or it throws
            // MissingMethodException.
            GameComponent gc = (GameComponent)Activator.CreateInstance(typeof(T));
            // Base initialisation runs first, so componentInitialise can already use the base
            // class's accessors.
            gc.baseInitialise(name, node, gameResource, objectManager, gameObject);
            gc.componentInitialise(name, node, gameResource, objectManager, gameObject);
            return gc;
        }
    }

    class ComponentBuilder
    {
        private static Dictionary<string, IBuilder> m_buildList = new Dictionary<string, IBuilder>();

        /// <summary>
        /// Registering a name again replaces the earlier builder.
        /// </summary>
        public static string registerBuilder(string name, IBuilder builder)
        {
            m_buildList[name] = builder;
            return name;
        }

        public static GameComponent buildComponent(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            IBuilder builder;
            if (!m_buildList.TryGetValue(name, out builder)) return null; // unregistered
            return builder.build(name, node, gameResource, objectManager, gameObject);
        }

    }
}
