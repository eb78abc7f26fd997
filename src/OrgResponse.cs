using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>The response model of a tenant org</summary>
    public class OrgResponse
    {
        /// <summary>Gets organization Id required to access services.</summary>
        public string Id { get; }

        /// <summary>Gets organization name for tenant.</summary>
        public string Name { get; }

        /// <summary>Gets owner user details.</summary>
        public OrgOwnerResponse Owner { get; }

        /// <summary>Gets organization workspaces</summary>
        public IEnumerable<WorkspaceDefinition> Workspaces { get; }

        /// <summary>Constructor</summary>
        public OrgResponse(string id, string name, OrgOwnerResponse owner, IEnumerable<WorkspaceDefinition> workspaces)
        {
            // A workspace list is required but may be empty, so an org with no workspaces is still
            // a valid response.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            if (workspaces == null)
                throw new ArgumentNullException(nameof(workspaces));
            Id = id;
            Name = name;
            Owner = owner;
            // Workspaces are copied into a list so later changes to the caller's sequence do not
            // affect this response.
            Workspaces = workspaces.ToList();
        }
    }
}
