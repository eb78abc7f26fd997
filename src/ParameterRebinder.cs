/*
 * Rewrites an expression tree, replacing each parameter that is a key in the map with its mapped
 * value; other nodes are rebuilt only where a child changed.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace NationalInstruments.SystemLink.Auth
{
    public class ParameterRebinder : ExpressionVisitor
    {
        private readonly Dictionary<ParameterExpression, ParameterExpression> map;

        public ParameterRebinder(Dictionary<ParameterExpression, ParameterExpression> map)
        {
            this.map = map ?? new Dictionary<ParameterExpression, ParameterExpression>();
        }

        public static Expression ReplaceParameters(Dictionary<ParameterExpression, ParameterExpression> map, Expression exp)
        {
            return new ParameterRebinder(map).Visit(exp);
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            // Matching is by reference identity, so a distinct parameter with the same name and
            // type stays as it is.
            if (map.TryGetValue(node, out var replacement))
                node = replacement;
            return base.VisitParameter(node);
        }
    }
}
