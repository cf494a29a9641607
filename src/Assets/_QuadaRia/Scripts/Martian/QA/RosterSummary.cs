/*
 * Tallies a roster into total, human and bot counts plus distinct positive actor ids. For example,
 * (3,false), (3,true), (0,false) give total 3, humans 2, bots 1, distinctActors 1 and
 * hasDuplicateActor true; a null roster gives all zeros.
 */
using System.Collections.Generic;

namespace Martian.QA
{
    public static class RosterSummary
    {
        public struct Result
        {
            public int total;
            public int humans;
            public int bots;
            public int distinctActors;
            public bool hasDuplicateActor;
        }

        public static Result Summarize(IEnumerable<(int actorID, bool isBot)> roster)
        {
            var r = new Result();
            if (roster == null)
                return r;
            var actors = new HashSet<int>();
            foreach (var p in roster)
            {
                r.total++;
                if (p.isBot) r.bots++;
                else r.humans++;
                if (p.actorID > 0 && !actors.Add(p.actorID))
                    r.hasDuplicateActor = true;
            }
            r.distinctActors = actors.Count;
            return r;
        }
    }
}
