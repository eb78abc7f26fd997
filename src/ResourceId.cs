using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Represents the identifier of a specified SystemLink resource.
    /// </summary>
    public class ResourceId
    {
        /// <summary>
        /// ResourceId that is globally applicable to all workspaces and resource IDs.
        /// </summary>
        public static readonly ResourceId Global = new ResourceId(GlobalWorkspaceId);

        /// <summary>
        /// The corresponding Global workspace ID.
        /// </summary>
        public static string GlobalWorkspaceId
        {
            // This is a property rather than a const, so callers read it at run time instead of
            // compiling the value into their own assemblies.
            get
            {
                return "global";
            }
        }

        /// <summary>
        /// Initializes a new instance of ResourceId class that explicitly forces a 
        /// wildcard resource on the specified workspace.
        /// </summary>
        /// <param name="workspace">Workspace where the resource lives.</param>
        public ResourceId(string workspace) : this("*", workspace) { }

        /// <summary>
        /// Initializes a new instance of ResourceId class.
        /// </summary>
        /// <param name="resource">The resource identifier or wildcard pattern.</param>
        /// <param name="workspace">The workspace containing the resource.</param>
        public ResourceId(string resource, string workspace)
        {
            // An empty resource is accepted; only null is rejected. The workspace, by contrast,
            // must hold non-whitespace text.
            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource), "Value cannot be null");
            }
            if (string.IsNullOrWhiteSpace(workspace))
            {
                throw new ArgumentException("Value cannot be null or white space", nameof(workspace));
            }
            Resource = resource;
            Workspace = workspace;
        }

        /// <summary>
        /// Resource identifier.
        /// </summary>
        public string Resource { get; }

        /// <summary>
        /// Workspace identifier.
        /// </summary>
        public string Workspace { get; }

        /// <summary>
        /// Returns true if the resource ID objects are logically equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Comparison is ordinal and case-sensitive, and it matches the string contents,
            // wildcards included, so "*" equals only "*".
            var id = obj as ResourceId;
            return id != null
                && Resource == id.Resource
                && Workspace == id.Workspace;
        }

        /// <summary>
        /// Computes the hash code of the resource ID object.
        /// </summary>
        public override int GetHashCode()
        {
            // This combines both fields to stay consistent with Equals. Unchecked overflow is
            // expected and just wraps around.
            var hashCode = -565431373;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Resource);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Workspace);
            return hashCode;
        }
    }
}
