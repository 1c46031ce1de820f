/*
 * Represents one row of end_status_table: a status id, a status type, ten text columns and a
 * removed flag. An instance is built from raw values, from an EndStatusData object or from a
 * database record; the first two validate required fields and start with Removed = 0, while the
 * record constructor copies whatever the row holds, with DBNull turned into null or 0. ToDb goes
 * the other way, producing SQL parameters keyed by the Selector names, which are also the column
 * names in Colums.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using ProtoBuf;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    [Serializable()]
    class EndStatusDetail : BaseEntity
    {
        public const string TableName = "end_status_table";

        /// <summary>
        /// Selector names serve as the column names in Colums, the names read by the record
        /// constructor and the parameter keys from ToDb, so renaming a member changes all three
        /// together.
        /// </summary>
        public enum Selector
        {
            status_id,
            status_type,
            column1,
            column2,
            column3,
            column4,
            column5,
            column6,
            column7,
            column8,
            column9,
            column10,
            removed
        }

        /// <summary>
        /// Column definitions for creating the table, each a Selector name followed by its SQLite
        /// type and constraints, in Selector order; status_id is the primary key and status_type,
        /// column1 and removed are declared not null.
        /// </summary>
        public static readonly string[] Colums = new string[]
        {
            Selector.status_id.ToString() + " text primary key",
            Selector.status_type.ToString() + " text not null",
            Selector.column1.ToString() + " text not null",
            Selector.column2.ToString() + " text",
            Selector.column3.ToString() + " text",
            Selector.column4.ToString() + " text",
            Selector.column5.ToString() + " text",
            Selector.column6.ToString() + " text",
            Selector.column7.ToString() + " text",
            Selector.column8.ToString() + " text",
            Selector.column9.ToString() + " text",
            Selector.column10.ToString() + " text",
            Selector.removed.ToString() + " integer not null"
        };

        /// <summary>
        /// 終了状態ID
        /// </summary>
        public string StatusId
        {
            get;
            set;
        }

        /// <summary>
        /// 状態種別
        /// </summary>
        public string StatusType
        {
            get;
            set;
        }

        public string Column1
        {
            get;
            set;
        }

        public string Column2
        {
            get;
            set;
        }

        public string Column3
        {
            get;
            set;
        }

        public string Column4
        {
            get;
            set;
        }

        public string Column5
        {
            get;
            set;
        }

        public string Column6
        {
            get;
            set;
        }

        public string Column7
        {
            get;
            set;
        }

        public string Column8
        {
            get;
            set;
        }

        public string Column9
        {
            get;
            set;
        }

        public string Column10
        {
            get;
            set;
        }

        public int Removed
        {
            get;
            set;
        }

        /// <summary>
        /// Throws SHPenException with the Parameter error when statusType or column1 is null or
        /// empty; the other text columns may be null and statusId is not checked. New entries
        /// always start with Removed = 0.
        /// </summary>
        public EndStatusDetail(string statusId, string statusType, string column1, string column2, string column3, string column4, string column5, string column6, string column7, string column8, string column9, string column10, string directory)
        {
            if (IsErrorParam(statusType) || IsErrorParam(column1))
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            this.StatusId = statusId;
            this.StatusType = statusType;
            this.Column1 = column1;
            this.Column2 = column2;
            this.Column3 = column3;
            this.Column4 = column4;
            this.Column5 = column5;
            this.Column6 = column6;
            this.Column7 = column7;
            this.Column8 = column8;
            this.Column9 = column9;
            this.Column10 = column10;
            this.Removed = 0;
        }

        /// <summary>
        /// Copies every text field from data after requiring StatusId and Column1 to be non-empty;
        /// StatusType is not checked on this path. Removed is set to 0 rather than taken from data.
        /// </summary>
        public EndStatusDetail(Sharp.RenbeTix.SHPenData.EndStatusData data, string directory)
        {
            if (IsErrorParam(data.StatusId) || IsErrorParam(data.Column1))
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            this.StatusId = data.StatusId;
            this.StatusType = data.StatusType;
            this.Column1 = data.Column1;
            this.Column2 = data.Column2;
            this.Column3 = data.Column3;
            this.Column4 = data.Column4;
            this.Column5 = data.Column5;
            this.Column6 = data.Column6;
            this.Column7 = data.Column7;
            this.Column8 = data.Column8;
            this.Column9 = data.Column9;
            this.Column10 = data.Column10;
            this.Removed = 0;
        }

        /// <summary>
        /// Reads each column of the current row by its Selector name without validation, so NULL
        /// text columns become null properties and a NULL removed becomes 0. Every Selector column
        /// must be present in the result set, or GetOrdinal throws.
        /// </summary>
        public EndStatusDetail(System.Data.IDataRecord item, string directory)
        {
            this.StatusId = GetText(item, Selector.status_id.ToString());
            this.StatusType = GetText(item, Selector.status_type.ToString());
            this.Column1 = GetText(item, Selector.column1.ToString());
            this.Column2 = GetText(item, Selector.column2.ToString());
            this.Column3 = GetText(item, Selector.column3.ToString());
            this.Column4 = GetText(item, Selector.column4.ToString());
            this.Column5 = GetText(item, Selector.column5.ToString());
            this.Column6 = GetText(item, Selector.column6.ToString());
            this.Column7 = GetText(item, Selector.column7.ToString());
            this.Column8 = GetText(item, Selector.column8.ToString());
            this.Column9 = GetText(item, Selector.column9.ToString());
            this.Column10 = GetText(item, Selector.column10.ToString());
            this.Removed = GetInt(item, Selector.removed.ToString());
        }

        

        /// <summary>
        /// Lists all thirteen property values under their Selector keys, then lets PickDb keep only
        /// the requested ones. For example ToDb(new[] { Selector.removed }) on a fresh instance
        /// returns { "removed": 0 }, while ToDb() returns every column, suitable for an insert
        /// whose parameters are named after the columns.
        /// </summary>
        public Dictionary<string, object> ToDb(Selector[] keys = null)
        {
            var items = new Dictionary<Selector, object>()
            {
                { Selector.status_id, StatusId },
                { Selector.status_type, StatusType },
                { Selector.column1, Column1 },
                { Selector.column2, Column2 },
                { Selector.column3, Column3 },
                { Selector.column4, Column4 },
                { Selector.column5, Column5 },
                { Selector.column6, Column6 },
                { Selector.column7, Column7 },
                { Selector.column8, Column8 },
                { Selector.column9, Column9 },
                { Selector.column10, Column10 },
                { Selector.removed, Removed }
            };
            return PickDb(items, keys);
        }
        
        /// <summary>
        /// Only null and "" count as errors; a whitespace-only string passes.
        /// </summary>
        bool IsErrorParam(string param)
        {
            if (string.IsNullOrEmpty(param))
            {
                return true;
            }
            
            return false;
        }
    }
}
