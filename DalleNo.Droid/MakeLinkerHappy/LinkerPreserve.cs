/*
 * Keeps FSharpEvent<> referenced for the Xamarin linker from a [Preserve] class whose static
 * constructor names it.
 */
using System;

using Android.Runtime;

using Microsoft.FSharp.Control;

namespace DalleNo.Droid.MakeLinkerHappy
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(FSharpEvent<>).FullName);
        }
    }
}
