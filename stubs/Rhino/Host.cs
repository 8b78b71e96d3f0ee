// Stand-in of the Rhino host program: loads one plug-in assembly, registers its commands and runs
// the command names typed on standard input, as Rhino's command line does. Not Rhino itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino
{
  public static class Host
  {
    /// <summary>The registered commands, by EnglishName.</summary>
    public static readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>();
    // One document for the whole session.
    static readonly RhinoDoc s_doc = new RhinoDoc();

    static int Main(string[] args)
    {
      if (!Load(Assembly.LoadFrom(args[0])))
        return 1;
      Console.Write("Command: ");
      for (string line; (line = Console.ReadLine()) != null; Console.Write("Command: "))
        RunLine(line.Trim());
      Console.WriteLine();
      return 0;
    }

    /// <summary>
    /// Creates the assembly's one PlugIn class and loads it, then registers one instance of each of
    /// its commands; a name that is registered already keeps the first.
    /// </summary>
    public static bool Load(Assembly assembly)
    {
      var plugIn = (PlugIn)Activator.CreateInstance(assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(PlugIn))));
      string errorMessage = string.Empty;
      if (plugIn.Load(ref errorMessage) != LoadReturnCode.Success)
      {
        Console.WriteLine("{0} could not be loaded: {1}", assembly.GetName().Name, errorMessage);
        return false;
      }
      foreach (var type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract))
      {
        var command = (Command)Activator.CreateInstance(type);
        if (!Commands.TryAdd(command.EnglishName, command))
          Console.WriteLine("{0} is not added: a command named {1} is registered already.", type.FullName, command.EnglishName);
      }
      return true;
    }

    public static Result Run(Command command) => command.Run(s_doc, RunMode.Interactive);

    static void RunLine(string name)
    {
      if (name.Length == 0)
        return;
      if (!Commands.TryGetValue(name, out var command))
      {
        Console.WriteLine("Unknown command: {0}", name);
        return;
      }
      try
      {
        Console.WriteLine("{0}: {1}", name, Run(command));
      }
      catch (Exception e)
      {
        // Rhino reports a failing command and stays up.
        Console.WriteLine("{0}: {1}: {2}", name, e.GetType().Name, e.Message);
      }
    }
  }
}
