using System;

using Rhino;
using Rhino.Commands;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  /// <summary>
  /// This represents an auto-generated command class named `Test_RCP`.
  /// </summary>
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class ProjectCommand_Test_RCP : Command
  {
    /// <summary>
    /// RunCode selects the script by this GUID; changing it breaks the link between this command
    /// and its script.
    /// </summary>
    public Guid CommandId { get; } = new Guid("afc6a714-8a48-45e6-9923-6cd47b8f3e50");

    public ProjectCommand_Test_RCP()
    {
      Instance = this;
    }

    ///<summary>The only instance of the Test_RCP command.</summary>
    public static ProjectCommand_Test_RCP Instance { get; private set; }

    public override string EnglishName => "Test_RCP";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      ProjectPlugin.Initialize();

      return ProjectPlugin.RunCode(this, CommandId, doc, mode);
    }
  }
}
