/*
 * Provides the launch_UIplus command, which decrypts a Python script from the assembly's
 * "ScriptCode" resources and runs it. RunCommand calls CompilerPlugin.LoadLibraries on every run.
 * It decrypts and compiles the script with a new PythonScript only while m_compiledCode is null.
 * Each run then binds the active document, sets __name__ and executes the cached compiled code.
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
    public class Command_launch_UIplus : Rhino.Commands.Command
    {
        /// <summary>
        /// Engine that compiled the script and executes it on each run, and it is recreated
        /// whenever the code is recompiled.
        /// </summary>
        private PythonScript m_script;
        /// <summary>
        /// Cached compiled code. It stays null after a failed compile, and the next run then loads
        /// and compiles again.
        /// </summary>
        private PythonCompiledCode m_compiledCode;

        public override string EnglishName => "launch_UIplus";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Its static flag makes only the first call of the session do work.
            CompilerPlugin.LoadLibraries();
            // Initialize the script component
            if (m_compiledCode == null)
            {
                // Retrieve the code from resource manager
                // Turn on "Embed Resources" for this project to use ResourceManager
                ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                // Key of this script's resource entry; a null from a missing key is rejected by
                // DecryptString with ArgumentNullException.
                string scriptCode = rm.GetString("launch_UIplus");

                // Decrypts the string.
                scriptCode = DecryptString(scriptCode);

                // Initilization
                m_script = PythonScript.Create();

                // Compile the script
                m_compiledCode = m_script.Compile(scriptCode);
            }

            // Handles a null compile result and leaves the cache empty, so the next run retries.
            if (m_compiledCode == null)
            {
                RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
                return Result.Failure;

            }

            // Rebinds the cached engine to this run's document before the code runs.
            m_script.ScriptContextDoc = doc;
            // Setting __name__ to "__main__" lets the script's main-guarded code run.
            m_script.SetVariable("__name__", "__main__");

            // Run the code
            m_compiledCode.Execute(m_script);
            // Success means only that Execute returned without throwing.
            return Result.Success;
        }

		/// <summary>
		/// Base64-decodes the input and decrypts it with AES-128 in CBC mode with PKCS7 padding,
		/// using the Guid's 16 bytes for both key and IV, and returns the plaintext as UTF-8. Null
		/// input throws, empty input returns empty, and invalid padding throws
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
	        var u1 = new Guid("68ae6135-0df2-8c7b-7997-13e9b820ea67");
	        alg.Key = u1.ToByteArray();
	        alg.IV = u1.ToByteArray();
	        alg.Mode = CipherMode.CBC;
	        alg.Padding = PaddingMode.PKCS7;
	        var transform = alg.CreateDecryptor();
	        byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
	        return System.Text.Encoding.UTF8.GetString(buffer);
        }
    }
