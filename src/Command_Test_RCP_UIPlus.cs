/*
 * Registers the Test_RCP_UIPlus command, which decrypts a Grasshopper definition embedded in the
 * assembly and runs it. The first RunCommand call reads the "ScriptCode" resource entry and
 * decrypts it with DecryptString. It then Base64-decodes and deserializes the result as a binary
 * GH_Archive, keeping the extracted GH_Document in _ghDoc. Each call expires that document and
 * passes it to Grasshopper's RunAsCommand, found through reflection.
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
        public class Command_Test_RCP_UIPlus : Rhino.Commands.Command
        {
            /// <summary>
            /// Definition kept between runs so decryption and deserialization happen once; it stays
            /// null until a load succeeds.
            /// </summary>
            private GH_Document _ghDoc;
            /// <summary>
            /// The extension alone matters, and ".gh" selects the binary deserialization branch.
            /// </summary>
            private string _definitionName = "Test_RCP_UIPlus.gh";
            
            public override string EnglishName => "Test_RCP_UIPlus";

            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                // The load is lazy, and an exception during it leaves the cache null so the next
                // run starts over.
                if (_ghDoc==null)
                {
                    var archive = new GH_Archive();
                    // Retrieve the code from resource manager
                    // Turn on "Embed Resources" for this project to use ResourceManager
                    ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                    // Key of this command's encrypted entry; GetString returns null for a missing
                    // key and DecryptString throws on that null.
                    string scriptCode = rm.GetString("Test_RCP_UIPlus");

                    // Decrypts the string.
                    scriptCode = DecryptString(scriptCode);

                    // The check ignores case, and since the name ends in ".gh" the decrypted text
                    // is Base64-decoded into binary archive bytes.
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
                    // The archive must contain a "Definition" chunk for objects to be extracted
                    // into the new document.
                    archive.ExtractObject(_ghDoc, "Definition");
                }

                var plugin = Rhino.RhinoApp.GetPlugInObject("Grasshopper");
                // Reflection is used because RunAsCommand is called on the plug-in object returned
                // at run time, and null means it is absent.
                var method = plugin.GetType().GetMethod("RunAsCommand");

                if (method==null)
                {
                    // Writes the message and returns Failure, and the cached document is kept for
                    // a later run.
                    Rhino.RhinoApp.WriteLine("GrasshopperPlayer functionality not found. Make sure you are runninng at least Rhino 7");
                    return Rhino.Commands.Result.Failure;
                }
                else
                {
                    // Expires the solution so the definition re-solves against the current
                    // document each time.
                    _ghDoc.ExpireSolution();
                    // Invokes RunAsCommand with the arguments in its parameter order and casts its
                    // returned object to the command Result.
                    return (Rhino.Commands.Result) method.Invoke(plugin, new object[] {_ghDoc, this, doc, mode});
                }

            }
            
            /// <summary>
            /// Base64-decodes the text, then decrypts it with AES-128 in CBC mode with PKCS7
            /// padding, using the 16 bytes from the Guid as both key and IV, and decodes the output
            /// as UTF-8. It throws ArgumentNullException for null, returns empty for empty input,
            /// and throws CryptographicException when padding does not check out.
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
				var u1 = new System.Guid("02c1e60e-0628-54d9-7da7-7eabe5e39531");
				alg.Key = u1.ToByteArray();
				alg.IV = u1.ToByteArray();
				alg.Mode = CipherMode.CBC;
				alg.Padding = PaddingMode.PKCS7;
				var transform = alg.CreateDecryptor();
				byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
