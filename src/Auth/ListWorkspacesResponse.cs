using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemLink.Auth.Auth
{
    ///<summary>Class to wrap the ListWorkspaces HTTP Response.</summary>
    public class ListWorkspacesResponse
    {
        /// <summary>
        /// Total count of workspaces.
        /// </summary>
        public int TotalCount { get; }

        /// <summary>
        /// Workspace collection.
        /// </summary>
        public IEnumerable<WorkspaceDefinition> Workspaces { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspaces">Set of workspaces.</param>
        public ListWorkspacesResponse(IEnumerable<WorkspaceDefinition> workspaces)
        {
            // The sequence is enumerated once here for the count and kept as passed. A lazy source
            // is enumerated again by readers and may no longer match TotalCount.
            if (workspaces == null)
            {
                throw new ArgumentNullException(nameof(workspaces));
            }

            TotalCount = workspaces.Count();
            Workspaces = workspaces;
        }
    }
}
