/*
 * Tests the entity classes for the relation table and the tombstone table against a new SQLite
 * file in each test. Covered are insert, load by key, update, filtered and full queries, delete,
 * and carrying entities and collections through XML, binary and data-contract serialization. Each
 * test body runs inside a TempDatabase using block, because TempDatabase sets the environment
 * variable naming the file and clears it on dispose. NewRelation and NewTombstone save rows, so
 * they work only inside that block. They stamp the shared Created value so reads can be compared
 * with it. RoundTrip is internal so DataRulesTests can reuse it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using AldaVio.GlobalDataAccess;
using EntitySpaces.Interfaces;
using Xunit;

namespace Tests.Data
{
    /// <summary>
    /// Joining the "Data" collection with DataRulesTests matters because a TempDatabase disposed in
    /// a parallel test would clear the variable while another test still reads it.
    /// </summary>
    [Collection("Data")]
    public class DataAccessTests
    {
        /// <summary>
        /// A fixed timestamp that the tests compare read-back values against, directly or through
        /// Created.AddDays(1).
        /// </summary>
        static readonly DateTime Created = new DateTime(2024, 5, 6, 7, 8, 9);

        /// <summary>
        /// Saves a row with the given input key and modifier, a fresh random output key and the
        /// fixed creation time. The caller gets the saved entity, whose IorelationsGUID was filled
        /// by Save and serves as the primary key for later loads.
        /// </summary>
        static IORelations NewRelation(Guid input, int modifiedBy)
        {
            var rel = new IORelations { FkInputs = input, FkOuputs = Guid.NewGuid(), ModifiedBy = modifiedBy, CreatedOn = Created };
            rel.Save();
            return rel;
        }

        /// <summary>
        /// Saves a tombstone whose DeletedPK is whatever Guid the caller passes; its own Id is
        /// filled by the save, not by this method.
        /// </summary>
        static IORelationsTombstones NewTombstone(Guid deleted)
        {
            var tomb = new IORelationsTombstones { DeletedPK = deleted, DeletedDate = Created };
            tomb.Save();
            return tomb;
        }

        /// <summary>
        /// Writes stub to XML text with XmlSerializer and reads a new object of type T back from
        /// that text. Callers pass proxy stub types and turn the result back into entities or
        /// collections through conversions, e.g. IORelations back = RoundTrip(stub).
        /// </summary>
        internal static T RoundTrip<T>(T stub)
        {
            var serializer = new XmlSerializer(typeof(T));
            var text = new StringWriter();
            serializer.Serialize(text, stub);
            return (T)serializer.Deserialize(new StringReader(text.ToString()));
        }

        [Fact]
        public void SaveNewRow_TheDatabaseGivesItsKey()
        {
            // Disposing at the end of the block clears the environment variable and deletes the
            // database file.
            using (new TempDatabase())
            {
                // No key is set and nothing is loaded, so the entity starts in the Added state.
                var rel = new IORelations { FkInputs = Guid.NewGuid(), ModifiedBy = 3 };
                Assert.Equal(esDataRowState.Added, rel.RowState);
                rel.Save();
                // The key was not set by the test, so it must have been filled in by Save; after
                // the insert the row counts as Unchanged.
                Assert.NotNull(rel.IorelationsGUID);
                Assert.Equal(esDataRowState.Unchanged, rel.RowState);

                // The tombstone's DeletedPK is the relation's key, and the later inequality shows
                // its own Id is a separate generated value, not a copy of DeletedPK.
                var tomb = new IORelationsTombstones { DeletedPK = rel.IorelationsGUID, DeletedDate = Created };
                tomb.Save();
                Assert.NotNull(tomb.Id);
                Assert.NotEqual(rel.IorelationsGUID, tomb.Id);
            }
        }

        [Fact]
        public void LoadByPrimaryKey_ReadsTheSavedValues()
        {
            using (new TempDatabase())
            {
                Guid input = Guid.NewGuid();
                var saved = NewRelation(input, 12);
                var rel = new IORelations();
                // LoadByPrimaryKey returns true when a row with that key exists and fills the
                // entity's properties from it.
                Assert.True(rel.LoadByPrimaryKey(saved.IorelationsGUID.Value));
                Assert.Equal(input, rel.FkInputs);
                Assert.Equal(saved.FkOuputs, rel.FkOuputs);
                Assert.Equal(12, rel.ModifiedBy);
                Assert.Equal(Created, rel.CreatedOn);
                // NewRelation never sets ModifiedOn, so the column reads back as null.
                Assert.Null(rel.ModifiedOn);
                // An unknown key makes LoadByPrimaryKey return false rather than throw.
                Assert.False(new IORelations().LoadByPrimaryKey(Guid.NewGuid()));

                var tomb = new IORelationsTombstones();
                // NewTombstone runs inline, so this tombstone is saved and its Id read before the
                // load.
                Assert.True(tomb.LoadByPrimaryKey(NewTombstone(input).Id.Value));
                Assert.Equal(input, tomb.DeletedPK);
                Assert.Equal(Created, tomb.DeletedDate);
                Assert.False(new IORelationsTombstones().LoadByPrimaryKey(Guid.NewGuid()));
            }
        }

        [Fact]
        public void ChangeAndSave_WritesTheChangedColumn()
        {
            using (new TempDatabase())
            {
                // .Value on the nullable key is safe here because Save filled it inside
                // NewRelation.
                Guid key = NewRelation(Guid.NewGuid(), 1).IorelationsGUID.Value;
                var rel = new IORelations();
                // Loading an existing row means the later Save is an update of that row, not a new
                // insert.
                rel.LoadByPrimaryKey(key);
                rel.ModifiedBy = 2;
                rel.ModifiedOn = Created.AddDays(1);
                // Setting properties on a loaded entity moves it from Unchanged to Modified; Save
                // writes it and returns it to Unchanged.
                Assert.Equal(esDataRowState.Modified, rel.RowState);
                rel.Save();
                Assert.Equal(esDataRowState.Unchanged, rel.RowState);

                // A fresh instance is loaded so the values come from the database and not from the
                // entity that was just saved.
                var again = new IORelations();
                again.LoadByPrimaryKey(key);
                Assert.Equal(2, again.ModifiedBy);
                Assert.Equal(Created.AddDays(1), again.ModifiedOn);
                // CreatedOn keeps its inserted value after the update of the other two columns.
                Assert.Equal(Created, again.CreatedOn);

                Guid id = NewTombstone(key).Id.Value;
                var tomb = new IORelationsTombstones();
                tomb.LoadByPrimaryKey(id);
                tomb.DeletedPK = Guid.Empty;
                tomb.Save();
                var tombAgain = new IORelationsTombstones();
                tombAgain.LoadByPrimaryKey(id);
                Assert.Equal(Guid.Empty, tombAgain.DeletedPK);
            }
        }

        [Fact]
        public void QueryWithWhere_LoadsTheMatchingRows()
        {
            using (new TempDatabase())
            {
                Guid a = Guid.NewGuid(), b = Guid.NewGuid();
                // Three rows: input a with modifiers 1 and 2, and input b with modifier 1.
                NewRelation(a, 1); NewRelation(a, 2); NewRelation(b, 1);
                var coll = new IORelationsCollection();
                // Both conditions must hold, so only the a row with modifier 2 remains; the a row
                // with 1 fails the second condition and the b row fails the first.
                coll.Query.Where(coll.Query.FkInputs == a, coll.Query.ModifiedBy != 1);
                // Query.Load fills coll itself and returns true when it found rows.
                Assert.True(coll.Query.Load());
                Assert.Equal(2, coll.Single().ModifiedBy);

                NewTombstone(a); NewTombstone(b);
                var tombs = new IORelationsTombstonesCollection();
                // A separate query object can be built and handed to the collection's Load instead
                // of using coll.Query.
                var query = new IORelationsTombstonesQuery();
                query.Where(query.DeletedPK == b);
                Assert.True(tombs.Load(query));
                Assert.Equal(b, tombs.Single().DeletedPK);
                var none = new IORelationsTombstonesQuery();
                none.Where(none.DeletedPK == Guid.NewGuid());
                // A query with no match makes Load return false, and the collection is left empty
                // although it held the b tombstone before, so Load replaces the earlier contents.
                Assert.False(tombs.Load(none));
                Assert.Equal(0, tombs.Count);
            }
        }

        [Fact]
        public void LoadCollection_HoldsEveryRow()
        {
            using (new TempDatabase())
            {
                // The database is new, so these two rows are the only ones and the collection
                // count is exactly 2.
                var saved = new[] { NewRelation(Guid.NewGuid(), 1), NewRelation(Guid.NewGuid(), 2) };
                var coll = new IORelationsCollection();
                Assert.True(coll.Query.Load());
                Assert.Equal(2, coll.Count);
                // FindByPrimaryKey picks the loaded row with that key; the second saved row has
                // modifier 2.
                Assert.Equal(2, coll.FindByPrimaryKey(saved[1].IorelationsGUID.Value).ModifiedBy);
                // Rows filled by a load start Unchanged, so saving the collection without edits
                // would write nothing back.
                Assert.All(coll, r => Assert.Equal(esDataRowState.Unchanged, r.RowState));

                Guid id = NewTombstone(Guid.NewGuid()).Id.Value;
                var tombs = new IORelationsTombstonesCollection();
                Assert.True(tombs.Query.Load());
                Assert.NotNull(tombs.FindByPrimaryKey(id));
                // An absent key gives null rather than an exception.
                Assert.Null(tombs.FindByPrimaryKey(Guid.NewGuid()));
            }
        }

        [Fact]
        public void Delete_RemovesTheRow()
        {
            using (new TempDatabase())
            {
                var rel = NewRelation(Guid.NewGuid(), 1);
                Guid key = rel.IorelationsGUID.Value;
                // MarkAsDeleted only flags the row; the delete reaches the database when Save
                // runs.
                rel.MarkAsDeleted();
                rel.Save();
                Assert.False(new IORelations().LoadByPrimaryKey(key));

                Guid other = NewRelation(Guid.NewGuid(), 1).IorelationsGUID.Value;
                // The static Delete removes a row by key without loading it into an entity first.
                IORelations.Delete(other);
                Assert.False(new IORelations().LoadByPrimaryKey(other));

                Guid id = NewTombstone(key).Id.Value;
                IORelationsTombstones.Delete(id);
                Assert.False(new IORelationsTombstones().LoadByPrimaryKey(id));
            }
        }

        [Fact]
        public void ProxyStub_CarriesAnEntityThroughXml()
        {
            using (new TempDatabase())
            {
                var rel = new IORelations();
                // The row is loaded before the change so the entity is in the Modified state, not
                // Added.
                rel.LoadByPrimaryKey(NewRelation(Guid.NewGuid(), 1).IorelationsGUID.Value);
                rel.ModifiedBy = 5;
                // Implicit conversion from entity to stub; the stub carries the row state along
                // with the values, as the assertion on back.RowState shows.
                IORelationsProxyStub stub = rel;
                IORelations back = RoundTrip(stub);
                Assert.Equal(esDataRowState.Modified, back.RowState);
                Assert.Equal(rel.FkInputs, back.FkInputs);
                Assert.Equal(Created, back.CreatedOn);
                // Key and Modified state survive the XML trip, so saving the copy updates the
                // original row to 5.
                back.Save();
                var saved = new IORelations();
                saved.LoadByPrimaryKey(rel.IorelationsGUID.Value);
                Assert.Equal(5, saved.ModifiedBy);

                // Never saved, so this tombstone travels in the Added state and Save on the copy
                // inserts it.
                var tomb = new IORelationsTombstones { DeletedPK = rel.IorelationsGUID, DeletedDate = Created };
                IORelationsTombstones tombBack = RoundTrip<IORelationsTombstonesProxyStub>(tomb);
                Assert.Equal(esDataRowState.Added, tombBack.RowState);
                tombBack.Save();
                var tombs = new IORelationsTombstonesCollection();
                tombs.Query.Load();
                // Single holds because the fresh database has only this one tombstone.
                Assert.Equal(rel.IorelationsGUID, tombs.Single().DeletedPK);
            }
        }

        [Fact]
        public void CollectionProxyStub_CarriesChangesAndDeletesThroughXml()
        {
            using (new TempDatabase())
            {
                Guid kept = NewRelation(Guid.NewGuid(), 1).IorelationsGUID.Value;
                Guid gone = NewRelation(Guid.NewGuid(), 1).IorelationsGUID.Value;
                var coll = new IORelationsCollection();
                coll.Query.Load();
                // After these three lines the collection holds one modified row (9), one deleted
                // row and one added row (4).
                coll.FindByPrimaryKey(kept).ModifiedBy = 9;
                coll.FindByPrimaryKey(gone).MarkAsDeleted();
                coll.AttachEntity(new IORelations { ModifiedBy = 4 });

                // On the other side the deleted row is kept apart in DeletedEntities, so Count is
                // 2: the kept row and the new row.
                IORelationsCollection back = RoundTrip<IORelationsCollectionProxyStub>(coll);
                Assert.Equal(2, back.Count);
                Assert.Single(back.es.DeletedEntities);
                back.Save();

                var after = new IORelationsCollection();
                after.Query.Load();
                // One Save on the copy updates 1 to 9, inserts 4 and deletes the other row, so
                // exactly 4 and 9 remain.
                Assert.Equal(new int?[] { 4, 9 }, after.Select(r => r.ModifiedBy).OrderBy(m => m));
                Assert.Null(after.FindByPrimaryKey(gone));

                var tombs = new IORelationsTombstonesCollection();
                // An attached tombstone is Added, so saving the round-tripped collection inserts
                // it.
                tombs.AttachEntity(new IORelationsTombstones { DeletedPK = gone });
                IORelationsTombstonesCollection tombsBack = RoundTrip<IORelationsTombstonesCollectionProxyStub>(tombs);
                tombsBack.Save();
                var loaded = new IORelationsTombstonesCollection();
                loaded.Query.Load();
                Assert.Equal(gone, loaded.Single().DeletedPK);
            }
        }

        [Fact]
        public void BinaryCopy_OfALoadedEntity_SavesItsChange()
        {
            using (new TempDatabase())
            {
                Guid key = NewRelation(Guid.NewGuid(), 1).IorelationsGUID.Value;
                var rel = new IORelations();
                rel.LoadByPrimaryKey(key);
                // The binary copy keeps the key and the loaded state, so changing and saving it
                // updates the same row in the database.
                var formatter = new BinaryFormatter();
                var stream = new MemoryStream();
                formatter.Serialize(stream, rel);
                // Rewinding is needed because writing left the stream position at its end.
                stream.Position = 0;
                var copy = (IORelations)formatter.Deserialize(stream);
                copy.ModifiedBy = 6;
                copy.Save();
                var again = new IORelations();
                again.LoadByPrimaryKey(key);
                Assert.Equal(6, again.ModifiedBy);
            }
        }

        [Fact]
        public void WcfPacket_CarriesACollectionThroughDataContracts()
        {
            using (new TempDatabase())
            {
                var tombs = new IORelationsTombstonesCollection();
                tombs.AttachEntity(new IORelationsTombstones { DeletedPK = Guid.Empty, DeletedDate = Created });
                // The serializer works on the nested packet type; the collection is turned into a
                // packet by a cast when written and back into a collection when read.
                var serializer = new DataContractSerializer(typeof(IORelationsTombstonesCollection.IORelationsTombstonesCollectionWCFPacket));
                var stream = new MemoryStream();
                serializer.WriteObject(stream, (IORelationsTombstonesCollection.IORelationsTombstonesCollectionWCFPacket)tombs);
                stream.Position = 0;
                // The packet read from the stream converts back into a collection whose attached
                // tombstone is still Added, so Save inserts it.
                IORelationsTombstonesCollection back = (IORelationsTombstonesCollection.IORelationsTombstonesCollectionWCFPacket)serializer.ReadObject(stream);
                back.Save();
                var loaded = new IORelationsTombstonesCollection();
                loaded.Query.Load();
                Assert.Equal(Created, loaded.Single().DeletedDate);
            }
        }
    }
}
