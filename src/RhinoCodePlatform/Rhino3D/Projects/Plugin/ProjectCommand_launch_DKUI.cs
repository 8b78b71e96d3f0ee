/*
 * Declares the launch_DKUI Rhino command with the script-runner style. It holds a fixed GUID that
 * RunCommand passes to ProjectPlugin.RunCode, and exposes a static Instance.
 */
using System;

using Rhino;
using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public partial class ProjectCommand_launch_DKUI : Rhino.Commands.Command
  {
    /// <summary>
    /// Fixed id, handed to ProjectPlugin.RunCode together with this command.
    /// </summary>
    public System.Guid CommandId { get; } = new System.Guid("0383e29d-5e6a-43bd-91ae-aa0e0a721b24");

    public ProjectCommand_launch_DKUI()
    {
      // Each construction overwrites Instance, so it refers to the latest instance and stays null
      // until one exists.
      Instance = this;
    }
    public static ProjectCommand_launch_DKUI Instance { get; private set; }

    public override string EnglishName
    {
      get
      {
        return "launch_DKUI";
      }
    }
    protected override string CommandContextHelpUrl
    {
      get
      {
        return "";
      }
    }
  }
}
