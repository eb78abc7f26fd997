using System.Threading.Tasks;
using NationalInstruments.SystemLink.Auth.Auth;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// A client interface for performing requests to the auth server.
    /// </summary>
    public interface IUserServicesClient
    {
        /// <summary>
        /// Asynchronously tries to verify a SystemLink API key is valid.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>A <see cref="Task"/> containing an <see cref="AuthResult" /> with the result of the authorization.</returns>
        Task<AuthResult> AuthAsync(string apiKey);

        /// <summary>
        /// Asynchronously creates a new organization.
        /// </summary>
        /// <param name="whitelistedApiKey">The whitelisted API token to ensure the caller has permission.</param>
        /// <param name="request">The create organization request.</param>
        /// <returns>A <see cref="Task"/> containing an <see cref="OrgResponse" />.</returns>
        Task<OrgResponse> CreateOrgAsync(string whitelistedApiKey, CreateOrgRequest request);

        /// <summary>
        /// Asynchronously retrieves system organization.
        /// </summary>
        /// <param name="whitelistedApiKey">The whitelisted API token to ensure the caller has permission.</param>
        /// <returns>A <see cref="Task"/> containing the <see cref="OrgResponse" /> of the system org.</returns>
        Task<OrgResponse> GetSystemLinkOrgAsync(string whitelistedApiKey);

        /// <summary>
        /// Creates or updates a workspace.
        /// </summary>
        /// <param name="apiKey">The API Key.</param>
        /// <param name="request">The create workspace request.</param>
        /// <returns>Workspace Specification.</returns>
        Task<WorkspaceDefinition> PutWorkspaceAsync(string apiKey, WorkspaceDefinition request);

        /// <summary>
        /// Creates a session key for the specified user.
        /// </summary>
        /// <param name="whitelistedApiKey">Whitelisted API key.</param>
        /// <param name="request">Create session request.</param>
        /// <returns>Create session key response.</returns>
        Task<CreateSessionKeyResponse> CreateSessionKeyAsync(string whitelistedApiKey, CreateSessionKeyRequest request);

        /// <summary>
        /// Queries for workspaces with the specified Ids.
        /// </summary>
        /// <param name="apiKey">The API Key.</param>
        /// <returns>ListWorkspaces response.</returns>
        Task<ListWorkspacesResponse> ListWorkspacesAsync(string apiKey);
    }
}
