/*
 * Runs a segment's Evaluate over an integer range in parallel and returns one result. A Break
 * result stops further iterations from being scheduled, and once it is recorded it becomes the
 * return value.
 */
using MiviTro.Advanced.Render;

namespace MiviTro.Advanced
{
    public static class Delegates
    {
        public static ObjectForIdResult GetSegements_For(IObjectForId segment,
                                       int fromInclusive, int toExclusive)
        {
           // An empty range runs no iteration, so a freshly constructed result is returned.
           // Otherwise, without a Break, the value returned is whichever result was stored last,
           // which depends on thread timing rather than on the order of i.
           ObjectForIdResult res = new ObjectForIdResult();
           object sync = new object();
            System.Threading.Tasks.Parallel.For(
                    fromInclusive,
                    toExclusive,
                    (i, state) =>
                        {
                                // Iterations write res under a lock; once a Break is stored,
                                // later evaluations do not replace it.
                                ObjectForIdResult r = segment.Evaluate(i);
                                lock (sync)
                                {
                                    if (res != ObjectForIdResult.Break)
                                        res = r;
                                }
                                if (r == ObjectForIdResult.Break)
                                {
                                    // Break stops iterations above i from starting, but lower
                                    // indices may still run and their results are still stored
                                    // unless a Break is already held.
                                    state.Break();
                                }
                            }
                        );
            return res;
        }       
    }
}
