using System;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Response model for creating a new tenant.</summary>
    public class CreateOrgResponse
    {
        /// <summary>Gets organization Id required to access services.</summary>
        public string Id { get; }

        /// <summary>Gets organization name for tenant.</summary>
        public string Name { get; }

        /// <summary>Gets owner user details.</summary>
        public CreateOrgOwnerResponse Owner { get; }

        /// <summary>Constructor</summary>
        public CreateOrgResponse(string id, string name, CreateOrgOwnerResponse owner)
        {
            // All three values are required, so a response always names the new org and its owner.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            // Only the strings were checked for empty; the owner object is kept as given.
            Id = id;
            Name = name;
            Owner = owner;
        }
    }
}
