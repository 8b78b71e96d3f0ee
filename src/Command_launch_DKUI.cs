/*
 * Provides the launch_DKUI command, which runs a Python script held encrypted in the "ScriptCode"
 * resources. Each run calls CompilerPlugin.LoadLibraries. The first run also decrypts the resource
 * text with DecryptString and compiles it into m_compiledCode with a new PythonScript. Later runs
 * reuse both, rebinding the document and setting __name__ before executing.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
#region Usings
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using System.Security.Cryptography;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System.Runtime.CompilerServices;
using Rhino.Geometry.Intersect;
using GH_IO.Serialization;
#endregion


    /// <summary>Rhino command for running an embedded Python script from within Rhino as a command.</summary>
    [CommandStyle(Style.ScriptRunner)]
    public class Command_launch_DKUI : Rhino.Commands.Command
    {
        /// <summary>
        /// Engine used to compile and later run the script, and its context document is reset on
        /// each run.
        /// </summary>
        private PythonScript m_script;
        /// <summary>
        /// Compiled form kept across runs, so recompiling happens only while it is still null.
        /// </summary>
        private PythonCompiledCode m_compiledCode;

        public override string EnglishName => "launch_DKUI";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The call is guarded by a static flag in CompilerPlugin, so its body runs at most
            // once per session.
            CompilerPlugin.LoadLibraries();
            // Initialize the script component
            if (m_compiledCode == null)
            {
                // Retrieve the code from resource manager
                // Turn on "Embed Resources" for this project to use ResourceManager
                ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                // Names this script's resource entry; null from a missing key makes DecryptString
                // throw before a script is created.
                string scriptCode = rm.GetString("launch_DKUI");

                // Decrypts the string.
                scriptCode = DecryptString(scriptCode);

                // Initilization
                m_script = PythonScript.Create();

                // Compile the script
                m_compiledCode = m_script.Compile(scriptCode);
            }

            // A null compile result leads here, and because nothing is cached the next run tries
            // the whole load again.
            if (m_compiledCode == null)
            {
                RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
                return Result.Failure;

            }

            // Assigned every run, since the cached engine would otherwise still point at the
            // previous document.
            m_script.ScriptContextDoc = doc;
            // Sets __name__ so that code guarded by "if __name__ == '__main__':" runs as it would
            // when launched directly.
            m_script.SetVariable("__name__", "__main__");

            // Run the code
            m_compiledCode.Execute(m_script);
            // Success reflects only that Execute returned without throwing.
            return Result.Success;
        }

		/// <summary>
		/// Base64-decodes the text and decrypts it with AES-128 in CBC mode with PKCS7 padding,
		/// using one 16-byte Guid array as both key and IV, then returns the bytes as UTF-8 text.
		/// Null input throws, empty input returns empty, and a padding mismatch throws
		/// CryptographicException.
		/// </summary>
		private string DecryptString(string text)
        {
			if (text == null)
				throw new ArgumentNullException("text");
			if (text.Length == 0)
				return string.Empty;

	        var bytes = Convert.FromBase64String(text);
	        var alg = new RijndaelManaged();
	        alg.KeySize = 128;
	        alg.BlockSize = 128;
	        var u1 = new Guid("02df0113-63ed-f93c-3673-3d1274e2795d");
	        alg.Key = u1.ToByteArray();
	        alg.IV = u1.ToByteArray();
	        alg.Mode = CipherMode.CBC;
	        alg.Padding = PaddingMode.PKCS7;
	        var transform = alg.CreateDecryptor();
	        byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
	        return System.Text.Encoding.UTF8.GetString(buffer);
        }
    }
