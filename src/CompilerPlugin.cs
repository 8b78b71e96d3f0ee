/*
 * Defines the Rhino plug-in class that hosts these commands and a once-per-session hook that every
 * Python command calls before it runs.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.DocObjects;
using Rhino.Collections;
using GH_IO.Serialization;
#region Usings
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
#endregion

public class CompilerPlugin : PlugIn
{
  /// <summary>
  /// Static, so it is shared by every command and stays set for the rest of the session after the
  /// first LoadLibraries call.
  /// </summary>
  static Boolean librariesLoaded = false;
  internal static void LoadLibraries()
  {
    if (librariesLoaded)
      return;

    // The flag is set before any loading, so a second call returns at once even if the first is
    // still running.
    librariesLoaded = true;
    #region Libraries
    #endregion
  }
  protected override LoadReturnCode OnLoad(ref string errorMessage)
  {
    LoadReturnCode rc = base.OnLoad(ref errorMessage);
    // msg starts empty, so nothing is written unless it is given text.
    string msg = "";
    if (!String.IsNullOrWhiteSpace(msg))
      RhinoApp.WriteLine(msg);
    return rc;
  }
}
