/*
 * Tests stub and setter rules beyond plain round trips: a collection stub limited to dirty rows,
 * the stub of a deleted entity, string parsing and name checks in SetProperties and SetProperty,
 * and extra columns of any type. Tests that save rows use TempDatabase; the last two touch no
 * database. XML round trips go through DataAccessTests.RoundTrip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AldaVio.GlobalDataAccess;
using EntitySpaces.Interfaces;
using Xunit;

namespace Tests.Data
{
    [Collection("Data")]
    public class DataRulesTests
    {
        [Fact]
        public void DirtyRowsOnly_LeavesUnchangedRowsOutButCarriesDeletes()
        {
            using (new TempDatabase())
            {
                // Three saved rows with modifiers 1, 2 and 3.
                foreach (int by in new[] { 1, 2, 3 })
                    new IORelations { ModifiedBy = by }.Save();
                var coll = new IORelationsCollection();
                coll.Query.Load();
                coll.Single(r => r.ModifiedBy == 2).ModifiedBy = 20;
                coll.Single(r => r.ModifiedBy == 3).MarkAsDeleted();

                // The second constructor argument limits the stub to changed rows: unchanged row 1
                // is left out, row 20 travels as modified, and row 3 travels in DeletedEntities.
                IORelationsCollection back = DataAccessTests.RoundTrip(new IORelationsCollectionProxyStub(coll, true));
                Assert.Equal(20, back.Single().ModifiedBy);
                Assert.Single(back.es.DeletedEntities);
                back.Save();

                var after = new IORelationsCollection();
                after.Query.Load();
                // Row 1 is untouched in the database because it never travelled, 2 became 20, and
                // 3 was deleted.
                Assert.Equal(new int?[] { 1, 20 }, after.Select(r => r.ModifiedBy).OrderBy(m => m));
            }
        }

        [Fact]
        public void DeletedEntityStub_CarriesOnlyItsKey()
        {
            using (new TempDatabase())
            {
                var tomb = new IORelationsTombstones { DeletedPK = Guid.NewGuid(), DeletedDate = DateTime.Today };
                tomb.Save();
                Guid id = tomb.Id.Value;
                tomb.MarkAsDeleted();

                // The stub of a deleted entity carries its Id and the "Deleted" state but not
                // DeletedPK. The key alone is enough for Save on the converted entity to remove
                // the row.
                var stub = DataAccessTests.RoundTrip(new IORelationsTombstonesProxyStub(tomb));
                Assert.Equal(id, stub.Id);
                Assert.Null(stub.DeletedPK);
                IORelationsTombstones back = stub;
                Assert.Equal("Deleted", stub.esRowState);
                back.Save();
                Assert.False(new IORelationsTombstones().LoadByPrimaryKey(id));
            }
        }

        [Fact]
        public void SetProperties_ParsesStringsAndRejectsUnknownNames()
        {
            var rel = new IORelations();
            Guid input = Guid.NewGuid();
            // String values are parsed into the property types, Guid and int, and a null value
            // sets the property to null.
            rel.SetProperties(new Hashtable { { "FkInputs", input.ToString() }, { "ModifiedBy", "7" }, { "CreatedOn", null } });
            Assert.Equal(input, rel.FkInputs);
            Assert.Equal(7, rel.ModifiedBy);
            Assert.Null(rel.CreatedOn);
            // A bad Guid string raises FormatException. An unknown name raises exactly Exception,
            // since Assert.Throws fails on a derived type.
            Assert.Throws<FormatException>(() => rel.SetProperty("FkOuputs", "not a guid"));
            Assert.Throws<Exception>(() => rel.SetProperty("Nothing", 1));

            var tomb = new IORelationsTombstones();
            tomb.SetProperty("Id", input);
            Assert.Equal(input, tomb.Id);
            // str() gives string views of the properties; the Id view equals the Guid's default
            // string form.
            Assert.Equal("" + input, tomb.str().Id);
        }

        [Fact]
        public void ProxyStub_CarriesExtraColumnsOfAnyType()
        {
            var stub = new IORelationsProxyStub(new IORelations { ModifiedBy = 1 });
            stub.esExtraColumns = new Dictionary<string, object> { { "Note", "text" } };
            // The extra column's value is typed object, and the string still comes back from XML.
            Assert.Equal("text", DataAccessTests.RoundTrip(stub).esExtraColumns["Note"]);
        }
    }
}
