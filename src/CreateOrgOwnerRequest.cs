using System;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>User details of tenant owner</summary>
    public class CreateOrgOwnerRequest
    {
        /// <summary>Gets the NIUA user ID of tenant owner</summary>
        public string NiuaId { get; }

        /// <summary>Gets first name of tenant owner</summary>
        public string FirstName { get; }

        /// <summary>Gets last name of tenant owner</summary>
        public string LastName { get; }

        /// <summary>Gets email of account</summary>
        public string Email { get; }

        /// <summary>Constructor</summary>
        public CreateOrgOwnerRequest(string niuaId, string firstName, string lastName, string email)
        {
            // All four owner fields are required here, unlike AuthUser, where the names and email
            // are optional.
            if (string.IsNullOrEmpty(niuaId))
                throw new ArgumentNullException(nameof(niuaId));
            if (string.IsNullOrEmpty(firstName))
                throw new ArgumentNullException(nameof(firstName));
            if (string.IsNullOrEmpty(lastName))
                throw new ArgumentNullException(nameof(lastName));
            if (string.IsNullOrEmpty(email))
                throw new ArgumentNullException(nameof(email));
            // The values are stored as given; a non-empty check does not reject whitespace-only
            // strings.
            NiuaId = niuaId;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
        }
    }
}
