// Stand-in of Grasshopper, part of the Rhino host program, and of its GH_IO archive: only what
// src/ calls. The archive keeps a definition's bytes as they are; the player reports what it was
// handed. Neither reads nor solves a definition.
using System.Text;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;

namespace GH_IO.Serialization
{
  public class GH_Archive
  {
    byte[] m_definition;

    /// <summary>Keeps the bytes; says whether there were any.</summary>
    public bool Deserialize_Binary(byte[] archive)
    {
      m_definition = archive.Length > 0 ? archive : null;
      return m_definition != null;
    }

    public bool Deserialize_Xml(string archive) => Deserialize_Binary(Encoding.UTF8.GetBytes(archive));

    public bool ExtractObject(GH_Document document, string name)
    {
      if (name != "Definition")
        return false;
      document.Definition = m_definition;
      return m_definition != null;
    }
  }
}

namespace Grasshopper.Kernel
{
  public class GH_Document
  {
    internal byte[] Definition;
    internal bool SolutionExpired;

    public void ExpireSolution() => SolutionExpired = true;
  }
}

namespace Grasshopper
{
  /// <summary>Grasshopper's plug-in object, with its player.</summary>
  public class GrasshopperPlayer
  {
    public Result RunAsCommand(GH_Document document, Command command, RhinoDoc doc, RunMode mode)
    {
      if (document.Definition == null)
      {
        RhinoApp.WriteLine("Grasshopper player: {0} has no definition", command.EnglishName);
        return Result.Failure;
      }
      document.SolutionExpired = false;
      RhinoApp.WriteLine($"Grasshopper player: {command.EnglishName} ran a definition of {document.Definition.Length} bytes");
      return Result.Success;
    }
  }
}
