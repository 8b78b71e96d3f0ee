/*
 * Exposes the launch_HumanUI command, which executes a Python script decrypted from the assembly's
 * "ScriptCode" resources. RunCommand calls CompilerPlugin.LoadLibraries every time. While
 * m_compiledCode is null, it also fetches the resource, decrypts it with DecryptString and
 * compiles it with a new PythonScript. The compiled code then runs against the current document
 * with __name__ set to "__main__".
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
    public class Command_launch_HumanUI : Rhino.Commands.Command
    {
        /// <summary>
        /// Engine kept alongside the compiled code, and it is replaced whenever the load block runs
        /// again.
        /// </summary>
        private PythonScript m_script;
        /// <summary>
        /// Compiled script cached for reuse, and null until a compile returns a value.
        /// </summary>
        private PythonCompiledCode m_compiledCode;

        public override string EnglishName => "launch_HumanUI";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Runs first on every call, but the static flag in CompilerPlugin turns every call
            // after the first into an immediate return.
            CompilerPlugin.LoadLibraries();
            // Initialize the script component
            if (m_compiledCode == null)
            {
                // Retrieve the code from resource manager
                // Turn on "Embed Resources" for this project to use ResourceManager
                ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                // Resource entry for this script; when it is missing, the null text makes
                // DecryptString throw ArgumentNullException.
                string scriptCode = rm.GetString("launch_HumanUI");

                // Decrypts the string.
                scriptCode = DecryptString(scriptCode);

                // Initilization
                m_script = PythonScript.Create();

                // Compile the script
                m_compiledCode = m_script.Compile(scriptCode);
            }

            // This check catches a null compile result. Since the cache stays null, the next run
            // reloads and recompiles.
            if (m_compiledCode == null)
            {
                RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
                return Result.Failure;

            }

            // Points the persistent engine at this run's document before the code runs.
            m_script.ScriptContextDoc = doc;
            // Makes the script see itself as the main module, so its "__main__" guarded block
            // runs.
            m_script.SetVariable("__name__", "__main__");

            // Run the code
            m_compiledCode.Execute(m_script);
            // Success is returned once Execute completes without an exception.
            return Result.Success;
        }

		/// <summary>
		/// Base64-decodes the input and decrypts it with AES-128 CBC and PKCS7 padding, using the
		/// 16-byte Guid array for both key and IV, then decodes the result as UTF-8. It throws
		/// ArgumentNullException on null and returns an empty string for empty input, and bad
		/// ciphertext raises CryptographicException.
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
	        var u1 = new Guid("ff627a53-af41-3b81-5143-43c2f05330f6");
	        alg.Key = u1.ToByteArray();
	        alg.IV = u1.ToByteArray();
	        alg.Mode = CipherMode.CBC;
	        alg.Padding = PaddingMode.PKCS7;
	        var transform = alg.CreateDecryptor();
	        byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
	        return System.Text.Encoding.UTF8.GetString(buffer);
        }
    }
