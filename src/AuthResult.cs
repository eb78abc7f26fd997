using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Represents results of session-key validation.</summary>
    public class AuthResult
    {
        /// <summary>The reason for validation failure, if any.</summary>
        public string FailureReason { get; }

        /// <summary>List of allow-policies attached to a session-key</summary>
        public IEnumerable<AuthPolicy> Policies { get; }

        /// <summary>Specifies whether validation was successful or not.</summary>
        public AuthStatus Status { get; }

        /// <summary>Gets tenant user info if validation was successful, otherwise null.</summary>
        public AuthUser User { get; }

        /// <summary>Gets tenant organization info if validation was successful, otherwise null.</summary>
        public AuthOrg Org { get; }

        /// <summary>
        /// Gets the list of all workspaces in the organization. Validation can be successful without any
        /// workspaces defined for an org. This happens for organizations that have just been created.
        /// When validation fails, this will be an empty list.
        /// </summary>
        public IEnumerable<AuthWorkspace> Workspaces { get; }

        /// <summary>
        /// Workspaces and policies are copied into lists, so callers cannot change them afterwards
        /// and repeated enumeration is stable.
        /// </summary>
        private AuthResult(AuthStatus status, AuthUser user, AuthOrg org, IEnumerable<AuthWorkspace> workspaces, IEnumerable<AuthPolicy> policies, string failureReason )
        {
            Status = status;
            User = user;
            Org = org;
            // A null workspaces or policies argument throws here; the factory methods check for
            // null or pass empty arrays first.
            Workspaces = workspaces.ToList();
            Policies = policies.ToList();
            FailureReason = failureReason;
        }

        /// <summary>Create an empty AuthInfo for a success status.</summary>
        public static AuthResult CreateEmpty()
        {
            // This is a success with no user, org or failure reason, so callers cannot treat
            // Success as a promise that User and Org are set.
            return new AuthResult(AuthStatus.Success, default, default, Array.Empty<AuthWorkspace>(), Array.Empty<AuthPolicy>(), default);
        }

        /// <summary>
        /// Create a validation createSuccess result for either jwt or session key validation.
        /// </summary>
        /// <param name="user">Tenant user info</param>
        /// <param name="org">Tenant organization info</param>
        /// <param name="workspaces">List of all workspaces in tenant organization</param>
        /// <param name="policies">Policies & Statements in validated session key</param>
        public static AuthResult CreateSuccess(AuthUser user, AuthOrg org, IEnumerable<AuthWorkspace> workspaces, IEnumerable<AuthPolicy> policies)
        {
            // Every argument must be non-null, so a successful validation always carries a user,
            // an org and both lists.
            if (user == null)
                throw new ArgumentNullException(nameof(user));
            if (org == null)
                throw new ArgumentNullException(nameof(org));
            if (workspaces == null)
                throw new ArgumentNullException(nameof(workspaces));
            if (policies == null)
                throw new ArgumentNullException(nameof(policies));
            return new AuthResult(AuthStatus.Success, user, org, workspaces, policies, default);
        }

        /// <summary>Create a validation failure result.</summary>
        public static AuthResult CreateFailure(string reason)
        {
            // A failure needs a non-empty reason; User and Org stay null and both lists are empty.
            if (string.IsNullOrEmpty(reason))
                throw new ArgumentNullException(nameof(reason));
            return new AuthResult(AuthStatus.Failure, default, default, Array.Empty<AuthWorkspace>(), Array.Empty<AuthPolicy>(), reason);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var internalValidationResult = obj as AuthResult;
            // Workspaces and policies are compared in order, so the same items in another order
            // make the results unequal.
            return internalValidationResult != null &&
                   Status == internalValidationResult.Status &&
                   EqualityComparer<AuthUser>.Default.Equals(User, internalValidationResult.User) &&
                   EqualityComparer<AuthOrg>.Default.Equals(Org, internalValidationResult.Org) &&
                   Workspaces.SequenceEqual(internalValidationResult.Workspaces) &&
                   Policies.SequenceEqual(internalValidationResult.Policies) &&
                   FailureReason == internalValidationResult.FailureReason;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = -1784974699;
            hashCode = hashCode * -1521134295 + Status.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<AuthUser>.Default.GetHashCode(User);
            hashCode = hashCode * -1521134295 + EqualityComparer<AuthOrg>.Default.GetHashCode(Org);
            // FailureReason is hashed before the lists, a different order from Equals, which does
            // not affect correctness.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FailureReason);
            foreach (var wk in Workspaces)
            {
                hashCode = hashCode * -1521134295 + EqualityComparer<AuthWorkspace>.Default.GetHashCode(wk);
            }
            foreach (var p in Policies)
            {
                hashCode = hashCode * -1521134295 + EqualityComparer<AuthPolicy>.Default.GetHashCode(p);
            }
            return hashCode;
        }

        /// <summary>Get the default workspace</summary>
        /// <remarks>Uses the first workspace with Default==true from the Workspaces list as the default.</remarks>
        public AuthWorkspace DefaultWorkspace
        {
            // Returns null when no workspace is marked default, which is normal for a newly
            // created org or a failed result.
            get { return Workspaces.FirstOrDefault(w => w.Default); }
        }

        /// <summary>Get the workspace with the given id or null, if not found</summary>
        /// <remarks>Returns the first workspace with Id == id from the Workspaces list</remarks>
        public AuthWorkspace GetWorkspace(string id)
        {
            // Matching is exact and case-sensitive; a null id matches nothing, because every
            // workspace id is non-empty.
            return Workspaces.FirstOrDefault(w => w.Id == id);
        }
    }
}
