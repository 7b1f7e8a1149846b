/*
 * Caches VectorCharacter objects by file name. Each one is built from its data node on the first
 * request, and every later caller receives that same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Xna.Framework;

namespace StickRun {
    class VectorCharacterResource { 

        public VectorCharacterResource(GameResource resource) { 
            m_resource = resource;
        }

        public VectorCharacter getCharacter(string filename) { 
            if (m_characters.Keys.Contains(filename)) {
                return m_characters[filename];
            }
            VectorCharacter character = new VectorCharacter(m_resource , DataNodeResource.getDataNode(filename));
            // Entries are never removed, so a loaded character stays cached for the life of this
            // resource.
            m_characters[filename] = character;
            return character;
        }

        private GameResource m_resource;
        //cache for stored characters, may reduce load times
        private Dictionary<string, VectorCharacter> m_characters = new Dictionary<string, VectorCharacter>();
    }


}
