// Stand-in for AutoCAD as a host program: loads the plug-in named first on the command line,
// runs each command named after it, then runs the message loop until the palette is closed.
// Usage: mono AutoCAD.exe PaletteSet.dll Smenu [Smenu ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD
{
    public static class Host
    {
        public static void Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            // One instance of each class that defines commands, kept as AutoCAD keeps one a document.
            Dictionary<Type, object> instances = new Dictionary<Type, object>();
            for (int i = 1; i < args.Length; i++)
            {
                MethodInfo command = FindCommand(plugin, args[i]);
                if (command == null)
                {
                    Console.WriteLine("Unknown command \"" + args[i] + "\".");
                    continue;
                }
                object instance;
                if (!instances.TryGetValue(command.DeclaringType, out instance))
                {
                    instance = Activator.CreateInstance(command.DeclaringType);
                    instances.Add(command.DeclaringType, instance);
                }
                command.Invoke(instance, null);
            }
            if (System.Windows.Forms.Application.OpenForms.Count > 0)
            {
                System.Windows.Forms.Application.Run(System.Windows.Forms.Application.OpenForms[0]);
            }
        }

        private static MethodInfo FindCommand(Assembly plugin, string name)
        {
            foreach (Type type in plugin.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (attribute != null && string.Equals(attribute.GlobalName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
