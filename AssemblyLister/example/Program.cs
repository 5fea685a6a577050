/*
 * Prints the full name of every assembly that Lister.AllAssemblies yields, one per console line.
 */
using System;
using System.Reflection;
using AssemblyLister;

namespace AssemblyLister.Example
{
    public static class Program
    {
        public static void Main()
        {
            foreach (Assembly assembly in Lister.AllAssemblies)
            {
                Console.WriteLine(assembly.FullName);
            }
        }
    }
}
