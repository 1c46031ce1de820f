/*
 * Shared helpers for entity classes that map between objects and database rows. Each reading
 * helper looks up a column by name through IDataRecord and returns a default (null, 0, 0.0 or
 * false) when the value is DBNull, so callers never receive DBNull. Writing helpers turn a typed
 * key/value dictionary into the string-keyed parameter dictionary used for SQL, and encode Vectors
 * and line-style lists as column values (protobuf bytes and comma-separated text).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    [Serializable()]
    class BaseEntity : Sharp.RenbeTix.SHPenData.DataDefinition
    {
        /// <summary>
        /// オープンSWスキーマ
        /// </summary>
        public const string SwsxVersion = "0.1";


        /// <summary>
        /// Builds a parameter dictionary keyed by each key's ToString(), so an enum key such as
        /// Selector.status_id becomes "status_id". With keys null every entry of items is copied;
        /// otherwise only the listed keys, in their order. A listed key missing from items throws
        /// KeyNotFoundException, and a key listed twice throws from Add.
        /// </summary>
        protected Dictionary<string, object> PickDb<T>(Dictionary<T, object> items, T[] keys = null)
        {
            var dbParams = new Dictionary<string, object>();
            if (keys == null)
            {
                keys = items.Keys.ToArray<T>();
            }
            foreach (var key in keys)
            {
                dbParams.Add(key.ToString(), items[key]);
            }
            return dbParams;
        }

        /// <summary>
        /// Serializes vectors with protobuf-net and returns the buffer through ToArray, which
        /// copies every written byte regardless of the stream position; the column-reading overload
        /// below decodes this form.
        /// </summary>
        protected byte[] GetVectors(Vectors vectors)
        {
            byte[] val = null;
            MemoryStream memoryStream = new MemoryStream();
            using (var streamReader = new StreamReader(memoryStream))
            {
                ProtoBuf.Serializer.Serialize<Vectors>(memoryStream, vectors);
                memoryStream.Seek(0, SeekOrigin.Begin);
                memoryStream.Seek(0, SeekOrigin.Begin);
                val = memoryStream.ToArray();
            }
            return val;
        }

        /// <summary>
        /// Decodes a blob column with protobuf-net; a DBNull column yields null rather than an
        /// empty Vectors, and a non-byte[] value makes the cast throw.
        /// </summary>
        protected Vectors GetVectors(System.Data.IDataRecord item, string colum)
        {
            int index = item.GetOrdinal(colum);
            Vectors vectors = null;
            MemoryStream stream = item.IsDBNull(index) ? null : new MemoryStream((byte[])item.GetValue(index));
            if (stream != null)
            {
                using (stream)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    vectors = ProtoBuf.Serializer.Deserialize<Vectors>(stream);
                }
            }
            return vectors;
        }

        /// <summary>
        /// Pattern shared by the Get* readers: GetOrdinal throws if the column name is absent, and
        /// a DBNull value maps to the type's default instead of reaching the typed getter, which
        /// would throw.
        /// </summary>
        protected string GetText(System.Data.IDataRecord item, string colum)
        {
            int ordinal = item.GetOrdinal(colum);
            if (!item.IsDBNull(ordinal))
            {
                return item.GetString(ordinal);
            }
            return null;
        }

        protected int GetInt(System.Data.IDataRecord item, string colum)
        {
            int ordinal = item.GetOrdinal(colum);
            if (!item.IsDBNull(ordinal))
            {
                return item.GetInt32(ordinal);
            }
            return 0;
        }

        protected long GetLong(System.Data.IDataRecord item, string colum)
        {
            int ordinal = item.GetOrdinal(colum);
            if (!item.IsDBNull(ordinal))
            {
                return item.GetInt64(ordinal);
            }
            return 0;
        }

        protected double GetDouble(System.Data.IDataRecord item, string colum)
        {
            int ordinal = item.GetOrdinal(colum);
            if (!item.IsDBNull(ordinal))
            {
                return item.GetDouble(ordinal);
            }
            return 0;
        }

        public System.Collections.Generic.List<double> GetLineStyle(System.Data.IDataRecord item, string colum)
        {
            return DataUtility.TextToListStyle(this.GetText(item, colum));
        }

        /// <summary>
        /// Joins with commas under the invariant culture, so 1.5 and 2 become "1.5,2" even where
        /// the local decimal separator is a comma, which would collide with the list separator. A
        /// null list gives null; an empty list gives an empty string.
        /// </summary>
        public string GetLineStyle(System.Collections.Generic.List<double> styles)
        {
            if (styles == null)
            {
                return null;
            }

            return string.Join(",", styles.Select(x => x.ToString(CultureInfo.InvariantCulture)));
        }

        protected bool GetBool(System.Data.IDataRecord item, string colum)
        {
            int ordinal = item.GetOrdinal(colum);
            if (!item.IsDBNull(ordinal))
            {
                return item.GetBoolean(ordinal);
            }
            return false;
        }




    }

}
