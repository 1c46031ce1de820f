/*
 * Checks that stroke vectors survive a round trip through SQLite. A Vectors value is turned into a
 * blob by BaseEntity's GetVectors helper and inserted with SQLiteAccess. It is then read back
 * through SyncDataController and decoded by the other GetVectors overload. StrokeRow only exposes
 * those two overloads to the test.
 */
using System.Collections.Generic;
using System.Linq;
using Sharp.RenbeTix.SHPenDataAccess;
using Xunit;

namespace ElnoVo.Tests
{
    public class VectorsTests
    {
        /// <summary>An entity that stores only a stroke blob, through BaseEntity's protobuf helpers.</summary>
        private class StrokeRow : BaseEntity
        {
            public byte[] ToBlob(Vectors v) { return GetVectors(v); }
            public Vectors FromRecord(System.Data.IDataRecord r) { return GetVectors(r, "strokes"); }
        }

        [Fact]
        public void StrokeVectorsRoundTripThroughSqliteBlob()
        {
            var vectors = new Vectors();
            var stroke = new Points();
            // 1.5, 2.25 and 0.5 are exact in binary floating point, so Assert.Equal can compare
            // them directly after the round trip.
            stroke.values.Add(new Point { x = 1.5, y = 2.25, pressure = 0.5f });
            stroke.values.Add(new Point { x = 10, y = -4, pressure = 1f });
            vectors.values.Add(stroke);
            // The second stroke sets no pressure; only its single point's x is checked later.
            vectors.values.Add(new Points { values = { new Point { x = 7, y = 8 } } });

            string db = StoreHelper.NewDbPath();
            var row = new StrokeRow();
            // The table is created before SQLiteAccess opens the file, because the insert needs
            // it.
            SyncDataController.Create(db, "create table if not exists object_table (object_id text, strokes blob)");
            using (var access = new SQLiteAccess(db))
            {
                access.Insert("insert into object_table (object_id, strokes) values (@object_id, @strokes)",
                    new Dictionary<string, object> { { "object_id", "o1" }, { "strokes", row.ToBlob(vectors) } });
                access.Commit();
            }

            Vectors read;
            using (var sync = new SyncDataController(db))
            {
                // First() takes the single row, and GetVectors reads its strokes column by name.
                read = row.FromRecord(sync.DataReader("select strokes from object_table").First());
            }
            Assert.Equal(2, read.values.Count);
            Assert.Equal(new[] { 1.5, 10 }, read.values[0].values.Select(p => p.x));
            Assert.Equal(new[] { 2.25, -4 }, read.values[0].values.Select(p => p.y));
            Assert.Equal(0.5f, read.values[0].values[0].pressure);
            Assert.Equal(7, read.values[1].values.Single().x);
        }
    }
}
