using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>OrgInfo contains info about an Organization</summary>
    public class AuthOrg
    {
        /// <summary>Gets ID of the organization.</summary>
        public string Id { get; }

        /// <summary>Gets name of the organization, usually the name of the company.</summary>
        public string Name { get; }

        /// <summary>Gets the NIUA User ID of the organization's owner.</summary>
        public string OwnerId { get; }

        /// <summary>Constructor</summary>
        public AuthOrg(string id, string name, string ownerId)
        {
            // Empty strings are rejected along with null, but both are reported as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrEmpty(ownerId))
                throw new ArgumentNullException(nameof(ownerId));
            Id = id;
            Name = name;
            OwnerId = ownerId;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Only another AuthOrg or a subclass can compare equal; any other type, or null, gives
            // false.
            var orgInfo = obj as AuthOrg;
            return orgInfo != null &&
                   Id == orgInfo.Id &&
                   Name == orgInfo.Name &&
                   OwnerId == orgInfo.OwnerId;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = -1985341697;
            // Each field is folded in with the same multiplier, so field order affects the hash,
            // and null fields hash to zero.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OwnerId);
            return hashCode;
        }
    }
}
