/*
 * Checks the table that pairs objects with guids. Each object keeps the first guid it was given. A
 * guid already held by another object is replaced by a fresh one, unless an ErrorResolve handler
 * asks for an exception. Removing an object frees its guid.
 */
using System;
using MiviTro.Serialize;
using Xunit;

namespace Tests.Serialize
{
    public class GuidTableTests
    {
        class Table : vdGuidTable { }

        [Fact]
        public void KeepsOneGuidPerObjectAndResolvesClashes()
        {
            var table = new Table();
            object a = new object(), b = new object();
            Guid g = Guid.NewGuid();
            Assert.Equal(g, table.SetObjectGuid(a, g));
            Assert.Same(a, table.GetGuidObject(g));
            // the same object cannot have two guids: the first stays
            Assert.Equal(g, table.SetObjectGuid(a, Guid.NewGuid()));
            // a guid already taken gives the other object a new one
            Guid gb = table.SetObjectGuid(b, g);
            Assert.NotEqual(g, gb);
            Assert.Equal(gb, table.GetObjectGuid(b));
            Assert.Equal(2, table.Count);
            // From here on, a clash over a taken guid throws instead of being settled with a new
            // guid.
            table.ErrorResolve += args => args.SetResolveFlag(vdGuidTable.vdGuidTableEventArgs.ResolveFlag.ThrowException);
            Assert.Throws<vdGuidTable.vdGuidTableException>(() => table.SetObjectGuid(new object(), g));
            table.RemoveObjectGuid(a);
            Assert.Null(table.GetGuidObject(g));
            Assert.Single(table.Guids());
        }
    }
}
