using System;

using Rhino;
using Rhino.Commands;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  /// <summary>
  /// This represents an auto-generated command class named `launch`.
  /// </summary>
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class ProjectCommand_launch : Command
  {
    /// <summary>
    /// This GUID is passed to ProjectPlugin.RunCode to pick which script runs, so it must stay
    /// unique and unchanged across builds.
    /// </summary>
    public Guid CommandId { get; } = new Guid("28e8a60a-8081-43a9-b83b-99656ce94c1e");

    public ProjectCommand_launch()
    {
      // Instance holds whichever object was constructed last; it stays null until the constructor
      // runs.
      Instance = this;
    }

    ///<summary>The only instance of the launch command.</summary>
    public static ProjectCommand_launch Instance { get; private set; }

    public override string EnglishName => "launch";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Initialize runs before RunCode on every invocation, so the plug-in is prepared even when
      // this command is the first to run.
      ProjectPlugin.Initialize();

      return ProjectPlugin.RunCode(this, CommandId, doc, mode);
    }
  }
}
