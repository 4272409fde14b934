/*
 * Builds curried string functions from F# function objects, so that one to three string arguments
 * can be supplied one at a time. IdentityFunction returns its argument unchanged, and each of the
 * other classes wraps an inner FSharpFunc and forwards calls to it. TernaryStringClosure applies
 * the first argument and wraps the resulting two-argument function in BinaryStringClosure. That
 * class applies the next argument and wraps the last one-argument function in
 * StringFunctionAdapter. Calling Invoke three times on a TernaryStringClosure therefore goes down
 * through all three layers to the inner function's final string.
 */
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace DialogCallbacks
{
  internal static class CurriedStringFunctions
  {
    internal class IdentityFunction : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      internal IdentityFunction()
      {
      }

      /// <summary>
      /// Returns the same reference it was given, so a null input gives a null output.
      /// </summary>
      public override string Invoke(string value)
      {
        return value;
      }
    }

    internal class StringFunctionAdapter : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

      internal StringFunctionAdapter(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(string value)
      {
        // Forwards the call directly, so whatever InnerFunction returns or throws reaches the
        // caller unchanged.
        return InnerFunction.Invoke(value);
      }
    }

    internal class BinaryStringClosure : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

      internal BinaryStringClosure(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        Microsoft.FSharp.Core.FSharpFunc<string, string> applied = InnerFunction.Invoke(value);
        // The first stage of InnerFunction has already run at this point, and the adapter delays
        // only the final string argument.
        return new CurriedStringFunctions.StringFunctionAdapter(applied);
      }
    }

    internal class TernaryStringClosure : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunction;

      internal TernaryStringClosure(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
      {
        Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> applied = InnerFunction.Invoke(value);
        // Example: f.Invoke(a) gives a BinaryStringClosure, .Invoke(b) on that gives a
        // StringFunctionAdapter, and .Invoke(c) on that gives the string.
        return new CurriedStringFunctions.BinaryStringClosure(applied);
      }
    }
  }
}
