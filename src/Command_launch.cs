/*
 * Runs a Python script, stored encrypted in the assembly's "ScriptCode" resources, as the Rhino
 * command "launch". RunCommand first calls CompilerPlugin.LoadLibraries. On the first run it reads
 * the resource, decrypts it with DecryptString, creates a PythonScript and compiles the text once
 * into m_compiledCode. Each run then binds the current document and sets __name__ to "__main__"
 * before executing the cached compiled code.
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
    public class Command_launch : Rhino.Commands.Command
    {
        /// <summary>
        /// Script engine instance created together with the compiled code, and reused on every run
        /// so it can execute that code.
        /// </summary>
        private PythonScript m_script;
        /// <summary>
        /// Cached compiled script; while it stays null, the resource is read, decrypted and
        /// compiled again on the next run.
        /// </summary>
        private PythonCompiledCode m_compiledCode;

        public override string EnglishName => "launch";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Its static flag makes the call do work only once per session, even though every
            // command calls it on every run.
            CompilerPlugin.LoadLibraries();
            // Initialize the script component
            if (m_compiledCode == null)
            {
                // Retrieve the code from resource manager
                // Turn on "Embed Resources" for this project to use ResourceManager
                ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                // Resource key for this script; a missing entry gives null, which DecryptString
                // rejects with ArgumentNullException before compilation.
                string scriptCode = rm.GetString("launch");

                // Decrypts the string.
                scriptCode = DecryptString(scriptCode);

                // Initilization
                m_script = PythonScript.Create();

                // Compile the script
                m_compiledCode = m_script.Compile(scriptCode);
            }

            // Reached after a compile that returned null; the field stays null, so the next run
            // repeats the load.
            if (m_compiledCode == null)
            {
                RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
                return Result.Failure;

            }

            // Rebinds the script context to the document of this run, because the engine instance
            // persists across runs.
            m_script.ScriptContextDoc = doc;
            // Setting __name__ to "__main__" makes any "if __name__ == '__main__':" block in the
            // script execute.
            m_script.SetVariable("__name__", "__main__");

            // Run the code
            m_compiledCode.Execute(m_script);
            // Returns Success whenever Execute returns normally, whatever the script did.
            return Result.Success;
        }

		/// <summary>
		/// Base64-decodes the text and decrypts it with AES-128 in CBC mode with PKCS7 padding.
		/// Both key and IV are the 16 bytes of the Guid, and the plaintext is read as UTF-8. Null
		/// throws ArgumentNullException, empty returns an empty string, and undecryptable data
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
	        var u1 = new Guid("2c41fcab-e5e6-df30-63b0-dc9bf4e02bb3");
	        alg.Key = u1.ToByteArray();
	        alg.IV = u1.ToByteArray();
	        alg.Mode = CipherMode.CBC;
	        alg.Padding = PaddingMode.PKCS7;
	        var transform = alg.CreateDecryptor();
	        byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
	        return System.Text.Encoding.UTF8.GetString(buffer);
        }
    }
