/*
 * Handles the launch_DKUI command by initializing the project plugin and passing this command, its
 * id, document and run mode to RunCode.
 */
using Rhino;
using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  public partial class ProjectCommand_launch_DKUI : Rhino.Commands.Command
  {
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)     {
      // Called on every run, always before RunCode.
      ProjectPlugin.Initialize();
      return ProjectPlugin.RunCode(this, CommandId, doc, mode);
    }
  }
}
