using System;

using Rhino;
using Rhino.Commands;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  /// <summary>
  /// This represents an auto-generated command class named `launchCS`.
  /// </summary>
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class ProjectCommand_launchCS : Command
  {
    /// <summary>
    /// RunCode uses this GUID to find the script, so it must differ from the other commands'
    /// identifiers.
    /// </summary>
    public Guid CommandId { get; } = new Guid("daab14e0-5638-444b-99b2-c4f94654c335");

    public ProjectCommand_launchCS()
    {
      Instance = this;
    }

    ///<summary>The only instance of the launchCS command.</summary>
    public static ProjectCommand_launchCS Instance { get; private set; }

    public override string EnglishName => "launchCS";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Initialize must come before RunCode, which depends on the plug-in being prepared.
      ProjectPlugin.Initialize();

      return ProjectPlugin.RunCode(this, CommandId, doc, mode);
    }
  }
}
