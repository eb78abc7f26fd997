using System;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>The response model of user details of tenant owner</summary>
    public class CreateOrgOwnerResponse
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
        public CreateOrgOwnerResponse(string id, string niuaId, string firstName, string lastName, string email)
        {
            // Every field is required, including the tenant user id assigned when the tenant was
            // created.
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
            // Values are stored without trimming or format checks; whitespace-only strings pass
            // the empty check.
            Id = id;
            NiuaId = niuaId;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
        }
    }
}
