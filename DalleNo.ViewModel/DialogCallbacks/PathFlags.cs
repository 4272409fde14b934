/*
 * Saves the PathTooLong and PathTooShort settings as "true" in the static constructor, which the
 * runtime runs once before the class is first used, and then reads both back into option fields.
 * The constructor also resolves an ISettings from the XLabs resolver into ResolvedSettings, but
 * the writes and reads go through MeteogramStateRepository.settings.
 */
using System.Diagnostics;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel.Generic;
using XLabs.Ioc;

namespace DialogCallbacks
{
  internal static class PathFlags
  {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly DalleNo.SharedKernel.Generic.ISettings ResolvedSettings;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.Unit PathTooLongSaved;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.Unit PathTooShortSaved;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.FSharpOption<string> PathTooLongValue;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.FSharpOption<string> PathTooShortValue;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int PathCounter;

    static PathFlags()
    {
      ResolvedSettings = Resolver.Resolve<DalleNo.SharedKernel.Generic.ISettings>();

      DalleNo.ViewModel.MeteogramStateRepository.settings.SaveStringValue(@"PathTooLong", @"true");

      // F# represents unit as null, so this field only marks that the save on the line above has
      // run.
      PathTooLongSaved = null;

      DalleNo.ViewModel.MeteogramStateRepository.settings.SaveStringValue(@"PathTooShort", @"true");

      PathTooShortSaved = null;

      // These reads come after both writes. Some wraps whatever GetStringValue returns, including
      // null.
      PathTooLongValue = Microsoft.FSharp.Core.FSharpOption<string>.Some(DalleNo.ViewModel.MeteogramStateRepository.settings.GetStringValue(@"PathTooLong"));

      PathTooShortValue = Microsoft.FSharp.Core.FSharpOption<string>.Some(DalleNo.ViewModel.MeteogramStateRepository.settings.GetStringValue(@"PathTooShort"));
    }
  }
}
