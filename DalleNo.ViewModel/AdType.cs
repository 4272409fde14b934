/*
 * Defines a closed set of four ad kinds, each a shared instance with an integer tag from 0 to 3.
 * Equality, hashing and ordering all look only at the tag, so any two instances with the same tag
 * behave as the same value.
 */
using System;
using System.Collections;

namespace DalleNo.ViewModel
{
    public sealed class AdType : IEquatable<AdType>, IStructuralEquatable, IComparable<AdType>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The tags 0 to 3 given here are the numbers the Is* properties below test.
        /// </summary>
        private static readonly AdType trackMeteogram = new AdType(0);
        private static readonly AdType pointMeteogram = new AdType(1);
        private static readonly AdType refreshTrackMeteogram = new AdType(2);
        private static readonly AdType refreshPointMeteogram = new AdType(3);

        private readonly int tag;

        /// <summary>
        /// Internal, so code outside this assembly gets instances only through the four static
        /// properties.
        /// </summary>
        internal AdType(int tag)
        {
            this.tag = tag;
        }

        public static AdType TrackMeteogram { get { return trackMeteogram; } }
        public static AdType PointMeteogram { get { return pointMeteogram; } }
        public static AdType RefreshTrackMeteogram { get { return refreshTrackMeteogram; } }
        public static AdType RefreshPointMeteogram { get { return refreshPointMeteogram; } }

        public bool IsTrackMeteogram { get { return Tag == 0; } }
        public bool IsPointMeteogram { get { return Tag == 1; } }
        public bool IsRefreshTrackMeteogram { get { return Tag == 2; } }
        public bool IsRefreshPointMeteogram { get { return Tag == 3; } }

        public int Tag { get { return tag; } }

        /// <summary>
        /// Orders by tag difference: PointMeteogram (1) against RefreshPointMeteogram (3) gives -2.
        /// A null argument counts as smaller and yields 1.
        /// </summary>
        public int CompareTo(AdType obj)
        {
            if (obj == null)
                return 1;
            return tag - obj.tag;
        }

        /// <summary>
        /// Casts before delegating, so a non-null argument that is not an AdType throws
        /// InvalidCastException, while null reaches the null branch and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((AdType)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((AdType)obj);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            return tag;
        }

        /// <summary>
        /// The hash is the tag itself, which stays consistent with Equals comparing only tags.
        /// </summary>
        public override int GetHashCode()
        {
            return tag;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as AdType;
            return other != null && other.tag == tag;
        }

        public bool Equals(AdType obj)
        {
            return obj != null && obj.tag == tag;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AdType);
        }
    }
}
