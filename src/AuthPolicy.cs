using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Holds the policy definition including all its statements</summary>
    public class AuthPolicy
    {
        /// <summary>Gets the policy statements</summary>
        public IEnumerable<AuthStatement> Statements { get; }

        /// <summary>Constructor</summary>
        /// <param name="statements">List of statements in this policy. Each statement defines actions and resources that this policy applies to</param>
        public AuthPolicy(IEnumerable<AuthStatement> statements)
        {
            // The sequence is stored as given, not copied, so later changes to the caller's
            // collection show through.
            Statements = statements ?? throw new ArgumentNullException(nameof(statements));
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var policyInfo = obj as AuthPolicy;
            // Statements must match in the same order; the same statements in another order are
            // not equal.
            return policyInfo != null &&
                   Statements.SequenceEqual(policyInfo.Statements);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = 665268994;
            // The hash walks every statement, so its cost grows with policy size and it follows
            // the statement order used by Equals.
            foreach (var statement in Statements)
            {
                hashCode = hashCode * -1997410482 + EqualityComparer<AuthStatement>.Default.GetHashCode(statement);
            }
            return hashCode;
        }

        /// <summary>Get policy info with admin privilege</summary>
        public static AuthPolicy AdminPolicyInfo { get; } = new AuthPolicy(
            new[]
            {
                new AuthStatement(
                    new[] { "*" },
                    new[] { "*" },
                    "*")
            });
    }
}
