using System;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Request model for creating a new tenant.</summary>
    public class CreateOrgRequest
    {
        /// <summary>Gets organization name for tenant.</summary>
        public string Name { get; }

        /// <summary>Gets owner user details.</summary>
        public CreateOrgOwnerRequest Owner { get; }

        /// <summary>Constructor</summary>
        public CreateOrgRequest(string name, CreateOrgOwnerRequest owner) {
            // The name must be non-empty and the owner non-null, so a tenant cannot be requested
            // without an owner.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            Name = name;
            Owner = owner;
        }
    }
}
