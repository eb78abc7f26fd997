using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Evaluates AuthPolicy statements.
    /// </summary>
    public static class PolicyEvaluator
    {
        /// <summary>
        /// Regex.CacheSize is process-wide, so this affects every static Regex call in the
        /// application, not just the ones made here; Matches relies on the cache because it
        /// rebuilds the same pattern string on every call.
        /// </summary>
        static PolicyEvaluator()
        {
            // Default of 15 may be too small for some use cases. Setting it to some higher max.
            Regex.CacheSize = 10000;
        }

        /// <summary>
        /// Returns resource IDs associated with the required action.
        /// </summary>
        /// <param name="requiredAction">The required action.</param>
        /// <param name="policies">The policies to evaluate.</param>
        public static IEnumerable<ResourceId> GetResourcePattern(string requiredAction, IEnumerable<AuthPolicy> policies)
        {
            // A HashSet relies on ResourceId's value equality, so the same resource and workspace
            // granted by several statements or policies appear once.
            var result = new HashSet<ResourceId>();
            foreach (var policy in policies)
            {
                CollectMatchingResourceIds(result, requiredAction, policy);
            }
            return result;
        }

        /// <summary>
        /// Filters the requested resource IDs for those that are allowed by the policies.
        /// </summary>
        /// <param name="resourceIds">The requested resource IDs.</param>
        /// <param name="requiredAction">The required action.</param>
        /// <param name="policies">The policies to evaluate.</param>
        public static IEnumerable<ResourceId> FilterResources(IEnumerable<ResourceId> resourceIds, string requiredAction, IEnumerable<AuthPolicy> policies)
        {
            // This is lazily evaluated: policies are checked only as the caller enumerates, and
            // each enumeration repeats the checks.
            foreach (var resourceId in resourceIds)
            {
                if (IsAllowed(resourceId, requiredAction, policies))
                {
                    yield return resourceId;
                }
            }
        }

        /// <summary>
        /// Splits the requested resource IDs to those that are authorized by the policies and those that are not.
        /// </summary>
        /// <param name="resourceIds">The requested resource IDs.</param>
        /// <param name="requiredAction">The required action.</param>
        /// <param name="policies">The policies to evaluate.</param>
        public static ResourceAuthorizationResponse SplitResources(IEnumerable<ResourceId> resourceIds, string requiredAction, IEnumerable<AuthPolicy> policies)
        {
            // Every input ends up in exactly one of the two lists, and each list keeps the input
            // order.
            var allowedResourceIds = new List<ResourceId>();
            var unprocessedResourceIds = new List<ResourceId>();
            foreach (var resourceId in resourceIds)
            {
                if (IsAllowed(resourceId, requiredAction, policies))
                {
                    allowedResourceIds.Add(resourceId);
                }
                else
                {
                    unprocessedResourceIds.Add(resourceId);
                }
            }
            return new ResourceAuthorizationResponse(allowedResourceIds, unprocessedResourceIds);
        }


        /// <summary>
        /// Determines the input action is present in the policies.
        /// </summary>
        /// <param name="requiredAction">The required action.</param>
        /// <param name="policies">The policies to evaluate.</param>
        /// <returns>Whether the required action is present in the policies.</returns>
        public static bool HasAction(string requiredAction, IEnumerable<AuthPolicy> policies)
        {
            foreach (var policy in policies)
            {
                if (HasAction(requiredAction, policy))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool HasAction(string requiredAction, AuthPolicy policy)
        {
            foreach (var statement in policy.Statements)
            {
                if (HasAction(requiredAction, statement))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool HasAction(string requiredAction, AuthStatement statement)
        {
            return AnyMatch(requiredAction, statement.Actions);
        }

        /// <summary>
        /// Determines whether the resource IDs are allowed by the list of policies.
        /// </summary>
        /// <param name="resourceIds">The requested resource IDs.</param>
        /// <param name="requiredAction">The required action.</param>
        /// <param name="policies">The policies to evaluate.</param>
        /// <returns>Whether the resource Ids are allowed.</returns>
        public static bool IsAllowed(IEnumerable<ResourceId> resourceIds, string requiredAction, IEnumerable<AuthPolicy> policies)
        {
            // An empty resourceIds returns true, and the first denied ID stops the check.
            foreach (var resourceId in resourceIds)
            {
                if (!IsAllowed(resourceId, requiredAction, policies))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the resource ID is allowed by the list of policies.
        /// </summary>
        /// <param name="resourceId">The requested resource ID.</param>
        /// <param name="requiredAction">The required action.</param>
        /// <param name="policies">The policies to evaluate.</param>
        /// <returns>Whether the resource Id is allowed.</returns>
        public static bool IsAllowed(ResourceId resourceId, string requiredAction, IEnumerable<AuthPolicy> policies)
        {
            // Policies are only additive: there is no deny, so any one statement that grants the
            // action, resource and workspace allows the resource, and empty policies allow
            // nothing.
            foreach (var policy in policies)
            {
                if (IsAllowed(resourceId, requiredAction, policy))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Determines whether any of the actions are allowed on the workspace by the policies. This is meant for use on
        /// determining if we should allow workspace-level operations such as list resources, creating a new resource,
        /// and any operation like query statistics that is done at the workspace level.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="actions">The set of actions.</param>
        /// <param name="policies">The policies to evaluate.</param>
        /// <returns>Whether the workspace and actions are allowed.</returns>
        public static bool IsAnyAllowed(string workspace, IEnumerable<string> actions, IEnumerable<AuthPolicy> policies)
        {
            // Only the workspace and action are checked, not the resource, so a statement limited
            // to specific resources still grants workspace-level operations.
            return policies.Any(p => p.Statements.Any(s => IsAnyAllowed(workspace, actions, s)));
        }

        /// <summary>
        /// Converts a resource pattern into a regular expression.
        /// </summary>
        /// <param name="resourcePattern">The resource pattern.</param>
        /// <returns>The regular expression.</returns>
        public static Regex ToRegex(string resourcePattern)
        {
            return new Regex(ConvertToPattern(resourcePattern));
        }

        /// <summary>
        /// Converts a set of resource patterns into a compiled regular expression lambda function that operates
        /// over input type 'T'.
        /// </summary>
        /// <typeparam name="T">Type on which to create a expression.</typeparam>
        /// <param name="idProperty">ID property expression.</param>
        /// <param name="workspaceProperty"><paramref name="idProperty"/>'s corresponding workspace property expression."/></param>
        /// <param name="resourcePatterns">Set of resource patterns / IDs.</param>
        /// <returns>Lambda expression to enforce authorization checks.</returns>
        public static Expression<Func<T, bool>> ToLambda<T>(
            Expression<Func<T, string>> idProperty,
            Expression<Func<T, string>> workspaceProperty,
            IEnumerable<ResourceId> resourcePatterns)
        {
            // Replace relavant lambda parameters.
            var workspaceExpression = ParameterRebinder.ReplaceParameters(
                idProperty.Parameters
                    .Select((f, i) => new {f, t = workspaceProperty.Parameters[i]})
                    .ToDictionary(p => p.t, p => p.f),
                workspaceProperty.Body);

            // The chain starts from false, so an empty resourcePatterns yields a lambda that
            // rejects every row. Each pattern ORs in resource AND workspace, e.g. ("a*","w1")
            // gives false | (IsMatch(id,"^a.*$") & ws=="w1").
            Expression pol = Expression.Constant(false);

            // Evaluate resources.
            foreach (var resourcePattern in resourcePatterns)
            {
                // The workspace body was rebound to idProperty's parameters above, so both halves
                // read the same lambda parameter.
                var resPolicyResourcePattern = GetMatchExpression(idProperty.Body, resourcePattern.Resource);
                var resPolicyWorkspacePattern = GetMatchExpression(workspaceExpression, resourcePattern.Workspace);
                pol = Expression.Or(pol, Expression.And(resPolicyResourcePattern, resPolicyWorkspacePattern));
            }

            return Expression.Lambda<Func<T, bool>>(pol, idProperty.Parameters);
        }

        /// <summary>
        /// Converts a set of resource patterns into a compiled regular expression lambda function that operates
        /// over input type 'T'.
        /// </summary>
        /// <typeparam name="T">Type on which to create a expression.</typeparam>
        /// <param name="workspaceProperty">Workspace property expression.</param>
        /// <param name="resourcePatterns">Set of resource patterns / IDs.</param>
        /// <returns>Lambda expression to enforce authorization checks.</returns>
        public static Expression<Func<T, bool>> ToLambda<T>(
            Expression<Func<T, string>> workspaceProperty,
            IEnumerable<ResourceId> resourcePatterns)
        {
            // Starting from false means an empty resourcePatterns matches no workspace; resource
            // parts of the patterns are ignored.
            Expression pol = Expression.Constant(false);
            // Evaluate resources.
            foreach (var resourcePattern in resourcePatterns)
            {
                var resPolicyWorkspacePattern = GetMatchExpression(workspaceProperty.Body, resourcePattern.Workspace);
                pol = Expression.Or(pol, resPolicyWorkspacePattern);
            }

            return Expression.Lambda<Func<T, bool>>(pol, workspaceProperty.Parameters);
        }

        private static Expression GetMatchExpression(Expression property, string pattern)
        {
            // A bare "*" becomes a constant true, so query providers get no regex to translate for
            // it.
            if (pattern == "*")
            {
                return Expression.Constant(true);
            }
            // Patterns without a wildcard use plain equality, which query providers can translate
            // more readily than a Regex.IsMatch call.
            if (!pattern.Contains("*"))
            {
                // Equality check, not wildcard.
                return Expression.Equal(property, Expression.Constant(pattern));
            }

            var patternText = ConvertToPattern(pattern);
            var matchExpr = Expression.Constant(patternText);
            // This uses the static Regex.IsMatch(string, string) without Singleline, unlike
            // Matches, so in memory "." here does not match a newline inside the property value.
            return Expression.Call(typeof(Regex), nameof(Regex.IsMatch), null, property, matchExpr);
        }

        private static bool IsAllowed(ResourceId resourceId, string requiredAction, AuthPolicy policy)
        {
            foreach (var statement in policy.Statements)
            {
                if (IsAllowed(resourceId, requiredAction, statement))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsAllowed(ResourceId resourceId, string requiredAction, AuthStatement statement)
        {
            // All three parts must match within one statement; matching the action in one
            // statement and the resource in another is not enough.
            return AnyMatch(requiredAction, statement.Actions) && AnyMatch(resourceId.Resource, statement.Resource)
                && IsAllowedWorkspace(resourceId, statement);
        }
        
        /// <summary>
        /// The workspace is checked first, so actions are scanned only for statements in that
        /// workspace.
        /// </summary>
        private static bool IsAnyAllowed(string workspace, IEnumerable<string> actions, AuthStatement statement)
        {
            return Matches(workspace, statement.Workspace) && actions.Any(a => AnyMatch(a, statement.Actions));
        }

        private static bool IsAllowedWorkspace(ResourceId resourceId, AuthStatement statement)
        {
            return Matches(resourceId.Workspace, statement.Workspace);
        }

        private static void CollectMatchingResourceIds(ICollection<ResourceId> result, string requiredAction, AuthPolicy policy)
        {
            foreach (var statement in policy.Statements)
            {
                CollectMatchingResourceIds(result, requiredAction, statement);
            }
        }

        private static void CollectMatchingResourceIds(ICollection<ResourceId> result, string requiredAction, AuthStatement statement)
        {
            if (!AnyMatch(requiredAction, statement.Actions))
            {
                return;
            }
            foreach (var resource in statement.Resource)
            {
                // The statement's raw resource patterns, wildcards included, are returned; they
                // are not expanded into concrete IDs.
                result.Add(new ResourceId(resource, statement.Workspace));
            }
        }

        private static bool AnyMatch(string required, IEnumerable<string> allowedPatterns)
        {
            foreach (var allowed in allowedPatterns)
            {
                if (Matches(required, allowed))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the filter holds wildcards; a "*" in the input is taken literally, except when it
        /// equals the filter exactly.
        /// </summary>
        private static bool Matches(string input, string filter)
        {
            // Fast exit
            if (filter == "*")
            {
                return true;
            }
            // Wildcard match or non-wildcard match
            if (input == filter)
            {
                return true;
            }
            // No more wildcard? Not a match.
            if (!filter.Contains("*"))
            {
                return false;
            }
            // Fallback to wildcards
            string regexFilter = ConvertToPattern(filter);
            // Singleline lets ".*" span newlines, so "a*" also matches "a\nb".
            return Regex.IsMatch(input, regexFilter, RegexOptions.Singleline);
        }

        private static string ConvertToPattern(string filter)
        {
            // Escaping first keeps regex metacharacters in names literal; "*" escapes to "\*",
            // which the next line turns into ".*". For example, "ws.1*" becomes "^ws\.1.*$".
            string regexFilter = Regex.Escape(filter);
            regexFilter = regexFilter.Replace(@"\*", ".*");
            // The anchors make the whole input match, so "a*" does not match "ba".
            return '^' + regexFilter + '$';
        }
    }
}
