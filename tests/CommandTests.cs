using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using RhinoCodePlatform.Rhino3D.Projects.Plugin;
using Xunit;

// The plug-in is loaded and its commands are run through the stand-in host's own code, on the test
// input in ScriptCode.resx. The tests read standard output, so they stay in this one class, which
// xunit runs one test at a time.
public class CommandTests
{
  static readonly bool s_loaded;

  static CommandTests()
  {
    // Host.Load adds to the static Host.Commands, so it must run only once; a second load would
    // report every name as already registered.
    s_loaded = Host.Load(typeof(CompilerPlugin).Assembly);
  }

  static string Run(Command command, out Result result)
  {
    var output = new StringWriter();
    var console = Console.Out;
    // Console.Out is swapped for a StringWriter so that RhinoApp.WriteLine and Python print both
    // land in the captured text.
    Console.SetOut(output);
    try
    {
      result = Host.Run(command);
    }
    finally
    {
      // Restoring the writer in finally keeps a throwing command from leaving later tests writing
      // into this test's writer.
      Console.SetOut(console);
    }
    return output.ToString();
  }

  [Fact]
  public void LoadRegistersEveryCommandName()
  {
    Assert.True(s_loaded);
    // Ordinal order puts every uppercase name before every lowercase one, so "Test_RCP..." ('T',
    // 0x54) sorts ahead of "launch..." ('l', 0x6C).
    Assert.Equal(
      new[] { "Test_RCP", "Test_RCP_DKUI", "Test_RCP_HumanUI", "Test_RCP_Synapse", "Test_RCP_UIPlus",
              "launch", "launchCS", "launch_DKUI", "launch_HumanUI", "launch_Synapse", "launch_UIplus" },
      Host.Commands.Keys.OrderBy(name => name, StringComparer.Ordinal));
  }

  [Theory]
  [InlineData("launch")]
  [InlineData("launch_DKUI")]
  [InlineData("launch_HumanUI")]
  [InlineData("launch_Synapse")]
  [InlineData("launch_UIplus")]
  public void PythonCommandRunsItsScriptAndKeepsItCompiled(string name)
  {
    // The script counts its runs in its own scope, which lives as long as the compiled code.
    Assert.Equal($"{name} __main__ True 1\n", Run(Host.Commands[name], out Result first));
    Assert.Equal(Result.Success, first);
    Assert.Equal($"{name} __main__ True 2\n", Run(Host.Commands[name], out Result second));
    Assert.Equal(Result.Success, second);
  }

  [Theory]
  [InlineData("Test_RCP", 10)]
  [InlineData("Test_RCP_DKUI", 20)]
  [InlineData("Test_RCP_HumanUI", 30)]
  [InlineData("Test_RCP_Synapse", 40)]
  [InlineData("Test_RCP_UIPlus", 50)]
  public void DefinitionCommandHandsItsDefinitionToThePlayer(string name, int size)
  {
    var command = Host.Commands[name];
    var kept = command.GetType().GetField("_ghDoc", BindingFlags.Instance | BindingFlags.NonPublic);
    string line = $"Grasshopper player: {name} ran a definition of {size} bytes\n";
    Assert.Equal(line, Run(command, out Result first));
    Assert.Equal(Result.Success, first);
    var document = kept.GetValue(command);
    Assert.Equal(line, Run(command, out Result second));
    Assert.Equal(Result.Success, second);
    // Assert.Same shows the second run reused the same _ghDoc object.
    Assert.Same(document, kept.GetValue(command));
  }

  [Fact]
  public void ProjectCommandsRunTheScriptCommandOfTheirName()
  {
    var twins = new (Command project, Command script)[]
    {
      (new ProjectCommand_launch(), new Command_launch()),
      (new ProjectCommand_launch_DKUI(), new Command_launch_DKUI()),
      (new ProjectCommand_Test_RCP(), new Command_Test_RCP()),
      (new ProjectCommand_Test_RCP_DKUI(), new Command_Test_RCP_DKUI()),
    };
    foreach (var (project, script) in twins)
    {
      // Comparing whole outputs means a project command must print exactly what its same-named
      // script command prints.
      Assert.Equal(Run(script, out Result expected), Run(project, out Result result));
      Assert.Equal(Result.Success, expected);
      Assert.Equal(Result.Success, result);
    }
    // launchCS has no script command, so ScriptCommand returns null; that null is cached too, so
    // every later run also fails.
    Assert.Equal("The script code for launchCS could not be retrieved or compiled.\n", Run(new ProjectCommand_launchCS(), out Result csResult));
    Assert.Equal(Result.Failure, csResult);
  }
}
