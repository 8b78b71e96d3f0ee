/*
 * Provides the Test_RCP_HumanUI command, which runs a Grasshopper definition held encrypted in the
 * assembly's resources. RunCommand caches the definition in _ghDoc the first time it runs. To do
 * so it reads the resource string, decrypts it with DecryptString, Base64-decodes the result and
 * deserializes it as a binary GH_Archive. Each run then expires the solution and calls
 * Grasshopper's RunAsCommand through reflection.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
#region Usings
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
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using System.Runtime.CompilerServices;
using Rhino.Geometry.Intersect;
#endregion


        /// <summary>Rhino command for launching a grasshopper definition from within Rhino as a command.</summary>
        [CommandStyle(Style.Hidden | Style.ScriptRunner)]
        public class Command_Test_RCP_HumanUI : Rhino.Commands.Command
        {
            /// <summary>
            /// Kept between runs, so the resource is decrypted and deserialized once per command
            /// instance unless loading fails.
            /// </summary>
            private GH_Document _ghDoc;
            /// <summary>
            /// Its ".gh" suffix selects binary deserialization; any other suffix would treat the
            /// decrypted text as XML.
            /// </summary>
            private string _definitionName = "Test_RCP_HumanUI.gh";
            
            public override string EnglishName => "Test_RCP_HumanUI";

            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                // The null check makes loading lazy, and it also retries on the next run if an
                // earlier load threw before assignment.
                if (_ghDoc==null)
                {
                    var archive = new GH_Archive();
                    // Retrieve the code from resource manager
                    // Turn on "Embed Resources" for this project to use ResourceManager
                    ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                    // Resource key for this command's encrypted definition; a null result from a
                    // missing key surfaces as ArgumentNullException inside DecryptString.
                    string scriptCode = rm.GetString("Test_RCP_HumanUI");

                    // Decrypts the string.
                    scriptCode = DecryptString(scriptCode);

                    // The comparison ignores case, so ".GH" also selects the binary path, where
                    // the decrypted text is Base64-decoded a second time.
                    if (_definitionName.EndsWith(".gh", StringComparison.OrdinalIgnoreCase))
                    {
                        // Assume binary
                        var binaryarchive = Convert.FromBase64String(scriptCode);
                        archive.Deserialize_Binary(binaryarchive);
                    }
                    else
                    {
                        // Assume xml
                        archive.Deserialize_Xml(scriptCode);
                    }

                    _ghDoc = new GH_Document();
                    // Reads the objects stored under the "Definition" chunk into the new, empty
                    // document.
                    archive.ExtractObject(_ghDoc, "Definition");
                }

                var plugin = Rhino.RhinoApp.GetPlugInObject("Grasshopper");
                // Looked up through reflection on the runtime type, because the call goes through
                // the object that GetPlugInObject returns.
                var method = plugin.GetType().GetMethod("RunAsCommand");

                if (method==null)
                {
                    // Reached only when the host Grasshopper exposes no method with this name, and
                    // the command then returns Failure without running anything.
                    Rhino.RhinoApp.WriteLine("GrasshopperPlayer functionality not found. Make sure you are runninng at least Rhino 7");
                    return Rhino.Commands.Result.Failure;
                }
                else
                {
                    // Expires the solution so the reused document recomputes with the current
                    // Rhino document on every run.
                    _ghDoc.ExpireSolution();
                    // Arguments follow RunAsCommand's parameter order, and the object it returns
                    // is unboxed to the command Result.
                    return (Rhino.Commands.Result) method.Invoke(plugin, new object[] {_ghDoc, this, doc, mode});
                }

            }
            
            /// <summary>
            /// Base64-decodes the text, then decrypts it with AES-128 in CBC mode with PKCS7
            /// padding, taking key and IV from the same 16 Guid bytes, and reads the plaintext as
            /// UTF-8. It throws ArgumentNullException on null input, returns an empty string for
            /// empty input, and lets CryptographicException propagate if the data does not decrypt.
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
				var u1 = new System.Guid("ba2b3081-2625-65e4-25b2-4db263fb6001");
				alg.Key = u1.ToByteArray();
				alg.IV = u1.ToByteArray();
				alg.Mode = CipherMode.CBC;
				alg.Padding = PaddingMode.PKCS7;
				var transform = alg.CreateDecryptor();
				byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
