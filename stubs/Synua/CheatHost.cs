// Small working replacement of Synua.Core's QA host, written from its callers in this project:
// a QA driver runs cheats by id through CheatHost.Current.
using System.Collections.Generic;

namespace Synua.Core.QA
{
    public interface ICheatRegistry
    {
        object Invoke(string cheatId);
        IReadOnlyCollection<string> KnownCheats();
    }

    public static class CheatHost
    {
        public static ICheatRegistry Current { get; set; }
    }
}
