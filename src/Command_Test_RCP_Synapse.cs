/*
 * Defines the Test_RCP_Synapse command, which loads a Grasshopper definition stored encrypted in
 * the "ScriptCode" resources and runs it through Grasshopper. The first run fetches the resource
 * and passes it through DecryptString. It then Base64-decodes the plaintext into a binary
 * GH_Archive and keeps the extracted GH_Document in _ghDoc. Every run expires that document and
 * invokes RunAsCommand on the Grasshopper plug-in object through reflection.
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
        public class Command_Test_RCP_Synapse : Rhino.Commands.Command
        {
            /// <summary>
            /// Cached definition shared by every run of this command instance, and null until the
            /// first load completes.
            /// </summary>
            private GH_Document _ghDoc;
            /// <summary>
            /// Checked only for its extension, which selects whether the decrypted text is treated
            /// as Base64 binary or XML.
            /// </summary>
            private string _definitionName = "Test_RCP_Synapse.gh";
            
            public override string EnglishName => "Test_RCP_Synapse";

            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                // A first run builds the document; later runs skip straight to invoking
                // Grasshopper with the cached copy.
                if (_ghDoc==null)
                {
                    var archive = new GH_Archive();
                    // Retrieve the code from resource manager
                    // Turn on "Embed Resources" for this project to use ResourceManager
                    ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                    // Names this command's entry in the resource set. A missing entry gives null,
                    // and DecryptString then throws ArgumentNullException.
                    string scriptCode = rm.GetString("Test_RCP_Synapse");

                    // Decrypts the string.
                    scriptCode = DecryptString(scriptCode);

                    // With a ".gh" name the binary branch always runs, so the decrypted text must
                    // be valid Base64 or FromBase64String throws.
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
                    // Objects are read from the archive's "Definition" chunk into the freshly
                    // created document.
                    archive.ExtractObject(_ghDoc, "Definition");
                }

                var plugin = Rhino.RhinoApp.GetPlugInObject("Grasshopper");
                // The method is resolved by name at run time, so a null result stands for a
                // Grasshopper build that lacks RunAsCommand.
                var method = plugin.GetType().GetMethod("RunAsCommand");

                if (method==null)
                {
                    // Reports the missing method on the command line and fails without touching
                    // the cached document.
                    Rhino.RhinoApp.WriteLine("GrasshopperPlayer functionality not found. Make sure you are runninng at least Rhino 7");
                    return Rhino.Commands.Result.Failure;
                }
                else
                {
                    // Expiring the solution forces a full recompute, so results from an earlier
                    // run are not reused.
                    _ghDoc.ExpireSolution();
                    // The object array must list the document, this command, the Rhino document
                    // and the mode in RunAsCommand's order, and the return value is cast to
                    // Result.
                    return (Rhino.Commands.Result) method.Invoke(plugin, new object[] {_ghDoc, this, doc, mode});
                }

            }
            
            /// <summary>
            /// Base64-decodes the input and decrypts it with AES-128 CBC and PKCS7 padding, using
            /// the 16-byte Guid array for both key and IV. The plaintext is decoded as UTF-8. Null
            /// input throws ArgumentNullException and empty input returns empty, while wrong
            /// ciphertext throws CryptographicException from TransformFinalBlock.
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
				var u1 = new System.Guid("a12da335-65ff-0763-86f2-b2d11ebb2dac");
				alg.Key = u1.ToByteArray();
				alg.IV = u1.ToByteArray();
				alg.Mode = CipherMode.CBC;
				alg.Padding = PaddingMode.PKCS7;
				var transform = alg.CreateDecryptor();
				byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
