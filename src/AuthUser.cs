using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>UserInfo contains the user attributes used in session-key validation</summary>
    public class AuthUser
    {
        /// <summary>Gets NIUA user Id</summary>
        public string Id { get; }

        /// <summary>Gets user organization Id. Associated with the tenancy subdomain.</summary>
        public string OrgId { get; }

        /// <summary>Gets user NIUA Id.</summary>
        public string NiuaId { get; }

        /// <summary>Gets the login email used by the user.</summary>
        public string Login { get; }

        /// <summary>Gets user's first name.</summary>
        public string FirstName { get; }

        /// <summary>Gets user's last name</summary>
        public string LastName { get; }

        /// <summary>Gets the user's email. May be same as login email or different.</summary>
        public string Email { get; }

        /// <summary>Constructor</summary>
        public AuthUser(string id, string orgId, string niuaId, string login, string firstName, string lastName, string email)
        {
            // Only the three ids are required; login, names and email may be null or empty.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(orgId))
                throw new ArgumentNullException(nameof(orgId));
            if (string.IsNullOrEmpty(niuaId))
                throw new ArgumentNullException(nameof(niuaId));
            Id = id;
            OrgId = orgId;
            NiuaId = niuaId;
            Login = login;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var userInfo = obj as AuthUser;
            // Every field takes part in equality, so a changed name or email makes two users with
            // the same id unequal.
            return userInfo != null &&
                   Id == userInfo.Id &&
                   OrgId == userInfo.OrgId &&
                   NiuaId == userInfo.NiuaId &&
                   Login == userInfo.Login &&
                   FirstName == userInfo.FirstName &&
                   LastName == userInfo.LastName &&
                   Email == userInfo.Email;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = -1085281887;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OrgId);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(NiuaId);
            // The optional fields may be null; EqualityComparer hashes null as zero without
            // throwing.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Login);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FirstName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LastName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Email);
            return hashCode;
        }
    }
}
