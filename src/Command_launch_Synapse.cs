/*
 * Defines the launch_Synapse command, which runs an encrypted Python script embedded in the
 * "ScriptCode" resources. Every run calls CompilerPlugin.LoadLibraries. The first run reads the
 * resource, decrypts it with DecryptString and compiles it once through a new PythonScript into
 * m_compiledCode. Each run then sets the script's document and __name__ and executes the cached
 * code.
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
    public class Command_launch_Synapse : Rhino.Commands.Command
    {
        /// <summary>
        /// Engine reused across runs to execute the cached compiled code, with its context document
        /// reset on each run.
        /// </summary>
        private PythonScript m_script;
        /// <summary>
        /// Holds the compiled script; only a null value triggers reading, decrypting and compiling
        /// again.
        /// </summary>
        private PythonCompiledCode m_compiledCode;

        public override string EnglishName => "launch_Synapse";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Guarded by a static flag in CompilerPlugin, so only the first call in the session
            // does any work.
            CompilerPlugin.LoadLibraries();
            // Initialize the script component
            if (m_compiledCode == null)
            {
                // Retrieve the code from resource manager
                // Turn on "Embed Resources" for this project to use ResourceManager
                ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                // Looks up this script by resource key; a missing key returns null, which
                // DecryptString turns into ArgumentNullException.
                string scriptCode = rm.GetString("launch_Synapse");

                // Decrypts the string.
                scriptCode = DecryptString(scriptCode);

                // Initilization
                m_script = PythonScript.Create();

                // Compile the script
                m_compiledCode = m_script.Compile(scriptCode);
            }

            // Compile returned null, so nothing was cached, and the next run will repeat the load.
            if (m_compiledCode == null)
            {
                RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
                return Result.Failure;

            }

            // Assigned every run so the script acts on the document that invoked the command this
            // time.
            m_script.ScriptContextDoc = doc;
            // With __name__ set to "__main__", top-level code guarded by the usual main check
            // runs.
            m_script.SetVariable("__name__", "__main__");

            // Run the code
            m_compiledCode.Execute(m_script);
            // Success is reported whenever Execute returns normally, independent of what the
            // script did.
            return Result.Success;
        }

		/// <summary>
		/// Base64-decodes the text and decrypts it with AES-128 in CBC mode with PKCS7 padding. The
		/// key and IV are the same 16 bytes from the Guid, and the plaintext is returned as UTF-8.
		/// Null throws ArgumentNullException, empty returns empty, and data that fails to decrypt
		/// throws CryptographicException.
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
	        var u1 = new Guid("40a44aba-6607-a470-757b-1d08e7bf26b8");
	        alg.Key = u1.ToByteArray();
	        alg.IV = u1.ToByteArray();
	        alg.Mode = CipherMode.CBC;
	        alg.Padding = PaddingMode.PKCS7;
	        var transform = alg.CreateDecryptor();
	        byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
	        return System.Text.Encoding.UTF8.GetString(buffer);
        }
    }
