// Stand-in of RhinoCommon's Python script runner: only the members that src/ calls, handed on to
// IronPython, which compiles and runs the scripts for real.
using System;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Rhino.Runtime
{
  public class PythonScript
  {
    static readonly ScriptEngine s_engine = CreateEngine();
    // Scripts reach the document as scriptcontext.doc after "import scriptcontext", as in Rhino.
    static readonly ScriptScope s_scriptcontext = Python.CreateModule(s_engine, "scriptcontext");
    readonly ScriptScope m_scope = s_engine.CreateScope();

    public RhinoDoc ScriptContextDoc { get; set; }

    public static PythonScript Create() => new PythonScript();

    /// <summary>Null, after writing why, when the script does not compile.</summary>
    public PythonCompiledCode Compile(string script)
    {
      try
      {
        // Compiled as statements, not as a file, so that the __name__ set on the scope stays.
        return new PythonCompiledCode(s_engine.CreateScriptSourceFromString(script, SourceCodeKind.Statements).Compile());
      }
      catch (SyntaxErrorException e)
      {
        RhinoApp.WriteLine($"SyntaxError: {e.Message} (line {e.Line})");
        return null;
      }
    }

    public void SetVariable(string name, object value) => m_scope.SetVariable(name, value);

    internal void Execute(CompiledCode code)
    {
      s_scriptcontext.SetVariable("doc", ScriptContextDoc);
      code.Execute(m_scope);
    }

    static ScriptEngine CreateEngine()
    {
      var engine = Python.CreateEngine();
      engine.GetSysModule().SetVariable("stdout", new StandardOutput());
      return engine;
    }
  }

  public class PythonCompiledCode
  {
    readonly CompiledCode m_code;

    internal PythonCompiledCode(CompiledCode code) => m_code = code;

    public void Execute(PythonScript script) => script.Execute(m_code);
  }

  /// <summary>
  /// The scripts' sys.stdout: what they print goes to Console.Out as it is at the time, like
  /// RhinoApp.WriteLine.
  /// </summary>
  public class StandardOutput
  {
    public void write(string text) => Console.Out.Write(text);
  }
}
