using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

namespace Lunar.Script.Runtime {

    /// <summary>
    /// Registry of concrete Node subclasses keyed by class name, built on first access.
    /// </summary>
    public static class NodeTypes {

        static Dictionary<string, NodeInfo> _nodes = null;

        /// <summary>
        /// List of all the node available types found in the project.
        /// </summary>
        public static Dictionary<string, NodeInfo> nodes {
            get
            {
                if (_nodes == null) FetchNodes();
                return _nodes;
            }
        }

        /// <summary>
        /// Reflects all the node types and fetch data.
        /// </summary>
        public static void FetchNodes() {
            _nodes = new Dictionary<string, NodeInfo>();

            // Scans assemblies whose full name contains "Assembly", and adds this assembly if it
            // does not match.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(
                assembly => assembly.FullName.Contains("Assembly"))
                .ToList();

            if (!assemblies.Contains(Assembly.GetExecutingAssembly()))
            {
                assemblies.Add(Assembly.GetExecutingAssembly());
            }

            foreach (Assembly assembly in assemblies)
            {
                // Every concrete Node subclass must carry NodeAttribute, whose text becomes
                // NodeInfo.path. Class names must be unique across the scanned assemblies, because
                // Dictionary.Add throws on a repeated key.
                foreach (var type in assembly.GetTypes().Where(T => T.IsClass && !T.IsAbstract && T.IsSubclassOf(typeof(Node)))) {
                    var info = type.GetCustomAttributes(typeof(NodeAttribute), false);
                    NodeAttribute attribute = info[0] as NodeAttribute;
                    nodes.Add(type.Name, new NodeInfo(type, type.Name, attribute.contextText));
                }
            }
        }

        public struct NodeInfo {
            public Type type;
            public string name;
            public string path;

            /// <summary>
            /// Create a new NodeInfo structure
            /// </summary>
            /// <param name="type">Type of node</param>
            /// <param name="name">Name of node</param>
            /// <param name="path">Context path of node</param>
            public NodeInfo(Type type, string name, string path) {
                this.type = type;
                this.name = name;
                this.path = path;
            }
        }

        /// <summary>
        /// Create a new node based on name
        /// </summary>
        /// <param name="ID">Name of the node</param>
        public static Node CreateNode(string ID) {
            if (!nodes.ContainsKey(ID))
                return null;

            Type type = nodes[ID].type;
            return (Node)Activator.CreateInstance(type);
        }


        }
}
