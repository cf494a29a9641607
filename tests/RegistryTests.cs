using System.Collections.Generic;
using Martian.QA;
using Synua.Core.QA;
using Xunit;

// The registry, the scene and the events are static, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Martian.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void RegisteredCheatIsInvokedAndListedAndUnknownIdsAnswerNull()
        {
            SynuaHostBootstrap.RegisterForTests();
            // The table is filled first, as the engine's start-up does, then a cheat is added.
            CheatHost.Current.KnownCheats();
            CheatRegistry.Register("qaEcho", () => "echo");

            Assert.Equal("echo", CheatHost.Current.Invoke("qaEcho"));
            Assert.Contains("qaEcho", CheatHost.Current.KnownCheats());
            // An unknown id and an empty id both answer null rather than throwing.
            Assert.Null(CheatHost.Current.Invoke("nosuch"));
            Assert.Null(CheatHost.Current.Invoke(""));
        }

        [Fact]
        public void RosterSummaryCountsHumansAndBotsApartAndFlagsOnlyRealRepeatedActors()
        {
            // Ids 0 and -1 count toward total, humans and bots but not toward actors. That leaves
            // {3} as the only actor, and the repeated 0 sets no duplicate flag.
            var unassigned = RosterSummary.Summarize(new List<(int, bool)> { (0, false), (0, true), (-1, false), (3, true) });
            Assert.Equal(4, unassigned.total);
            Assert.Equal(2, unassigned.humans);
            Assert.Equal(2, unassigned.bots);
            Assert.Equal(1, unassigned.distinctActors);
            Assert.False(unassigned.hasDuplicateActor);

            // Actor 5 appears twice, so there are 2 distinct actors, {5, 6}, and the duplicate
            // flag is set.
            var repeated = RosterSummary.Summarize(new List<(int, bool)> { (5, false), (5, false), (6, true) });
            Assert.Equal(2, repeated.distinctActors);
            Assert.True(repeated.hasDuplicateActor);
        }
    }
}
