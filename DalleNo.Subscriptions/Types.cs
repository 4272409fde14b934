/*
 * Defines two immutable records built once through their constructors and read through get-only
 * properties. Product holds five strings, a Color and an untyped tag; Purchase holds five strings,
 * an int and a long. Both implement structural equality, so instances with the same field values
 * compare equal and hash alike, and both route their parameterless overrides through the
 * comparer-taking forms. Purchase also defines a total ordering over its fields in declaration
 * order, so purchases can be sorted.
 */
using DalleNo.SharedKernel;
using Microsoft.FSharp.Core;
using System;
using System.Collections;

namespace DalleNo.Subscriptions
{
    /// <summary>
    /// Value record whose equality covers all seven fields; two separate instances with identical
    /// contents are equal.
    /// </summary>
    public sealed class Product : IEquatable<Product>, IStructuralEquatable
    {
        internal readonly string productIdentifier;
        internal readonly string title;
        internal readonly string description;
        internal readonly string price;
        internal readonly string type;
        internal readonly Color color;
        /// <summary>
        /// Untyped, so it is compared and hashed through F# generic equality rather than by
        /// reference, and a tag with structural equality is matched by content.
        /// </summary>
        internal readonly object tag;
        
        public string ProductIdentifier
        {
            get
            {
                return this.productIdentifier;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public string Price
        {
            get
            {
                return this.price;
            }
        }

        public string Type
        {
            get
            {
                return this.type;
            }
        }

        public Color Color
        {
            get
            {
                return this.color;
            }
        }

        public object Tag
        {
            get
            {
                return this.tag;
            }
        }

        /// <summary>
        /// No validation: any field may be null, and the equality and hashing members accept null
        /// strings and tags.
        /// </summary>
        public Product(string productIdentifier, string title, string description, string price, string type, Color color, object tag)
        {
            this.productIdentifier = productIdentifier;
            this.title = title;
            this.description = description;
            this.price = price;
            this.type = type;
            this.color = color;
            this.tag = tag;
        }

        /// <summary>
        /// Mixes field hashes one by one, from tag through productIdentifier, each step adding the
        /// field hash, x shifted left 6 and x shifted right 2, plus a fixed constant. Only color
        /// and tag see comp; strings always use their own GetHashCode.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int x = 0;
            // x is still 0 here, so the shifts add nothing and this step yields the constant plus
            // the tag's hash.
            x = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, this.tag) + ((x << 6) + (x >> 2)));
            x = -1640531527 + (this.color.GetHashCode(comp) + ((x << 6) + (x >> 2)));
            // A null string contributes 0, the same as a string whose hash happens to be 0.
            x = -1640531527 + ((this.type != null ? this.type.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.price != null ? this.price.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.description != null ? this.description.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.title != null ? this.title.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.productIdentifier != null ? this.productIdentifier.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            return x;
        }

        public sealed override int GetHashCode()
        {
            // Uses the same F# generic comparer as the structural path, so both hash routes give
            // the same value for one instance.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Strings are compared ordinally with string.Equals, which treats two nulls as equal; comp
        /// reaches only color and tag. The chain stops at the first differing field.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Product other = obj as Product;
            if (other == null)
                return false;
            return string.Equals(this.productIdentifier, other.productIdentifier)
                && string.Equals(this.title, other.title)
                && string.Equals(this.description, other.description)
                && string.Equals(this.price, other.price)
                && string.Equals(this.type, other.type)
                && this.color.Equals(other.color, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<object>(comp, this.tag, other.tag);
        }

        /// <summary>
        /// Unlike the comparer overload, the tag goes through the equivalence-relation form of F#
        /// generic equality, so a tag holding a floating NaN equals itself here.
        /// </summary>
        public bool Equals(Product obj)
        {
            if (obj == null)
                return false;
            return string.Equals(this.productIdentifier, obj.productIdentifier)
                && string.Equals(this.title, obj.title)
                && string.Equals(this.description, obj.description)
                && string.Equals(this.price, obj.price)
                && string.Equals(this.type, obj.type)
                && this.color.Equals(obj.color)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<object>(this.tag, obj.tag);
        }

        /// <summary>
        /// Null or any non-Product argument yields false instead of throwing.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Product x = obj as Product;
            if (x != null)
                return this.Equals(x);
            else
                return false;
        }
    }

    /// <summary>
    /// Value record with structural equality and an ordering that agrees with it: CompareTo returns
    /// 0 exactly when Equals is true, because both compare strings ordinally and numbers exactly.
    /// </summary>
    public sealed class Purchase : IEquatable<Purchase>, IStructuralEquatable, IComparable<Purchase>, IComparable, IStructuralComparable
    {
        internal readonly string developerPayload;
        internal readonly string orderId;
        internal readonly string packageName;
        internal readonly string productId;
        /// <summary>
        /// Plain int with no meaning assigned here; ordering and equality treat it numerically.
        /// </summary>
        internal readonly int purchaseState;
        internal readonly long purchaseTime;
        internal readonly string purchaseToken;
        
        public string DeveloperPayload
        {
            get
            {
                return this.developerPayload;
            }
        }

        public string OrderId
        {
            get
            {
                return this.orderId;
            }
        }

        public string PackageName
        {
            get
            {
                return this.packageName;
            }
        }

        public string ProductId
        {
            get
            {
                return this.productId;
            }
        }

        public int PurchaseState
        {
            get
            {
                return this.purchaseState;
            }
        }

        public long PurchaseTime
        {
            get
            {
                return this.purchaseTime;
            }
        }

        public string PurchaseToken
        {
            get
            {
                return this.purchaseToken;
            }
        }

        public Purchase(string developerPayload, string orderId, string packageName, string productId, int purchaseState, long purchaseTime, string purchaseToken)
        {
            this.developerPayload = developerPayload;
            this.orderId = orderId;
            this.packageName = packageName;
            this.productId = productId;
            this.purchaseState = purchaseState;
            this.purchaseTime = purchaseTime;
            this.purchaseToken = purchaseToken;
        }

        /// <summary>
        /// Lexicographic over fields in declaration order, returning the first nonzero result. A
        /// null argument returns 1, so null sorts before every instance. Example: two purchases
        /// that match up to productId, with states 1 and 0, return 1 whatever their times.
        /// </summary>
        public int CompareTo(Purchase obj)
        {
            if (obj == null)
                return 1;

            int result = string.CompareOrdinal(this.developerPayload, obj.developerPayload);
            if (result != 0)
                return result;

            result = string.CompareOrdinal(this.orderId, obj.orderId);
            if (result != 0)
                return result;

            result = string.CompareOrdinal(this.packageName, obj.packageName);
            if (result != 0)
                return result;

            result = string.CompareOrdinal(this.productId, obj.productId);
            if (result != 0)
                return result;

            // Yields -1, 0 or 1 instead of a difference, so comparing extreme values such as
            // int.MinValue and 1 cannot overflow and flip the sign.
            result = this.purchaseState < obj.purchaseState ? -1 : (this.purchaseState > obj.purchaseState ? 1 : 0);
            if (result != 0)
                return result;

            result = this.purchaseTime < obj.purchaseTime ? -1 : (this.purchaseTime > obj.purchaseTime ? 1 : 0);
            if (result != 0)
                return result;

            return string.CompareOrdinal(this.purchaseToken, obj.purchaseToken);
        }

        /// <summary>
        /// A non-Purchase argument makes the cast throw InvalidCastException; null passes the cast
        /// and gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((Purchase)obj);
        }

        /// <summary>
        /// comp is ignored, so every comparer sees the same field ordering.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            return this.CompareTo((Purchase)obj);
        }

        /// <summary>
        /// Same mixing scheme as Product, running from purchaseToken back to developerPayload; comp
        /// is not consulted, since no field needs it.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int x = 0;
            x = -1640531527 + ((this.purchaseToken != null ? this.purchaseToken.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            // Folds the 64-bit time into 32 bits by XOR of its halves; for example 4294967297,
            // that is 2^32 + 1, has low and high halves of 1 and folds to 0.
            x = -1640531527 + (((int)this.purchaseTime ^ (int)(this.purchaseTime >> 32)) + ((x << 6) + (x >> 2)));
            // The state value is added as its own hash.
            x = -1640531527 + (this.purchaseState + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.productId != null ? this.productId.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.packageName != null ? this.packageName.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.orderId != null ? this.orderId.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            x = -1640531527 + ((this.developerPayload != null ? this.developerPayload.GetHashCode() : 0) + ((x << 6) + (x >> 2)));
            return x;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// comp is not needed, since every field is a string or a primitive.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Purchase other = obj as Purchase;
            if (other == null)
                return false;
            return this.Equals(other);
        }

        /// <summary>
        /// Exact field-by-field match; strings compare ordinally and two nulls count as equal.
        /// </summary>
        public bool Equals(Purchase obj)
        {
            if (obj == null)
                return false;
            return string.Equals(this.developerPayload, obj.developerPayload)
                && string.Equals(this.orderId, obj.orderId)
                && string.Equals(this.packageName, obj.packageName)
                && string.Equals(this.productId, obj.productId)
                && this.purchaseState == obj.purchaseState
                && this.purchaseTime == obj.purchaseTime
                && string.Equals(this.purchaseToken, obj.purchaseToken);
        }

        /// <summary>
        /// Null or any non-Purchase argument yields false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Purchase x = obj as Purchase;
            if (x != null)
                return this.Equals(x);
            else
                return false;
        }
    }
}
