using System;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>The response model of user details of tenant owner</summary>
    public class OrgOwnerResponse
    {
        /// <summary>Gets tenant user id</summary>
        public string Id { get; }

        /// <summary>Gets the NIUA user ID of tenant owner</summary>
        public string NiuaId { get; }

        /// <summary>Gets first name of tenant owner</summary>
        public string FirstName { get; }

        /// <summary>Gets last name of tenant owner</summary>
        public string LastName { get; }

        /// <summary>Gets email of account</summary>
        public string Email { get; }

        /// <summary>Constructor</summary>
        public OrgOwnerResponse(string id, string niuaId, string firstName, string lastName, string email)
        {
            // Every field must be non-empty; a null or empty value throws ArgumentNullException
            // with that parameter's name.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(niuaId))
                throw new ArgumentNullException(nameof(niuaId));
            if (string.IsNullOrEmpty(firstName))
                throw new ArgumentNullException(nameof(firstName));
            if (string.IsNullOrEmpty(lastName))
                throw new ArgumentNullException(nameof(lastName));
            if (string.IsNullOrEmpty(email))
                throw new ArgumentNullException(nameof(email));
            // This has the same rules as CreateOrgOwnerResponse, so a change to one set of checks
            // likely belongs in both.
            Id = id;
            NiuaId = niuaId;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
        }
    }
}
