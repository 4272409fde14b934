/*
 * Defines two immutable value types with structural equality, hashing and ordering built on the F#
 * core library comparers. WeatherRecord holds eight readonly fields that are set once in its
 * constructor. Its comparison walks those fields in declaration order and stops at the first
 * difference, while its hash folds them in reverse order. Language is a closed set of five cases,
 * each a shared static instance identified by an integer tag, and its equality, ordering and
 * hashing reduce to that tag. Language.From turns display names back into cases and accepts every
 * string that ToString produces.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace DalleNo.SharedKernel
{
  /// <summary>
  /// Immutable record of one weather observation. Records are compared field by field, so two
  /// separately built records with equal fields are equal, hash alike and sort as ties.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class WeatherRecord : System.IEquatable<WeatherRecord>, System.IComparable<WeatherRecord>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, System.IComparable
  {
    /// <summary>
    /// First sort key: records are ordered chronologically before any other field is read.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly System.DateTime date;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly Temperature temp;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly Pressure pressure;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly WindSpeed windSpeed;
    
    /// <summary>
    /// Compared ordinally in CompareTo and with String.Equals in equality, so letter case matters.
    /// A null value hashes as 0 and equals another null.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly string windDir;
    
    /// <summary>
    /// Plain integer compared numerically; it is the sixth key in the ordering.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly int weatherCode;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly DayInformation dayNightInfo;
    
    /// <summary>
    /// Last key in the ordering but the first value folded into the hash.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly WeatherRecordDetails details;
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public System.DateTime Date { get { return this.date; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Temperature Temp { get { return this.temp; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public Pressure Pressure { get { return this.pressure; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public WindSpeed WindSpeed { get { return this.windSpeed; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string WindDir { get { return this.windDir; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int WeatherCode { get { return this.weatherCode; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public DayInformation DayNightInfo { get { return this.dayNightInfo; } }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public WeatherRecordDetails Details { get { return this.details; } }
    /// <summary>
    /// Stores each argument as given with no checks, so null reference arguments end up in the
    /// record unchanged.
    /// </summary>
    public WeatherRecord(System.DateTime date, Temperature temp, Pressure pressure, WindSpeed windSpeed, string windDir, int weatherCode, DayInformation dayNightInfo, WeatherRecordDetails details)
     {
      this.date = date;
      this.temp = temp;
      this.pressure = pressure;
      this.windSpeed = windSpeed;
      this.windDir = windDir;
      this.weatherCode = weatherCode;
      this.dayNightInfo = dayNightInfo;
      this.details = details;
    }
    /// <summary>
    /// Lexicographic comparison using the F# generic comparer. Each field is compared in turn and
    /// the first non-zero result is returned as is, so the value carries the sign but need not be
    /// exactly -1 or 1. For example, two records with the same Date but Temp 10 and 12 are ordered
    /// by Temp alone, and Pressure is never read.
    /// </summary>
    public int CompareTo(WeatherRecord obj) {
      
      if (object.ReferenceEquals(this,null)) {
        if (object.ReferenceEquals(obj,null)) return 0; else return -1;
      } else {
        // A null argument sorts before any record, so a non-null record compares greater.
        if (object.ReferenceEquals(obj,null)) return 1; else {
          int c = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.date,obj.date);if (c < 0) return c; else {
            if (c > 0) return c; else {
              c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this.temp,obj.temp);if (c < 0) return c; else {
                if (c > 0) return c; else {
                  c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this.pressure,obj.pressure);if (c < 0) return c; else {
                    if (c > 0) return c; else {
                      c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this.windSpeed,obj.windSpeed);if (c < 0) return c; else {
                        if (c > 0) return c; else {
                          // Ordinal comparison by UTF-16 code units, independent of culture; a
                          // null string sorts before a non-null one.
                          c = System.String.CompareOrdinal(this.windDir,obj.windDir);if (c < 0) return c; else {
                            if (c > 0) return c; else {
                              c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this.weatherCode,obj.weatherCode);if (c < 0) return c; else {
                                if (c > 0) return c; else {
                                  c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this.dayNightInfo,obj.dayNightInfo);if (c < 0) return c; else {
                                    if (c > 0) return c; else {
                                      c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this.details,obj.details);if (c < 0) return c; else {
                                        if (c > 0) return c; else {
                                          return 0;
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Uses a cast rather than as: an argument of another type throws InvalidCastException, while
    /// null casts to null and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((WeatherRecord) obj);
    }

    /// <summary>
    /// Same field order as CompareTo(WeatherRecord), but every field except WindDir goes through
    /// the supplied comparer, so structural comparison of containers can pass its comparer down.
    /// WindDir stays ordinal whatever comp is.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      WeatherRecord objTyped = (WeatherRecord)obj;
      
      if (object.ReferenceEquals(this,null)) {
        if (object.ReferenceEquals(objTyped,null)) return 0; else return -1;
      } else {
        if (object.ReferenceEquals(objTyped,null)) return 1; else {
          int c = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.date,objTyped.date);if (c < 0) return c; else {
            if (c > 0) return c; else {
              c = comp.Compare(this.temp,objTyped.temp);if (c < 0) return c; else {
                if (c > 0) return c; else {
                  c = comp.Compare(this.pressure,objTyped.pressure);if (c < 0) return c; else {
                    if (c > 0) return c; else {
                      c = comp.Compare(this.windSpeed,objTyped.windSpeed);if (c < 0) return c; else {
                        if (c > 0) return c; else {
                          c = System.String.CompareOrdinal(this.windDir,objTyped.windDir);if (c < 0) return c; else {
                            if (c > 0) return c; else {
                              c = comp.Compare(this.weatherCode,objTyped.weatherCode);if (c < 0) return c; else {
                                if (c > 0) return c; else {
                                  c = comp.Compare(this.dayNightInfo,objTyped.dayNightInfo);if (c < 0) return c; else {
                                    if (c > 0) return c; else {
                                      c = comp.Compare(this.details,objTyped.details);if (c < 0) return c; else {
                                        if (c > 0) return c; else {
                                          return 0;
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Folds the eight fields from Details back to Date. Each step adds a fixed constant, the
    /// field's hash and a shifted mix of the running value. For a running value of 4 the mix is (4
    /// &lt;&lt; 6) + (4 &gt;&gt; 2) = 256 + 1 = 257. Reordering these lines changes every hash
    /// value, but equal records still hash alike.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      
      if (object.ReferenceEquals(this,null)) return 0; else {
        int hash = 0;
        hash = -1640531527 + (comp.GetHashCode(this.details) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (comp.GetHashCode(this.dayNightInfo) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (comp.GetHashCode(this.weatherCode) + ((hash << 6) + (hash >> 2)));
        // WindDir uses the string's own hash instead of comp, matching the ordinal String.Equals
        // used for equality; null contributes 0.
        hash = -1640531527 + ((!object.ReferenceEquals(this.windDir,null) ? this.windDir.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (comp.GetHashCode(this.windSpeed) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (comp.GetHashCode(this.pressure) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (comp.GetHashCode(this.temp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.date) + ((hash << 6) + (hash >> 2)));
        return hash;
      }
    }
    /// <summary>
    /// Delegates to the comparer-taking overload with the F# generic equality comparer, so both
    /// hash paths fold the same fields in the same order.
    /// </summary>
    public override sealed int GetHashCode() {
      return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Reference-equal objects are equal at once. Otherwise the argument must be a non-null
    /// WeatherRecord and all eight fields must match, checked in declaration order and stopping at
    /// the first mismatch. Every field except WindDir and WeatherCode is compared through comp.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      if (object.ReferenceEquals(this,obj)) return true; else {
        if (this == null || obj == null || !(obj is WeatherRecord)) return false; else {
          WeatherRecord objTyped = (WeatherRecord)obj;
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.date, objTyped.date))
          if (comp.Equals(this.temp, objTyped.temp))
          if (comp.Equals(this.pressure, objTyped.pressure))
          if (comp.Equals(this.windSpeed, objTyped.windSpeed))
          if (System.String.Equals(this.windDir, objTyped.windDir))
          if (this.weatherCode==objTyped.weatherCode)
          if (comp.Equals(this.dayNightInfo, objTyped.dayNightInfo))
          if (comp.Equals(this.details, objTyped.details))
            return true; else return false; else return false; else return false; else return false; else return false; else return false; else return false; else return false;
        }
      }
    }
    /// <summary>
    /// Typed equality that calls each field's own Equals rather than a supplied comparer, with Date
    /// going through the F# GenericEqualityERIntrinsic primitive. A null argument gives false.
    /// </summary>
    public bool Equals(WeatherRecord obj) {
      
      if (object.ReferenceEquals(this,null)) return object.ReferenceEquals(obj,null); else {
        if (object.ReferenceEquals(obj,null)) return false; else {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.date, obj.date))
          if (this.temp.Equals(obj.temp))
          if (this.pressure.Equals(obj.pressure))
          if (this.windSpeed.Equals(obj.windSpeed))
          if (System.String.Equals(this.windDir, obj.windDir))
          if (this.weatherCode==obj.weatherCode)
          if (this.dayNightInfo.Equals(obj.dayNightInfo))
          if (this.details.Equals(obj.details))
            return true; else return false; else return false; else return false; else return false; else return false; else return false; else return false; else return false;
        }
      }



    }
    /// <summary>
    /// The as operator turns an argument of any other type into null, so it compares unequal
    /// instead of throwing.
    /// </summary>
    public override sealed bool Equals(object obj) {
      return this.Equals(obj as WeatherRecord);
    }
  }

  /// <summary>
  /// Closed set of five languages. Each case is one shared static instance with a tag from 0 to 4,
  /// and comparison, equality and hashing look only at that tag.
  /// </summary>
  [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
  [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public sealed class Language : 
    System.IEquatable<Language>, System.IComparable<Language>, System.Collections.IStructuralEquatable, 
         System.Collections.IStructuralComparable, System.IComparable {
    /// <summary>
    /// Case number: 0 EnglishUK, 1 EnglishUSA, 2 Polish, 3 Spanish, 4 Deutsch. This number also
    /// fixes the sort order.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal readonly int _tag;
    /// <summary>
    /// Cached instances returned by the static properties, so repeated reads of a case give the
    /// same reference and the reference check in Equals(object, IEqualityComparer) returns early.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal static readonly Language _unique_EnglishUK = new Language(0);
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal static readonly Language _unique_EnglishUSA = new Language(1);
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal static readonly Language _unique_Polish = new Language(2);
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal static readonly Language _unique_Spanish = new Language(3);
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]      internal static readonly Language _unique_Deutsch = new Language(4);
    /// <summary>
    /// Internal, so code outside the assembly obtains cases only through the static properties.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal Language(int _tag) { this._tag = _tag; }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static Language EnglishUK { [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] get { return Language._unique_EnglishUK; } }
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsEnglishUK { [System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 0; } }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static Language EnglishUSA { [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] get { return Language._unique_EnglishUSA; } }
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsEnglishUSA { [System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 1; } }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static Language Polish { [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] get { return Language._unique_Polish; } }
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsPolish { [System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 2; } }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static Language Spanish { [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)] get { return Language._unique_Spanish; } }
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsSpanish { [System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 3; } }
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static Language Deutsch { [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)] get { return Language._unique_Deutsch; } }
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsDeutsch { [System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 4; } }
    /// <summary>
    /// Raw case number, matching the values tested by the Is properties, which is useful in switch
    /// statements.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Tag { [System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag; } }

    /// <summary>
    /// Debugger display text, produced by F# structured formatting with the %+0.8A format instead
    /// of by ToString.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal object __DebugDisplay() {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Language, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Language, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag, so EnglishUK &lt; EnglishUSA &lt; Polish &lt; Spanish &lt; Deutsch; this is
    /// case order, not alphabetical order of names. A null argument sorts first.
    /// </summary>
    public int CompareTo(Language obj) {
      
      if (object.ReferenceEquals(this,null)) {
        if (object.ReferenceEquals(obj,null)) return 0; else return -1;
      } else {
        if (object.ReferenceEquals(obj,null)) return 1; else {
          if (this._tag < obj._tag) return -1;
          else if (this._tag > obj._tag) return 1;
          else return 0;
        }
      }
    }

    /// <summary>
    /// Uses an explicit cast, so a non-Language argument throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((Language) obj);
    }

    /// <summary>
    /// Ignores comp, because a tag comparison needs no nested comparer.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      Language objTyped = (Language)obj;
      
      if (object.ReferenceEquals(this,null)) {
        if (object.ReferenceEquals(objTyped,null)) return 0; else return -1;
      } else {
        if (object.ReferenceEquals(objTyped,null)) return 1; else {
          if (this._tag < objTyped._tag) return -1;
          else if (this._tag > objTyped._tag) return 1;
          else return 0;
        }
      }
    }

    /// <summary>
    /// The hash equals the tag for cases 0 to 4, so Spanish hashes to 3. Any other tag falls to the
    /// default branch and hashes to 0. comp is not used.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {

      if (object.ReferenceEquals(this,null)) return 0; else {
        int tag2 = 0;
        switch (this._tag) {
          case 0: { tag2 = 0; break; }
          case 1: { tag2 = 1; break; }
          case 2: { tag2 = 2; break; }
          case 3: { tag2 = 3; break; }
          case 4: { tag2 = 4; break; }
          default: break;
        }
        return tag2;
      }
    }

    public override sealed int GetHashCode() {
      return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal when both are Language values with the same tag; any other type, or null, gives false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      if (object.ReferenceEquals(this,obj)) return true; else {
        if (this == null || obj == null || !(obj is Language)) return false; else {
          Language objTyped = (Language)obj;
          if (this._tag == objTyped._tag) return true; else return false;
        }
      }
    }
    /// <summary>
    /// Display names. Tag 2 has no case of its own and falls to the default, giving "Polski", as
    /// does any tag outside 0 to 4. Every string returned here is accepted by From.
    /// </summary>
    public override string ToString() {
      switch (this._tag) {
        case 0: return "English (UK)";
        case 1: return "English (USA)";
        case 3: return "Spanish";
        case 4: return "Deutsch";
        default: return "Polski";
      }

    }
    /// <summary>
    /// Parses a language name case-insensitively by upper-casing it with the invariant culture and
    /// matching exact strings, so surrounding spaces or other spellings do not match. Polish is
    /// accepted as either POLISH or POLSKI. For example, "english (usa)" becomes ENGLISH (USA) and
    /// returns EnglishUSA. A null str throws NullReferenceException from ToUpperInvariant.
    /// </summary>
    public static Language From(string str) {
      string name = str.ToUpperInvariant();
      
      if (System.String.Equals(name, "POLISH")) {
        return Language.Polish;
      } else {
        if (System.String.Equals(name, "POLSKI")) {
          return Language.Polish;
        } else {
          if (System.String.Equals(name, "DEUTSCH")) {
            return Language.Deutsch;
          } else {
            if (System.String.Equals(name, "SPANISH")) {
              return Language.Spanish;
            } else {
              if (System.String.Equals(name, "ENGLISH (USA)")) {
                return Language.EnglishUSA;
              } else {
                if (System.String.Equals(name, "ENGLISH (UK)")) {
                  return Language.EnglishUK;
                } else {
                  // Reached for any name not listed above, so callers that parse user input must
                  // be ready for MatchFailureException.
                  throw new Microsoft.FSharp.Core.MatchFailureException("C:\\Repositories\\dalleno\\DalleNo.SharedKernel\\SharedKernel.fs", 252, 14);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Typed equality by tag; null equals only null.
    /// </summary>
    public bool Equals(Language obj) {
      if (object.ReferenceEquals(this,null)) return object.ReferenceEquals(obj,null); else {
        if (object.ReferenceEquals(obj,null)) return false; else {
          return this._tag == obj._tag;
        }
      }
    }
    /// <summary>
    /// A non-Language argument becomes null through as and so compares unequal.
    /// </summary>
    public override sealed bool Equals(object obj) {
      return this.Equals(obj as Language);
    }
  }
}
