using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Session key request model
    ///
    /// Creates a new session key with provided settings
    /// </summary>
    public class CreateSessionKeyRequest
    {
        /// <summary>Gets the organization Id of session key. Required.</summary>
        public string OrgId { get; }

        /// <summary>Gets the User Id of the session key. Required.</summary>
        public string UserId { get; }

        /// <summary>Gets list of policy Ids attached to the session key.</summary>
        public IEnumerable<string> PolicyIds { get; }

        /// <summary>Gets list of policies attached to the session key.</summary>
        public IEnumerable<AuthPolicy> Policies { get; }

        /// <summary>
        /// Gets the duration of the session key in seconds. If the duration is not set, Caching can
        /// be used to caching a session key that is based on system time. See <see cref="CreateSessionKeyRequest.Caching"/>
        /// for details.
        /// </summary>
        public int? Duration { get; }

        /// <summary>
        /// Gets the flag to enable or disable caching. If this is set to true, the a session key based on
        /// the current system time is cached and the same session key is returned for a request.
        /// If later the policies need to be updated, the caching should be set to false so a new key is issued.
        /// Should be used in combination with <see cref="CreateSessionKeyRequest.Duration"/>
        /// </summary>
        public bool Caching { get; }

        /// <summary>Constructor</summary>
        public CreateSessionKeyRequest(string orgId, string userId, IEnumerable<string> policyIds, IEnumerable<AuthPolicy> policies, int? duration, bool caching) {
            // This constructor does no checks; the id exclusivity and caching-with-duration rules
            // exist only in Builder.Build.
            OrgId = orgId;
            UserId = userId;
            // Null is kept distinct from empty, because equality and hashing treat a missing list
            // differently from an empty one.
            PolicyIds = policyIds == null ? null : policyIds.ToList();
            Policies = policies == null ? null : policies.ToList();
            Duration = duration;
            Caching = caching;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var key = obj as CreateSessionKeyRequest;
            return key != null &&
                   OrgId == key.OrgId &&
                   UserId == key.UserId &&
                   Equals(PolicyIds, key.PolicyIds) &&
                   Equals(Policies, key.Policies) &&
                   Duration == key.Duration &&
                   Caching == key.Caching;
        }

        /// <summary>
        /// A null list equals only another null list, never an empty one; two non-null lists must
        /// match item by item in order.
        /// </summary>
        private bool Equals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            if (list1 == null && list2 != null)
                return false;
            if (list1 != null && list2 == null)
                return false;
            // Only the both-null case reaches here with nulls, and replacing them with empty
            // sequences makes it return true.
            list1 = list1 ?? Enumerable.Empty<T>();
            list2 = list2 ?? Enumerable.Empty<T>();
            return list1.SequenceEqual(list2);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = 329588496;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OrgId);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UserId);
            hashCode = hashCode * -1521134295 + GetHashCode(PolicyIds);
            hashCode = hashCode * -1521134295 + GetHashCode(Policies);
            // A missing duration hashes as zero, the same as a duration of zero seconds, which is
            // allowed because those are still unequal.
            hashCode = hashCode * -1521134295 + (Duration?.GetHashCode() ?? 0);
            hashCode = hashCode * -1521134295 + Caching.GetHashCode();
            return hashCode;
        }

        private int GetHashCode<T>(IEnumerable<T> list)
        {
            // A null list hashes as zero, while an empty list hashes to the seed, keeping null and
            // empty apart as Equals does.
            if (list == null)
                return 0;
            var hashCode = 122583446;
            foreach (var item in list)
            {
                hashCode = hashCode * -1521134295 + EqualityComparer<T>.Default.GetHashCode(item);
            }
            return hashCode;
        }

        /// <summary>This class provides helper methods for setting up a session key request.</summary>
        public class Builder
        {
            /// <summary>
            /// This one-day limit is what WithDuration checks against and what its error message
            /// calls 24 hours.
            /// </summary>
            private static TimeSpan _maxDuration = TimeSpan.FromDays(1);

            private string _orgId;
            private string _userId;
            private IEnumerable<string> _policyIds;
            private IEnumerable<AuthPolicy> _policies;
            private TimeSpan? _duration;
            /// <summary>
            /// Caching is on by default, so a caller that sets a duration must also call
            /// WithCaching(false) or Build throws.
            /// </summary>
            private bool _caching = true;

            /// <summary>Sets the user that session key is for. Required field if OrgId is not provided.</summary>
            public Builder WithUserId(string userId)
            {
                _userId = userId;
                return this;
            }

            /// <summary>Sets the org that session key is for. Required field if UserId is not provided.</summary>
            public Builder WithOrgId(string orgId)
            {
                _orgId = orgId;
                return this;
            }

            /// <summary>Sets a list of Policy Ids for policies that session key should be used for.</summary>
            public Builder WithPolicyIds(IEnumerable<string> policyIds)
            {
                _policyIds = policyIds == null ? null : policyIds.ToList();
                return this;
            }

            /// <summary>Sets a list of Policies that session key should be used for.</summary>
            public Builder WithPolicies(IEnumerable<AuthPolicy> policies)
            {
                _policies = policies == null ? null : policies.ToList();
                return this;
            }

            /// <summary>
            /// Sets the duration of the session key in seconds.
            /// This value should be used in conjuction with caching being disabled.
            /// </summary>
            public Builder WithDuration(TimeSpan duration)
            {
                // Only the upper bound is checked; zero or negative durations are accepted here.
                if (duration > _maxDuration)
                {
                    throw new ArgumentException("Duration cannot exceed 24 hours.", nameof(duration));
                }
                _duration = duration;
                return this;
            }

            /// <summary>
            /// Sets the flag to enable or disable caching. If this is set to true, the a session key based on
            /// the current system time is cached and the same session key is returned for a request.
            /// If later the policies need to be updated, the caching should be set to false so a new key is issued.
            /// Should be used in combination with settings duration to null.
            /// </summary>
            public Builder WithCaching(bool caching)
            {
                _caching = caching;
                return this;
            }

            /// <summary>Builds the session key request.</summary>
            public CreateSessionKeyRequest Build()
            {
                // Exactly one of orgId and userId must be set; both missing and both set are
                // rejected.
                if (string.IsNullOrEmpty(_orgId) && string.IsNullOrEmpty(_userId))
                    throw new ArgumentException("You need to provide userId or orgId");

                if (!string.IsNullOrEmpty(_orgId) && !string.IsNullOrEmpty(_userId))
                    throw new ArgumentException("You can just provide either userId or orgId");

                // A duration together with caching is rejected, so at most one of them is active
                // in a built request.
                if (_duration != null && _caching)
                    throw new ArgumentException(
                        "You cannot enable caching and set a custom duration. With caching enabled you will get a session key which is at least 5 min valid.");

                int? duration = default;
                if (_duration != null)
                {
                    // Seconds are rounded to the nearest whole number: 90.6 seconds becomes 91,
                    // and one day becomes 86400.
                    duration = Convert.ToInt32(_duration.Value.TotalSeconds);
                }

                return new CreateSessionKeyRequest(
                    orgId: _orgId,
                    userId: _userId,
                    policyIds: _policyIds,
                    policies: _policies,
                    duration: duration,
                    caching: _caching
                );
            }
        }
    }
}
