/*
 * Pins down how PolicyEvaluator matches actions, resources and workspaces against policies. The
 * theory rows cover single checks. The facts cover filtering and splitting lists of ids,
 * action-only and workspace-only queries, collecting granted resource patterns, and turning
 * patterns into LINQ expressions and regular expressions. Most tests share the Policies fixture.
 * Every expectation follows from * standing for any run of characters while every other character,
 * dots included, stands only for itself.
 */
using NationalInstruments.SystemLink.Auth;
using Xunit;

namespace Security.Tests
{
    public class PolicyEvaluatorTests
    {
        private static AuthPolicy Policy(params AuthStatement[] statements) => new AuthPolicy(statements);

        private static AuthStatement Statement(string action, string resource, string workspace) =>
            new AuthStatement(new[] { action }, new[] { resource }, workspace);

        /// <summary>
        /// A match in either policy is enough, but the statements inside one policy are checked
        /// apart. So tag:read on report.1 in w1 is refused even though one statement names the
        /// action and the other names the resource.
        /// </summary>
        private static readonly AuthPolicy[] Policies =
        {
            Policy(Statement("tag:*", "sensor-*", "lab*"), Statement("file:read", "report.1", "w1")),
            Policy(Statement("asset:update", "*", "*"))
        };

        /// <summary>
        /// Each refused row changes one part of an allowed case. For example, sensor-7 in lab2 with
        /// tag:read passes through tag:*, sensor-* and lab*. xsensor-7 fails because a pattern must
        /// match from the start, and reportX1 fails because the dot must be a real dot.
        /// </summary>
        [Theory]
        [InlineData("sensor-7", "lab2", "tag:read", true)]
        [InlineData("sensor-7", "lab2", "file:read", false)]
        [InlineData("pump-7", "lab2", "tag:read", false)]
        [InlineData("sensor-7", "office", "tag:read", false)]
        [InlineData("xsensor-7", "lab2", "tag:read", false)]
        [InlineData("report.1", "w1", "file:read", true)]
        [InlineData("reportX1", "w1", "file:read", false)]
        [InlineData("report.1", "lab2", "tag:read", false)]
        [InlineData("anything", "anywhere", "asset:update", true)]
        public void IsAllowed_MatchesActionResourceAndWorkspaceWithinOneStatement(string resource, string workspace, string action, bool allowed)
        {
            Assert.Equal(allowed, PolicyEvaluator.IsAllowed(new ResourceId(resource, workspace), action, Policies));
        }

        [Fact]
        public void FilterAndSplitResources_KeepOrder_AndIsAllowedNeedsEveryId()
        {
            var ids = new[] { new ResourceId("sensor-1", "lab1"), new ResourceId("pump-1", "lab1"), new ResourceId("sensor-2", "lab9") };

            // Only tag:* with sensor-* in lab* grants tag:write, so pump-1 is dropped, sensor-2 in
            // lab9 stays, and the kept ids keep their input order.
            Assert.Equal(new[] { ids[0], ids[2] }, PolicyEvaluator.FilterResources(ids, "tag:write", Policies));
            var split = PolicyEvaluator.SplitResources(ids, "tag:write", Policies);
            Assert.Equal(new[] { ids[0], ids[2] }, split.AuthorizedResourceIds);
            Assert.Equal(new[] { ids[1] }, split.UnauthorizedResourceIds);
            // The list form of IsAllowed needs every id to be allowed, so one refused id makes it
            // false and an empty list makes it true; with no policies, a single id is refused.
            Assert.False(PolicyEvaluator.IsAllowed(ids, "tag:write", Policies));
            Assert.True(PolicyEvaluator.IsAllowed(new[] { ids[0], ids[2] }, "tag:write", Policies));
            Assert.True(PolicyEvaluator.IsAllowed(Array.Empty<ResourceId>(), "tag:write", Policies));
            Assert.False(PolicyEvaluator.IsAllowed(ids[0], "tag:write", Array.Empty<AuthPolicy>()));
        }

        [Fact]
        public void HasActionAndIsAnyAllowed_LookAtActionsAndWorkspacesOnly()
        {
            // HasAction ignores resources and workspaces: tag:delete is covered by tag:*, while no
            // statement grants file:write.
            Assert.True(PolicyEvaluator.HasAction("tag:delete", Policies));
            Assert.False(PolicyEvaluator.HasAction("file:write", Policies));
            var fileOnly = new[] { Policy(Statement("file:read", "report.1", "w1")) };
            // IsAnyAllowed needs one of the listed actions to be granted in the given workspace,
            // whatever the resource.
            Assert.True(PolicyEvaluator.IsAnyAllowed("w1", new[] { "file:write", "file:read" }, fileOnly));
            Assert.False(PolicyEvaluator.IsAnyAllowed("w2", new[] { "file:read" }, fileOnly));
            Assert.False(PolicyEvaluator.IsAnyAllowed("w1", new[] { "file:write" }, fileOnly));
        }

        [Fact]
        public void GetResourcePattern_GivesTheGrantedPatternsOnce()
        {
            // The added policy grants tag:read on the same pair that tag:* already grants, yet the
            // pair comes back once; asset:update's * pair is left out because its action differs.
            var policies = Policies.Append(Policy(Statement("tag:read", "sensor-*", "lab*")));

            var patterns = PolicyEvaluator.GetResourcePattern("tag:read", policies);

            Assert.Equal(new[] { new ResourceId("sensor-*", "lab*") }, patterns);
            Assert.Equal(new[] { new ResourceId("report.1", "w1") }, PolicyEvaluator.GetResourcePattern("file:read", Policies));
        }

        private record Row(string Id, string Workspace);

        private static readonly Row[] Rows =
        {
            new("sensor-1", "w1"), new("pump-1", "w1"), new("pump-7", "w2"), new("pump-7", "w3"), new("any", "w4"), new("a.b", "w5"), new("axb", "w5")
        };

        [Fact]
        public void ToLambda_FiltersRowsByResourceAndWorkspacePatterns()
        {
            var patterns = new[] { new ResourceId("sensor-*", "w1"), new ResourceId("pump-7", "w3"), new ResourceId("w4"), new ResourceId("a.*", "w5") };

            var filter = PolicyEvaluator.ToLambda<Row>(r => r.Id, w => w.Workspace, patterns).Compile();
            // This overload takes only a workspace selector and ignores the resource part, so
            // ("x", "w3") still lets pump-7 in w3 through.
            var byWorkspace = PolicyEvaluator.ToLambda<Row>(w => w.Workspace, new[] { new ResourceId("w2"), new ResourceId("x", "w3") }).Compile();
            // With no patterns, the compiled filter refuses every row.
            var none = PolicyEvaluator.ToLambda<Row>(r => r.Id, w => w.Workspace, Array.Empty<ResourceId>()).Compile();

            // ResourceId("w4") admits any id in w4, and a.* admits a.b but not axb because the dot
            // is literal.
            Assert.Equal(new[] { "sensor-1@w1", "pump-7@w3", "any@w4", "a.b@w5" }, Rows.Where(filter).Select(r => r.Id + "@" + r.Workspace));
            Assert.Equal(new[] { "w2", "w3" }, Rows.Where(byWorkspace).Select(r => r.Workspace));
            Assert.DoesNotContain(Rows, r => none(r));
        }

        [Fact]
        public void ToRegex_MakesWildcardsMatchAndKeepsOtherCharactersLiteral()
        {
            // Matching starts at the start of the input, so a-ws.1 fails, and the dot is literal,
            // so wsX12 fails.
            var regex = PolicyEvaluator.ToRegex("ws.1*");

            Assert.Matches(regex, "ws.12");
            Assert.DoesNotMatch(regex, "wsX12");
            Assert.DoesNotMatch(regex, "a-ws.1");
        }
    }
}
