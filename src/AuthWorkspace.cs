using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Stored information of a tenant workspace</summary>
    public class AuthWorkspace
    {
        /// <summary>Gets Id of the workspace</summary>
        public string Id { get; }

        /// <summary>Gets friendly name of the workspace</summary>
        public string Name { get; }

        /// <summary>Gets bool that specifies whether workspace is enabled or not.</summary>
        public bool Enabled { get; }

        /// <summary>Gets whether workspace is the default or not for the tenant organization.</summary>
        public bool Default { get; }

        /// <summary>Constructor</summary>
        public AuthWorkspace(string id, string name, bool enabled, bool @default)
        {
            // The id and name must be non-empty; the Enabled and Default flags have no constraint.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            Id = id;
            Name = name;
            Enabled = enabled;
            Default = @default;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var wsInfo = obj as AuthWorkspace;
            // Both flags take part in equality, so turning a workspace on or off makes it unequal
            // to its earlier snapshot.
            return wsInfo != null &&
                   Id == wsInfo.Id &&
                   Name == wsInfo.Name &&
                   Enabled == wsInfo.Enabled &&
                   Default == wsInfo.Default;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = -1075381656;
            // This multiplier differs from the one in the other types, which matters only within
            // this type's own hash.
            hashCode = hashCode * -1224136295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1224136295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1224136295 + EqualityComparer<bool>.Default.GetHashCode(Enabled);
            hashCode = hashCode * -1224136295 + EqualityComparer<bool>.Default.GetHashCode(Default);
            return hashCode;
        }
    }
}
