using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AssemblyLister
{
    public static class Lister
    {
        /// <summary>
        /// Gets a list of all assemblies loaded in the current application domain and their references (recursively)
        /// </summary>
        public static IEnumerable<Assembly> AllAssemblies
        {
            get
            {
                // One set is shared across every root assembly, so an assembly reachable from
                // several roots is yielded once; the set lives per enumeration, so enumerating the
                // property, or a sequence kept from it, twice lists everything again.
                var seen = new HashSet<string>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(asm => DeepWalkReferences(asm, seen)))
                    yield return assembly;
            }
        }

        /// <summary>
        /// Gets a list of all referenced assemblies, and referenced assemblies from any
        /// directly or indirectly referenced assemblies.
        /// </summary>
        /// <param name="assembly">The assembly to inspect</param>
        private static IEnumerable<Assembly> DeepWalkReferences(this Assembly assembly, HashSet<string> seen = null)
        {
            seen = seen ?? new HashSet<string>();

            // Note: if the full name is already in the hashset (meaning we've seen it already),
            // Add will return false and we return an empty enumerable.
            if (!seen.Add(assembly.FullName))
                return Enumerable.Empty<Assembly>();

            var names = new List<Assembly>() { assembly };
            foreach (var referenced in assembly.GetReferencedAssemblies())
            {
                if (!seen.Contains(referenced.FullName))
                {
                    // This can throw if a referenced assembly cannot be found, which ends the
                    // whole enumeration.
                    var referencedAssembly = Assembly.Load(referenced);
                    names.AddRange(DeepWalkReferences(referencedAssembly, seen));
                }
            }

            // The list is filled eagerly, so the whole reference tree under this root is loaded
            // before anything is yielded.
            return names;
        }
    }
}
