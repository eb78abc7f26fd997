using System.Collections.Generic;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Stores the split responses from SplitResources.
    /// </summary>
    public class ResourceAuthorizationResponse
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="authorizedResourceIds">List of authorized resource IDs.</param>
        /// <param name="unauthorizedResourceIds">List of unauthorized resource IDs.</param>
        public ResourceAuthorizationResponse(IEnumerable<ResourceId> authorizedResourceIds, IEnumerable<ResourceId> unauthorizedResourceIds)
        {
            // The sequences are stored as passed, not copied.
            AuthorizedResourceIds = authorizedResourceIds;
            UnauthorizedResourceIds = unauthorizedResourceIds;
        }

        /// <summary>
        /// List of authorized resource IDs.
        /// </summary>
        public IEnumerable<ResourceId> AuthorizedResourceIds { get; }

        /// <summary>
        /// List of unauthorized resource IDs.
        /// </summary>
        public IEnumerable<ResourceId> UnauthorizedResourceIds { get; }
    }
}
