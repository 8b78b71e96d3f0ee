// Stand-in of RhinoCommon, Rhino's SDK: only the members that src/ calls, and the two that the
// stand-in host (Host.cs) uses to load a plug-in and run its commands. Not Rhino itself.
using System;
using Grasshopper;

namespace Rhino
{
  public class RhinoDoc
  {
  }

  public static class RhinoApp
  {
    // Rhino's command line is standard output here.
    public static void WriteLine(string message) => Console.WriteLine(message);

    public static void WriteLine(string format, object arg0) => Console.WriteLine(format, arg0);

    /// <summary>Grasshopper's plug-in object for "Grasshopper", null for any other name.</summary>
    public static object GetPlugInObject(string plugin) => plugin == "Grasshopper" ? new GrasshopperPlayer() : null;
  }
}

namespace Rhino.Commands
{
  public enum Result { Success, Failure }

  public enum RunMode { Interactive }

  [Flags]
  public enum Style { Hidden = 1, ScriptRunner = 2 }

  [AttributeUsage(AttributeTargets.Class)]
  public class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles)
    {
    }
  }

  public abstract class Command
  {
    public abstract string EnglishName { get; }

    protected virtual string CommandContextHelpUrl => string.Empty;

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);
  }
}

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { Success }

  public abstract class PlugIn
  {
    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

    internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);
  }
}
