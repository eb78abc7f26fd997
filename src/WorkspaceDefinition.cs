using System;
using System.Collections.Generic;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Represents a workspace definition.
    /// </summary>
    public class WorkspaceDefinition
    {
        /// <summary>
        /// Gets the ID of the workspace.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the name of the workspace.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets a value indicating whether the workspace is enabled.
        /// </summary>
        public bool Enabled { get; }

        /// <summary>
        /// Gets a value indicating whether the workspace is the default workspace.
        /// </summary>
        public bool Default { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceDefinition"/> class 
        /// with the specified parameters.
        /// </summary>
        /// <param name="id">The ID of the workspace.</param>
        /// <param name="name">The name of the workspace.</param>
        /// <param name="enabled">
        /// A value indicating whether the workspace is enabled.
        /// Set to <c>true</c> if the workspace is enabled; otherwise, <c>false</c>.
        /// </param>
        /// <param name="default">
        /// A value indicating whether the workspace is the default workspace.
        /// Set to <c>true</c> if the workspace is the default workspace; otherwise, <c>false</c>.
        /// </param>
        public WorkspaceDefinition(string id, string name, bool enabled, bool @default)
        {
            // Both empty and null are rejected with ArgumentNullException, so workspaces
            // deserialized without an ID or name make the converters throw.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            Id = id;
            Name = name;
            Enabled = enabled;
            Default = @default;
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            // Compares all four fields by value, so two instances with the same ID but different
            // names or flags are not equal.
            var definition = obj as WorkspaceDefinition;
            return definition != null &&
                   Id == definition.Id &&
                   Name == definition.Name &&
                   Enabled == definition.Enabled &&
                   Default == definition.Default;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Combines the same four fields that Equals compares, keeping equal objects on equal
            // hash codes; the arithmetic wraps on overflow rather than throwing, since the project
            // setting for checked arithmetic is off by default.
            int hashCode = -1075381656;
            hashCode = hashCode * -1224136295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1224136295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1224136295 + EqualityComparer<bool>.Default.GetHashCode(Enabled);
            hashCode = hashCode * -1224136295 + EqualityComparer<bool>.Default.GetHashCode(Default);
            return hashCode;
        }
    }
}
