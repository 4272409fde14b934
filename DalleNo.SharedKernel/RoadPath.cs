/*
 * Models a road-path result with three cases: TooShort, TooLong, or a Path that carries a sequence
 * of (Coordinate, DateTime, double) tuples and a SpeedUnit. The two cases without data are shared
 * single instances, while NewPath allocates a new Path on every call. Tag, the Is properties,
 * hashing and both Equals overloads all work by testing the runtime subclass. Equality compares
 * tags first and looks at a Path's payload only when both sides are Path. The nested debug-view
 * classes wrap one case object each so a debugger can display it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace DalleNo.SharedKernel
{
  /// <summary>
  /// The constructor is internal, so code outside this assembly cannot derive new cases; only the
  /// nested subclasses below are expected as values.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class RoadPath : IEquatable<RoadPath>, IStructuralEquatable
  {
    /// <summary>
    /// Created once when the type initialises and handed out by TooShort, so every TooShort value
    /// is this same object.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RoadPath _unique_TooShort = new RoadPath._TooShort();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RoadPath _unique_TooLong = new RoadPath._TooLong();

    [DebuggerNonUserCode]
    internal RoadPath()
    {
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RoadPath TooShort
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get => RoadPath._unique_TooShort;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTooShort
    {
      [DebuggerNonUserCode]
      get => this is RoadPath._TooShort;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RoadPath TooLong
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get => RoadPath._unique_TooLong;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTooLong
    {
      [DebuggerNonUserCode]
      get => this is RoadPath._TooLong;
    }

    /// <summary>
    /// Stores both arguments as given, without checking for null or an empty sequence.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static RoadPath NewPath(
      IEnumerable<Tuple<Coordinate, DateTime, double>> item1,
      SpeedUnit item2)
    {
      return new RoadPath.Path(item1, item2);
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPath
    {
      [DebuggerNonUserCode]
      get => this is RoadPath.Path;
    }

    /// <summary>
    /// Path is tested first, then _TooLong, and anything else falls to 0, so TooShort is 0, TooLong
    /// is 1 and Path is 2; these match the case indices on the static members.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        RoadPath roadPath = this;
        int num;
        if (roadPath is RoadPath.Path)
          num = 2;
        else if (roadPath is RoadPath._TooLong)
          num = 1;
        else
          num = 0;
        return num;
      }
    }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RoadPath, string>>(new PrintfFormat<FSharpFunc<RoadPath, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

    /// <summary>
    /// For TooShort the hash stays 0 and for TooLong it is 1, so every instance of each data-less
    /// case hashes alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      int hash = 0;
      RoadPath roadPath = this;
      if (!(roadPath is RoadPath._TooShort))
      {
        if (roadPath is RoadPath._TooLong)
        {
          hash = 1;
        }
        else
        {
          if (roadPath is RoadPath.Path)
          {
            RoadPath.Path path = (RoadPath.Path)this;
            hash = 2;
            // Starts from the Path tag 2 and mixes in the SpeedUnit hash, giving the constant plus
            // item2's hash plus 128 (2 << 6) plus 0 (2 >> 2); the next line mixes the tuple
            // sequence's hash in the same way.
            hash = -1640531527 + (path.item2.GetHashCode(comp) + (hash << 6) + (hash >> 2));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IEnumerable<Tuple<Coordinate, DateTime, double>>>(comp, path.item1) + (hash << 6) + (hash >> 2));
          }
        }
      }
      return hash;
    }

    /// <summary>
    /// Routes the parameterless hash through the F# generic equality comparer so it follows the
    /// same rules as the comparer-based overload.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Non-RoadPath arguments return false at once; otherwise tags are computed for both sides the
    /// same way as Tag.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      if (!(obj is RoadPath))
        return false;
      RoadPath obj1 = (RoadPath)obj;
      RoadPath roadPath1 = this;
      int num1;
      if (roadPath1 is RoadPath.Path)
        num1 = 2;
      else if (roadPath1 is RoadPath._TooLong)
        num1 = 1;
      else
        num1 = 0;
      int num2;
      if (obj1 is RoadPath.Path)
        num2 = 2;
      else if (obj1 is RoadPath._TooLong)
        num2 = 1;
      else
        num2 = 0;
      // Different cases are never equal, whatever their payloads.
      if (num1 != num2)
        return false;
      // Tags already match, so two TooShort or two TooLong values are equal with nothing else to
      // compare.
      if (!(this is RoadPath.Path))
        return true;
      RoadPath.Path path1 = (RoadPath.Path)this;
      RoadPath.Path path2 = (RoadPath.Path)obj1;
      // The sequence is compared through the supplied comparer, and SpeedUnit is only compared
      // when the sequences match.
      if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<Tuple<Coordinate, DateTime, double>>>(comp, path1.item1, path2.item1))
        return false;
      return path1.item2.Equals(path2.item2, comp);
    }

    /// <summary>
    /// Repeats the tag comparison of the comparer-based overload, but without a supplied comparer.
    /// </summary>
    public bool Equals(RoadPath obj)
    {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      RoadPath roadPath1 = this;
      int num1;
      if (roadPath1 is RoadPath.Path)
        num1 = 2;
      else if (roadPath1 is RoadPath._TooLong)
        num1 = 1;
      else
        num1 = 0;
      RoadPath roadPath2 = obj;
      int num2;
      if (roadPath2 is RoadPath.Path)
        num2 = 2;
      else if (roadPath2 is RoadPath._TooLong)
        num2 = 1;
      else
        num2 = 0;
      if (num1 != num2)
        return false;
      if (!(this is RoadPath.Path))
        return true;
      RoadPath.Path path1 = (RoadPath.Path)this;
      RoadPath.Path path2 = (RoadPath.Path)obj;
      // Uses F# generic equality with ER semantics for the sequence instead of a caller's
      // comparer; the && stops before the SpeedUnit comparison when the sequences differ.
      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<IEnumerable<Tuple<Coordinate, DateTime, double>>>(path1.item1, path2.item1) && path1.item2.Equals(path2.item2);
    }

    /// <summary>
    /// The as-cast turns a non-RoadPath argument into null, which the typed overload answers with
    /// false.
    /// </summary>
    public sealed override bool Equals(object obj) => this.Equals(obj as RoadPath);

    [SpecialName]
    [DebuggerTypeProxy(typeof(RoadPath.TooShortDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal class _TooShort : 
      RoadPath
    {
      [DebuggerNonUserCode]
      internal _TooShort()
      {
      }
    }

    [SpecialName]
    [DebuggerTypeProxy(typeof(RoadPath.TooLongDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal class _TooLong : 
      RoadPath
    {
      [DebuggerNonUserCode]
      internal _TooLong()
      {
      }
    }

    [SpecialName]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(RoadPath.PathDebugView))]
    public class Path : 
      RoadPath
    {
      /// <summary>
      /// Kept as the reference passed to NewPath; a lazy or mutable sequence is therefore
      /// enumerated again by each equality or hash call.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly IEnumerable<Tuple<Coordinate, DateTime, double>> item1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly SpeedUnit item2;

      [DebuggerNonUserCode]
      internal Path(IEnumerable<Tuple<Coordinate, DateTime, double>> item1, SpeedUnit item2)
      {
        this.item1 = item1;
        this.item2 = item2;
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public IEnumerable<Tuple<Coordinate, DateTime, double>> Item1 => this.item1;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      public SpeedUnit Item2 => this.item2;
    }

    [SpecialName]
    internal class TooShortDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RoadPath._TooShort _obj;

      [DebuggerNonUserCode]
      public TooShortDebugView(RoadPath._TooShort obj) => this._obj = obj;
    }

    [SpecialName]
    internal class TooLongDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RoadPath._TooLong _obj;

      [DebuggerNonUserCode]
      public TooLongDebugView(RoadPath._TooLong obj) => this._obj = obj;
    }

    /// <summary>
    /// Exposes the Path's two fields as Item1 and Item2 so the debugger shows the payload; the
    /// data-less debug views above hold the case object but expose no properties.
    /// </summary>
    [SpecialName]
    internal class PathDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RoadPath.Path _obj;

      [DebuggerNonUserCode]
      public PathDebugView(RoadPath.Path obj) => this._obj = obj;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public IEnumerable<Tuple<Coordinate, DateTime, double>> Item1 => this._obj.item1;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      public SpeedUnit Item2 => this._obj.item2;
    }
  }
}
