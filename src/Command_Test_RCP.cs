/*
 * Loads a Grasshopper definition that is stored in the assembly as an encrypted resource, and runs
 * it as the Rhino command Test_RCP. On the first run, RunCommand reads the resource text and
 * passes it to DecryptString. It Base64-decodes the result into a binary archive and extracts a
 * GH_Document from it, which it caches in _ghDoc. On every run it finds the Grasshopper plug-in's
 * RunAsCommand method by reflection and hands it the cached document.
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
        public class Command_Test_RCP : Rhino.Commands.Command
        {
            /// <summary>
            /// Cached definition, built on the first run and reused on later runs; while it is null
            /// the resource is read and decrypted again.
            /// </summary>
            private GH_Document _ghDoc;
            /// <summary>
            /// Only its extension is checked, and it decides whether the decrypted text is read as
            /// a Base64 binary archive or as XML.
            /// </summary>
            private string _definitionName = "Test_RCP.gh";
            
            public override string EnglishName => "Test_RCP";

            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                // The load work is done lazily, so a failed load leaves the field null and the
                // next run tries again.
                if (_ghDoc==null)
                {
                    var archive = new GH_Archive();
                    // Retrieve the code from resource manager
                    // Turn on "Embed Resources" for this project to use ResourceManager
                    ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                    // The key must match an entry in the "ScriptCode" resource set. A missing
                    // entry yields null, which DecryptString rejects by throwing
                    // ArgumentNullException.
                    string scriptCode = rm.GetString("Test_RCP");

                    // Decrypts the string.
                    scriptCode = DecryptString(scriptCode);

                    // _definitionName ends in ".gh", so the binary branch is taken, and the
                    // decrypted text must itself be Base64.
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
                    // The archive's root chunk must be named "Definition" for the objects to be
                    // read into the new document.
                    archive.ExtractObject(_ghDoc, "Definition");
                }

                var plugin = Rhino.RhinoApp.GetPlugInObject("Grasshopper");
                // RunAsCommand is looked up by name on the plug-in object's runtime type, and a
                // null result means the host Grasshopper has no such method.
                var method = plugin.GetType().GetMethod("RunAsCommand");

                if (method==null)
                {
                    Rhino.RhinoApp.WriteLine("GrasshopperPlayer functionality not found. Make sure you are runninng at least Rhino 7");
                    return Rhino.Commands.Result.Failure;
                }
                else
                {
                    // Expiring the solution makes the cached definition recompute against the
                    // current document instead of returning stale results.
                    _ghDoc.ExpireSolution();
                    // The arguments must match RunAsCommand's parameter order, and its boxed
                    // return value is cast back to a command Result.
                    return (Rhino.Commands.Result) method.Invoke(plugin, new object[] {_ghDoc, this, doc, mode});
                }

            }
            
            /// <summary>
            /// Reverses the resource encoding by Base64-decoding the text and then running AES-128
            /// CBC with PKCS7 padding. The Guid's 16-byte ToByteArray form is used as both key and
            /// IV, which matches the 128-bit sizes. The plaintext is read as UTF-8. Wrong bytes or
            /// bad padding make TransformFinalBlock throw a CryptographicException.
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
				var u1 = new System.Guid("a792e0b5-6c84-5715-896c-46b32d6b1da9");
				alg.Key = u1.ToByteArray();
				alg.IV = u1.ToByteArray();
				alg.Mode = CipherMode.CBC;
				alg.Padding = PaddingMode.PKCS7;
				var transform = alg.CreateDecryptor();
				byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
