using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Contains information of resources to apply actions to.</summary>
    public class AuthStatement
    {
        /// <summary>Gets list of actions allowed in this statement</summary>
        public IEnumerable<string> Actions { get; }

        /// <summary>Gets list of resources that these actions apply to</summary>
        public IEnumerable<string> Resource { get; }

        /// <summary>Gets the workspace id that this statement applies to.</summary>
        public string Workspace { get; }

        /// <summary>Constructor</summary>
        /// <param name="actions">List of actions allowed</param>
        /// <param name="resource">List of resources that these actions apply to</param>
        /// <param name="workspace">Workspace Id that this statement applies to.</param>
        public AuthStatement(IEnumerable<string> actions, IEnumerable<string> resource, string workspace)
        {
            // The workspace is checked before actions and resources, so with several bad arguments
            // it is the one reported.
            if (string.IsNullOrEmpty(workspace))
                throw new ArgumentNullException(nameof(workspace));
            // Actions and resources are stored without copying, so equality and hashing follow any
            // later change to the caller's collections.
            Actions = actions ?? throw new ArgumentNullException(nameof(actions));
            Resource = resource ?? throw new ArgumentNullException(nameof(resource));
            Workspace = workspace;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var statementInfo = obj as AuthStatement;
            // Actions and resources must match in order; reordered lists with the same items are
            // not equal.
            return statementInfo != null &&
                   Actions.SequenceEqual(statementInfo.Actions) &&
                   Resource.SequenceEqual(statementInfo.Resource) &&
                   Workspace == statementInfo.Workspace;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = -265881034;
            // Actions and resources go into one running hash, so moving an item from one list to
            // the other can give the same hash with unequal objects.
            foreach (var action in Actions)
            {
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(action);
            }
            foreach (var resource in Resource)
            {
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(resource);
            }
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Workspace);
            return hashCode;
        }
    }
}
