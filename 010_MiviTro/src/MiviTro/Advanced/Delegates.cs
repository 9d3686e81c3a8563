using MiviTro.Advanced.Render;

namespace MiviTro.Advanced
{
    public static class Delegates
    {
        /// <summary>
        /// Evaluates segment ids over [fromInclusive, toExclusive) in parallel. An empty range
        /// returns a new default result.
        /// </summary>
        public static ObjectForIdResult GetSegements_For(IObjectForId segment,
                                       int fromInclusive, int toExclusive)
        {
           ObjectForIdResult res = new ObjectForIdResult();
            System.Threading.Tasks.Parallel.For(
                    fromInclusive,
                    toExclusive,
                    (i, state) =>
                        {
                                // Every iteration writes res, so the value returned is whichever
                                // evaluation assigned it last.
                                res = segment.Evaluate(i);
                                if (res == ObjectForIdResult.Break)
                                {
                                    // Break stops new iterations above i; lower ones still run.
                                    state.Break();
                                }
                            }
                        );
            return res;
        }       
    }
}
