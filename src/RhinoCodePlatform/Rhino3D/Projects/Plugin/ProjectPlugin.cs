using System;
using System.Collections.Generic;
using System.Reflection;

using Rhino;
using Rhino.Commands;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  /// <summary>
  /// Shared runner of the project commands. In this version the code of a project command is held
  /// by the script command of the same name, with its own resource entry and key.
  /// </summary>
  static class ProjectPlugin
  {
    // One script command per project command identifier, so that its compiled code is kept.
    static readonly Dictionary<Guid, Command> s_scriptCommands = new Dictionary<Guid, Command>();

    public static void Initialize()
    {
      CompilerPlugin.LoadLibraries();
    }

    public static Result RunCode(Command command, Guid id, RhinoDoc doc, RunMode mode)
    {
      if (!s_scriptCommands.TryGetValue(id, out Command script))
        s_scriptCommands[id] = script = ScriptCommand(command.EnglishName);
      if (script == null)
      {
        // This version has no runner for C# scripts, so launchCS has no code here.
        RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", command.EnglishName);
        return Result.Failure;
      }
      // RunCommand is protected; it is reached the way the script commands reach the player.
      var method = typeof(Command).GetMethod("RunCommand", BindingFlags.Instance | BindingFlags.NonPublic);
      return (Result)method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, new object[] { doc, mode }, null);
    }

    static Command ScriptCommand(string name)
    {
      switch (name)
      {
        case "launch": return new Command_launch();
        case "launch_DKUI": return new Command_launch_DKUI();
        case "Test_RCP": return new Command_Test_RCP();
        case "Test_RCP_DKUI": return new Command_Test_RCP_DKUI();
        default: return null;
      }
    }
  }
}
