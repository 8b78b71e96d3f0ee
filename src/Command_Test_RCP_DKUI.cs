/*
 * Runs the Test_RCP_DKUI command by decrypting a Grasshopper definition embedded in the assembly's
 * "ScriptCode" resources and passing it to Grasshopper. The first call of RunCommand calls
 * DecryptString. It then Base64-decodes the output into a GH_Archive and caches the extracted
 * GH_Document in _ghDoc. Each call expires that document's solution and invokes the plug-in's
 * RunAsCommand through reflection, returning the Result it gives back.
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
        public class Command_Test_RCP_DKUI : Rhino.Commands.Command
        {
            /// <summary>
            /// Holds the extracted definition across runs. It is filled only once and rebuilt only
            /// while it is still null.
            /// </summary>
            private GH_Document _ghDoc;
            /// <summary>
            /// Read only for its extension, and the ".gh" ending selects the binary deserialization
            /// path.
            /// </summary>
            private string _definitionName = "Test_RCP_DKUI.gh";
            
            public override string EnglishName => "Test_RCP_DKUI";

            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                // Loading happens only on the first successful run; if an exception interrupts it,
                // the field stays null and loading repeats.
                if (_ghDoc==null)
                {
                    var archive = new GH_Archive();
                    // Retrieve the code from resource manager
                    // Turn on "Embed Resources" for this project to use ResourceManager
                    ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
                    // Looks up this command's entry by name; if the name is absent, GetString
                    // returns null and DecryptString throws.
                    string scriptCode = rm.GetString("Test_RCP_DKUI");

                    // Decrypts the string.
                    scriptCode = DecryptString(scriptCode);

                    // Because the name ends in ".gh", the decrypted text is expected to be Base64
                    // of a binary archive, not XML.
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
                    // "Definition" is the chunk name the archive's objects are read from into the
                    // fresh document.
                    archive.ExtractObject(_ghDoc, "Definition");
                }

                var plugin = Rhino.RhinoApp.GetPlugInObject("Grasshopper");
                // The method is found by name through reflection; when it is missing, a message
                // goes to the command line and the command fails.
                var method = plugin.GetType().GetMethod("RunAsCommand");

                if (method==null)
                {
                    Rhino.RhinoApp.WriteLine("GrasshopperPlayer functionality not found. Make sure you are runninng at least Rhino 7");
                    return Rhino.Commands.Result.Failure;
                }
                else
                {
                    // Marks every result stale so the next solve recomputes the definition against
                    // the document passed in this run.
                    _ghDoc.ExpireSolution();
                    // Passes the document, this command, the Rhino document and the run mode in
                    // that order, then casts the object that comes back to Result.
                    return (Rhino.Commands.Result) method.Invoke(plugin, new object[] {_ghDoc, this, doc, mode});
                }

            }
            
            /// <summary>
            /// Base64-decodes the input and decrypts it with AES-128 in CBC mode with PKCS7
            /// padding, using the 16 bytes of the Guid as both key and IV. It returns the result as
            /// UTF-8 text. Null input throws ArgumentNullException, and empty input returns an
            /// empty string without decrypting.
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
				var u1 = new System.Guid("c71bb898-1514-e215-e57f-5adcf8ec9730");
				alg.Key = u1.ToByteArray();
				alg.IV = u1.ToByteArray();
				alg.Mode = CipherMode.CBC;
				alg.Padding = PaddingMode.PKCS7;
				var transform = alg.CreateDecryptor();
				byte[] buffer = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
